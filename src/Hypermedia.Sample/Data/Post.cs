namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the post resource in this resource-oriented sample application.
    /// </summary>
    public class Post : Entity
    {
    }
}
