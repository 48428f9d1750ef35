/*
 * Plain record of one banner: id, key, value and url strings.
 */
using System;

namespace Hypermedia.Sample.Data
{
	public class Banner
	{
		public String id;
		public String key;
		public String value;
		public String url;
	}
}
