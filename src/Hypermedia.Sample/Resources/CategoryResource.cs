/*
 * A category as returned by the API, with nested products and child categories, plus read-only
 * views parsed on demand from the JSON text in meta_string and banners_string. Each getter parses
 * again on every access and returns an empty collection instead of failing. The setters discard
 * whatever is assigned.
 */
using System;
using System.Collections.Generic;
using Hypermedia.Sample.Resources;
using System.Web.Script.Serialization;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.Resources
{
    /// <summary>
    /// Represents the Category resource in this resource-oriented sample application.
    /// </summary>
    public sealed class CategoryResource : Data.Category
    {
		public IReadOnlyList<ProductResource> products { get; set; }
		public IReadOnlyList<CategoryResource> children { get; set; }
        /// <summary>
        /// meta_string must be a JSON object whose values are string maps, and this reads its
        /// "sorts" map. Example: {"sorts":{"new":"Newest"}} gives one entry, new to Newest. A
        /// missing key, bad JSON or a null map is caught and yields a fresh empty dictionary.
        /// </summary>
        public Dictionary<string,string> sortsList { 
			get{ 
				if(meta_string != null)
					{
				            JavaScriptSerializer serializer = new JavaScriptSerializer();
				            try {
				            	Dictionary<string,string> temp = serializer.Deserialize<Dictionary<string,Dictionary<string,string>>>(meta_string)["sorts"];
				            	if(temp.Count >0)
				            		return temp;
				            	else
				            		return new Dictionary<string,string> {};
				            }
				            catch(Exception){
				            	return new Dictionary<string,string> {};
				            }
					}
					else
						return new Dictionary<string,string> {};
		} set {}}

        /// <summary>
        /// Same parsing as sortsList, but reads the "cats" map of meta_string instead.
        /// </summary>
        public Dictionary<string,string> catsList { 
			get{ 
				if(meta_string != null)
					{
				            JavaScriptSerializer serializer = new JavaScriptSerializer();
				            try {
				            	Dictionary<string,string> temp = serializer.Deserialize<Dictionary<string,Dictionary<string,string>>>(meta_string)["cats"];
				            	if(temp.Count>0)
				            		return temp;
				            	else
				            		return new Dictionary<string,string> {};
				            }
				            catch(Exception){
				            	return new Dictionary<string,string> {};
				            }
				    }
					else
						return new Dictionary<string,string> {};
		} set {}}

        /// <summary>
        /// Parses banners_string as a JSON array of Banner. Null, empty or unparsable text gives a
        /// new empty list.
        /// </summary>
        public List<Banner> bannersList { 
			get{ 
				if(banners_string != null)
					{
			            JavaScriptSerializer serializer = new JavaScriptSerializer();
			            try {
			            	List<Banner> temp = serializer.Deserialize<List<Banner>>(banners_string);
			            	if(temp.Count >0)
			            		return temp;
			            	else
			            		return new List<Banner> {};
			            }
			            catch(Exception){
			            	return new List<Banner> {};
			            }
				    }
					else
						return new List<Banner> {};
		} set {}}

    }
}
