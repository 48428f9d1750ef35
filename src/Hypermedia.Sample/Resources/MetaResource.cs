/*
 * A single meta entry: a string key with an untyped value.
 */
namespace Hypermedia.Sample.Resources
{
    public class MetaResource
    {
        public string key {get;set;}
        public object value {get;set;}
    }
}
