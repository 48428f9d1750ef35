/*
 * An Order linked to its owner user by string id and by object, plus its products.
 */
using System.Collections.Generic;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    public class OrderResource : Order
    {
        public string OwnerUserId { get; set; }

		public IList<ProductResource> products {get; set;}
		public UserResource User { get; set; }

    }
}
