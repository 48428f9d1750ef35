/*
 * A user with posts and orders, plus a meta map read from meta_string.
 */
using System.Collections.Generic;
using Hypermedia.Sample.Resources;
using System.Web.Script.Serialization;

namespace Hypermedia.Sample.Resources
{
    public sealed class UserResource : Data.User
    {
        public IReadOnlyList<PostResource> Posts { get; set; }
        public IReadOnlyList<OrderResource> Orders { get; set; }

		/// <summary>
		/// Parses meta_string as a flat JSON object of strings on each access. Null gives an empty
		/// map, malformed text throws from the getter, and assignments are ignored.
		/// </summary>
		public Dictionary<string,string> metaList { 
			get{ 
				if(meta_string != null)
					{
		            JavaScriptSerializer serializer = new JavaScriptSerializer();
					return serializer.Deserialize<Dictionary<string,string>>(meta_string);
				    }
					else
						return new Dictionary<string,string> {};
		} set {}}
    }
}
