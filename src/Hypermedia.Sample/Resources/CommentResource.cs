using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Resources
{
    /// <summary>
    /// Represents the comment resource in this resource-oriented sample application.
    /// </summary>
    public sealed class CommentResource : Data.Comment
    {
        /// <summary>
        /// Expanded related objects, while the base class keeps only their integer ids.
        /// </summary>
        public UserResource User { get; set; }
        public PostResource Post { get; set; }

    }
}
