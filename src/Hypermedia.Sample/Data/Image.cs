using System;
using System.Net.Http;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the image resource in this resource-oriented sample application.
    /// </summary>
	public class Image : Entity
	{
		private readonly HttpClient _httpClient;

		/// <summary>
		/// Every construction, including each one the deserializer makes, creates an HttpClient
		/// bound to Base.Baseurl.
		/// </summary>
		public Image()
        {
			_httpClient = new HttpClient
            {
                BaseAddress = new Uri(Base.Baseurl)
            };
		}

		public string name {get; set;}
		public string url {get; set;}

	}
}
