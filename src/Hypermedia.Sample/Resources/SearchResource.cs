using System.Collections.Generic;

namespace Hypermedia.Sample.Resources
{
    /// <summary>
    /// Represents the search resource in this resource-oriented sample application.
    /// </summary>
    public class SearchResource : Data.Search
    {
		/// <summary>
		/// Search results by kind: matching products, and users listed as authors or translators.
		/// </summary>
		public IReadOnlyList<ProductResource> products {get; set;}

		public IReadOnlyList<UserResource> authors {get;set;}
		public IReadOnlyList<UserResource> translators{get;set;}
	}
}
