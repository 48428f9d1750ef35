/*
 * A File tagged with the id of its owning product.
 */
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    public class FileResource : File
    {
        public int OwnerProductId {
            get;
            set;
        }
	}
}
