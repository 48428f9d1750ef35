/*
 * A Type with its products and one integer ProductId.
 */
using System;
using System.Collections.Generic;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    public sealed class TypeResource : Data.Type
    {
		public IReadOnlyList<ProductResource> Products { get; set; }
		public int ProductId {get;set;}
	}
}
