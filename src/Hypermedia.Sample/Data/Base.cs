/*
 * Holds the API base address and turns an error response into message boxes. handleJSONErrorAsync
 * reads the body as UTF-8 and deserializes it into errorObj, whose errors list follows the shape
 * of the errors class, then shows one box per entry. cats and catsObj wrap category data in the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.IO;
using System.Net.Http;
using System.Web;

namespace Hypermedia.Sample.Data{
	public class Base{
		public static string Baseurl = "https://back.shop.example/api/";

        /// <summary>
        /// Being async void, it cannot be awaited, so the boxes appear after the body has been
        /// read. With no errors list nothing is shown, and any read or parse failure shows the
        /// exception text instead.
        /// </summary>
        public static async void handleJSONErrorAsync(HttpResponseMessage response)
        {
            try
            {
                Stream receiveStream = await response.Content.ReadAsStreamAsync();
                StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);
                string responseData = readStream.ReadToEnd();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                errorObj res = serializer.Deserialize<errorObj>(responseData);
                if (res.errors != null)
                {
                    foreach (var item in res.errors)
                    {
                        MessageBox.Show(item.detail, item.title);
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

    }


	public class errors{
		public string status {get;set;}
		public string code {get;set;}
		public string title {get;set;}
		public string detail {	get;set;}
	}

	public class errorObj{
		  public List<errors> errors;
	}

	public class cats{
		private Dictionary<string,object> item_cats;
	}
	public class catsObj{
		  public List<cats> cats;
	}
}
