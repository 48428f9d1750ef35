/*
 * An Image tagged with the id of its owning product.
 */
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    public class ImageResource : Image
    {
        public int OwnerProductId {
            get;
            set;
        }
	}
}
