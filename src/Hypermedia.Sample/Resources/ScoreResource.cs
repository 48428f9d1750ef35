/*
 * A Score linked to its product by object and by string id, plus a Product reference.
 */
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    public class ScoreResource : Score
    {
		public ProductResource OwnerProduct {get;set;}
		public string OwnerProductId {get;set;}
		public ProductResource Product {get;set;}
	}
}
