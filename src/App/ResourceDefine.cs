/*
 * Holds fixed names and paths for the resource pack group and the built-in UI font.
 */
namespace App
{
	public class ResourceDefine
	{
		public const string PACK_GROUP = "Resource";
		public const string BUILTIN_FONT_PATH = "UI/Font";
		public const string BUILTIN_FONT_NAME = "TT_KAFUTECHNO-H";
		public const string BUILTIN_ASCII_FONT_NAME = "TT_KAFUTECHNO-H";
	}
}
