/*
 * A rating entry: float rank, comment, date string and user name.
 */
namespace Hypermedia.Sample.Data
{
    public class Score : Entity
    {
		public float rank {get;set;}

		public string comment {get;set;}

		public string date {get;set;}

		public string user_name {get;set;}
	}
}
