#define UNITYDISABLED


namespace Zenlavan
{
	namespace Functions
	{
		/// HelperObject.
		public class HelperObject
		{
			/// Constructor.
			public HelperObject()
			{
			}
		}
	}
}
