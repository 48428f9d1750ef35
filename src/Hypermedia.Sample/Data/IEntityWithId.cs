namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// An item known by its id.
    /// </summary>
    public interface IEntityWithId
    {
        string id { get; set; }
    }
}
