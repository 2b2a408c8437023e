/*
 * Holds a single key and value pair for an API request parameter.
 */
namespace Zenlavan.WebAPI
{
	public struct APIParam
	{
        public string   key;
        public string   value;

        public APIParam( string k, string v )
        {
            key     = k;
            value   = v;
        }
    }
}
