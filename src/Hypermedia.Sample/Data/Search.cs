namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the search resource in this resource-oriented sample application.
    /// </summary>
    public class Search : Entity
    {
		/// <summary>
		/// Has no fields of its own; SearchResource adds the result lists.
		/// </summary>
		public Search(){
		}
    }
}
