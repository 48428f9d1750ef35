namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the comment resource in this resource-oriented sample application.
    /// </summary>
    public class Comment : Entity
    {

        /// <summary>
        /// Integer links to the post and the user; CommentResource adds the expanded objects.
        /// </summary>
        public int PostId { get; set; }
        public int UserId { get; set; }
        public int Score { get; set; }

        public string Text { get; set; }
    }
}
