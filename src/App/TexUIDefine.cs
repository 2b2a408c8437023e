/*
 * Holds fixed relative folder prefixes for avatar, item, skill and other icon and banner textures
 * as static readonly strings; each one ends in a slash, so a file name can be appended directly.
 */
namespace App
{
	public class TexUIDefine
	{
        public static readonly string AvatarIconPath = "textures/icon/avatar/";
        public static readonly string BimIconPath = "textures/icon/bim/";
        public static readonly string ItemIconPath = "textures/icon/item/";
        public static readonly string SponsorIconPath = "textures/icon/sponsor/";
        public static readonly string HomeBannerPath = "textures/banner/home/";
        public static readonly string SkillIconPath = "textures/icon/skill/";
    }
}
