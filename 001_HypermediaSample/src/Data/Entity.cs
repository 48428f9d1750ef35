using Hypermedia.Sample.Connections;
using Hypermedia.Sample.Repositories;
using Hypermedia.Sample.Tasks;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Base for stored items; the id doubles as registry value name and cover file name.
    /// </summary>
    public abstract class Entity : IEntityWithId
    {
        public string id { get; set; }
    }

}
