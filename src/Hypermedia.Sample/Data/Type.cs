using System;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the type resource in this resource-oriented sample application.
    /// </summary>
    public class Type : Entity
    {
		/// <summary>
		/// Display name and slug; TypeResource links the type to products.
		/// </summary>
		public string name {get;set;}
		public string slug {get;set;}
	}
}
