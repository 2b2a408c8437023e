using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlavan;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>
	/// Home's menus as a player uses them: the header, the notices, the reward cases, the shop and its gacha, the
	/// age check and a store purchase, the avatar, combine, making and navigator making menus, the options.
	/// </summary>
	[Collection("Program")]
	public class HomeMenuTests
	{
		const string HEADER = "/UIRootMain/UI_Canvas_Home/UI_Parts_Header/Window";
		const string GEMS = HEADER + "/Item/Text_Item_Num";
		const string GOLD = HEADER + "/Gold/Text_Gold_Num";
		const string DIALOG = "/UIRootMain/CmnDialog/Window";
		const string AD = "/UIRootMain/UI_Canvas_Advertisement/UI_Layout_Advertisement";
		const string CASES = "/UIRootMain/UI_Canvas_Home/UI_Layout_Home/Case";
		const string CASE_POP = "/UIRootMain/UI_Canvas_POP_Case/UI_Layout_POP_Case/Window";
		const string SHOP = "/UIRootMain/UI_Canvas_Shop/UI_Layout_Shop/Tab_All";
		const string TC_ITEM = SHOP + "/Charges2/List_TC/Point_01/UI_Parts_Shop_Item(Clone)";
		const string GEM_ITEM = SHOP + "/Charges1/List_Choice/Point_01/UI_Parts_Shop_Item(Clone)";
		const string GACHA = SHOP + "/Avatar/Group/Banner(Clone)/List_Banner/Gasha/Gasha_01";
		const string SHOP_POP = "/UIRootMain/UI_Canvas_POP_Shop/UI_Layout_POP_Default/Window";
		const string AGE = "/UIRootMain/UI_Canvas_POP_AgeAuth/UI_Layout_POP_AgeAuth/Window/Point/Set";
		const string CHARACTER = "/UIRootMain/UI_Canvas_Home_Character/UI_Layout_Home_Character/Window/Character_All";
		const string AVATAR = "/UIRootMain/UI_Canvas_Avatar/UI_Layout_Avatar";
		const string AVATAR_LIST = AVATAR + "/Tab_Anim/ScrollView_All/ScrollView/AvatarListView";
		const string NAV_LIST = AVATAR + "/Tab_Anim/ScrollView_All/ScrollView/NavAvatarListView";
		const string CAMP = "/UIRootMain/UI_Canvas_Home_Camp/UI_Layout_Home_Camp/Window";
		const string COMBINE_LIST = AVATAR + "/Tab_Anim/ScrollView_All/ScrollView/CombineListView";
		const string CREATE = "/UIRootMain/UI_Canvas_Character_Create";
		const string HEAD = CREATE + "/UI_Layout_Character_Create_3/Button_Head/fade";
		const string OPTION = "/UIRootMain/UI_Canvas_Option/UI_Layout_POP_Option/Window";

		public HomeMenuTests(ProgramFixture program) { }

		[Fact]
		public void TheHeaderShowsThePlayerAndBothCurrenciesAndABuyOfTravelCoinsChangesThem()
		{
			RebootToHome();
			Settle();
			Assert.Equal("Player", TextOf(HEADER + "/Name/Text_Name"));
			Assert.True(int.Parse(TextOf(HEADER + "/Class/Text_Class_Num")) >= 1);
			Assert.True(int.Parse(TextOf(HEADER + "/BP/Text_BPNum")) >= 0);
			int gems = int.Parse(TextOf(GEMS)), gold = int.Parse(TextOf(GOLD));

			// The shop's 1000 TC for 10 gems: ProductBuy, and the header counts to the new amounts.
			OpenShop();
			Assert.Equal(new[] { true, false, false, false }, new[] { "Button_Choice", "Button_Banner", "Button_Charges1", "Button_Charges2" }.Select(b => IsOn("/UIRootMain/UI_Canvas_Shop/UI_Layout_Shop/Tab_List/" + b)));	// the first page's tab on
			Host.Command.Tap(TC_ITEM);
			Assert.True(RunUntilShown(SHOP_POP + "/Item/Item/Button_Y_Child"));
			Assert.Equal("1000 travel coins.", TextOf(SHOP_POP + "/Item/Item/Text_Mess"));
			Host.Command.Tap(SHOP_POP + "/Item/Item/Button_Y_Child");
			Assert.True(Frames.RunUntil(() => (gems - 10).ToString() == TextOf(GEMS) && (gold + 1000).ToString() == TextOf(GOLD), 20));
		}

		[Fact]
		public void ANoticeOpensItsPageAndHiddenForTodayTheServerNoLongerListsIt()
		{
			RebootToHome();
			Assert.True(RunUntilShown(AD + "/Image"));

			// The banner opens its page in the web view, the player's uid added to the address.
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			Host.Command.Tap(AD + "/Image");
			bool shown = RunUntilShown(DIALOG + "/Message");
			Console.SetOut(console);
			Assert.True(shown);
			string url = TextOf(DIALOG + "/Message");
			Assert.StartsWith("http://127.0.0.1/news/1?uid=", url);
			Assert.Contains("Webview " + url, output.ToString());
			Host.Command.Tap(DIALOG + "/Button_C");

			// Not again today, and close: NotDisplayNotice; after a reboot the list has no banner and none shows.
			Host.Command.Tap(AD + "/DownRoot/DownBG/Button_CheckBox");
			Host.Command.Tap(AD + "/DownRoot/DownBG/Button_N");
			Assert.True(Frames.RunUntil(() => !Shown(AD + "/Image"), 20));
			RebootToHome();
			Settle();
			Assert.False(Shown(AD + "/Image"));
			App.WebAPI.API_GetNoticeList.ResultList notices = null;
			var call = new App.WebAPI.API_GetNoticeList((info, code, r) => notices = r, (info, code) => null).CallCoroutine(false);
			Assert.True(Frames.RunUntil(() => !call.MoveNext(), 20));
			Assert.NotNull(notices);
			Assert.Empty(notices.pictureList ?? new App.WebAPI.API_GetNoticeList.PictureData[0]);
		}

		[Fact]
		public void ACaseStartsUnlockingAndAnotherOpensAtOnceForItsGems()
		{
			RebootToHome();
			Settle();

			// Case_01: unlock it (ReleaseCase); its countdown shows and runs.
			Host.Command.Tap(CASES + "/Case_01");
			Assert.True(RunUntilShown(CASE_POP + "/Button_Y"));
			Host.Command.Tap(CASE_POP + "/Button_Y");
			string time = CASES + "/Case_01/Fade/Case_Status/Release/Text_Time";
			Assert.True(RunUntilShown(time));
			string first = TextOf(time);
			Assert.True(Frames.RunUntil(() => first != TextOf(time), 5));

			// Case_02: open it now for the gems its pop-up asks (OpenCase): gems down, travel coins up, what was got shown.
			Settle();
			int gems = int.Parse(TextOf(GEMS)), gold = int.Parse(TextOf(GOLD));
			Host.Command.Tap(CASES + "/Case_02");
			Assert.True(RunUntilShown(CASE_POP + "/Button_Release/Fade/Release/Text_Icon_Num"));
			int cost = int.Parse(TextOf(CASE_POP + "/Button_Release/Fade/Release/Text_Icon_Num"));
			Assert.Equal(13, cost);	// two hours left: one gem per started 10 minutes, and one
			Host.Command.Tap(CASE_POP + "/Button_Release");
			Assert.True(RunUntilShown(DIALOG + "/Message", 20));
			string[] got = TextOf(DIALOG + "/Message").Split('\n');
			Assert.StartsWith("TC " + gold + " + ", got[0]);
			Assert.Equal("GEM " + (gems - cost) + " + 0", got[1]);
			Assert.StartsWith("UNIT x ", got[2]);
			Host.Command.Tap(DIALOG + "/Button_C");
			Assert.True(Frames.RunUntil(() => (gems - cost).ToString() == TextOf(GEMS) && int.TryParse(TextOf(GOLD), out int now) && now > gold, 20));
			// The slot is empty now (the placeholder's texts stay; the slot's state says it).
			Assert.True(Frames.RunUntil(() => App.CaseState.Not == Component<App.HomeCaseCtrl>(CASES + "/Case_02").GetCurrentState(), 20));
		}

		[Fact]
		public void TheAvatarGachaDrawsACostumeForItsGems()
		{
			RebootToHome();
			Settle();
			int gems = int.Parse(TextOf(GEMS));
			var drawn = DrawCostume();
			Assert.Equal(0, drawn.equip);
			Assert.True(Frames.RunUntil(() => (gems - 10).ToString() == TextOf(GEMS), 20));
		}

		[Fact]
		public void TheAvatarGachaClosesItsPopUpAfterTheDraw()
		{
			RebootToHome();
			Settle();
			DrawCostume();
			// The result read, the gacha's pop-up closes and leaves the shop usable.
			Assert.True(Frames.RunUntil(() => !Shown(SHOP_POP + "/Gasha/Item/Button_Y_Child") && !App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive(), 20));
		}

		[Fact]
		public void BuyingGemsAsksTheAgeOnceAndTheStoreTakesNoPayment()
		{
			RebootToHome();
			Settle();
			string gems = TextOf(GEMS), gold = TextOf(GOLD);
			OpenShop();

			// The age check first: of age, not asked again, confirmed (SetAdultStatus); then the gem pop-up.
			Host.Command.Tap(GEM_ITEM);
			Assert.True(RunUntilShown(AGE + "/Window_Base/Button_Over"));
			Host.Command.Tap(AGE + "/Window_Base/Button_Over");
			Host.Command.Tap(AGE + "/Window_Base/Toggle_Display");
			Host.Command.Tap(AGE + "/Window_Confirm/Button_Y_Child");
			Assert.True(Frames.RunUntil(() => !Shown(AGE) && Shown(SHOP_POP + "/Item/Item/Button_Y_Child"), 20));
			Assert.Equal("100 gemsを購入しますか？", TextOf(SHOP_POP + "/Item/Item/Text"));

			// The store takes no purchase here: its message, and nothing is granted.
			Host.Command.Tap(SHOP_POP + "/Item/Item/Button_Y_Child");
			Assert.True(RunUntilShown(DIALOG + "/Message"));
			Assert.Equal("現在、購入はご利用いただけません。", TextOf(DIALOG + "/Message"));
			Host.Command.Tap(DIALOG + "/Button_C");
			Settle();
			Assert.Equal(new[] { gems, gold }, new[] { TextOf(GEMS), TextOf(GOLD) });

			// The same visit asks no more.
			Host.Command.Tap(SHOP_POP + "/Item/Button_N");
			Assert.True(Frames.RunUntil(() => !Shown(SHOP_POP + "/Item/Item/Button_Y_Child"), 20));
			Host.Command.Tap(GEM_ITEM);
			Assert.True(RunUntilShown(SHOP_POP + "/Item/Item/Button_Y_Child"));
			Settle();
			Assert.False(Shown(AGE));

			// The server keeps the age: after a reboot the gem pop-up comes without the check.
			RebootToHome();
			OpenShop();
			Host.Command.Tap(GEM_ITEM);
			Assert.True(RunUntilShown(SHOP_POP + "/Item/Item/Button_Y_Child"));
			Settle();
			Assert.False(Shown(AGE));
			Assert.Equal("100 gemsを購入しますか？", TextOf(SHOP_POP + "/Item/Item/Text"));
		}

		[Fact]
		public void TheAvatarMenuLocksAndWearsCostumesAndSendsThemOnLeaving()
		{
			// A costume of this test's own (the others' stay as they are), drawn in the shop.
			RebootToHome();
			var drawn = DrawCostume();
			string row = AVATAR_LIST + "/Viewport/Content/item" + drawn.costumeId;
			OpenCharacterMenu("/Button_Avatar", AVATAR_LIST + "/Viewport/Content/item1");

			// The worn top (item1) and the drawn costume locked, the drawn costume put on; leaving sends LockCostume and SetCostume.
			Host.Command.Tap(AVATAR_LIST + "/Viewport/Content/item1");
			Assert.Equal("Jacket", TextOf(AVATAR + "/Status/Text_Name"));
			Host.Command.Tap(AVATAR + "/Status/Button_Lock");
			Assert.Equal("LOCK", TextOf(AVATAR + "/Status/Button_Lock/Text"));
			Assert.True(Shown(AVATAR_LIST + "/Viewport/Content/item1/Fade/Icon_Lock"));
			ShowTab(AVATAR_LIST, drawn);
			string worn = WornRow(AVATAR_LIST);	// of that part, before
			Assert.False(Shown(row + "/Fade/Icon_E"));
			Host.Command.Tap(row);
			Assert.True(Shown(row + "/Fade/Icon_E"));
			Host.Command.Tap(AVATAR + "/Status/Button_Lock");
			LeaveToCharacterMenu();

			// Read again: both are marked locked and the drawn costume is worn; the drawn one unlocked.
			OpenCharacterMenu("/Button_Avatar", AVATAR_LIST + "/Viewport/Content/item1");
			Assert.True(Shown(AVATAR_LIST + "/Viewport/Content/item1/Fade/Icon_Lock"));
			ShowTab(AVATAR_LIST, drawn);
			Assert.Equal(row, WornRow(AVATAR_LIST));
			Assert.True(Shown(row + "/Fade/Icon_Lock"));
			Host.Command.Tap(row);	// an accessory is taken off by this second tap
			Host.Command.Tap(AVATAR + "/Status/Button_Lock");
			Assert.Equal("UNLOCK", TextOf(AVATAR + "/Status/Button_Lock/Text"));

			// Dressed as before.
			if (null != worn) Host.Command.Tap(worn);
			Assert.Equal(worn, WornRow(AVATAR_LIST));
			LeaveToCharacterMenu();

			// The unlock holds: only the top is read back locked.
			OpenCharacterMenu("/Button_Avatar", AVATAR_LIST + "/Viewport/Content/item1");
			Assert.True(Shown(AVATAR_LIST + "/Viewport/Content/item1/Fade/Icon_Lock"));
			ShowTab(AVATAR_LIST, drawn);
			Assert.False(Shown(row + "/Fade/Icon_Lock"));
			LeaveToCharacterMenu();
		}

		[Fact]
		public void CombiningUsesUpTheFedCostume()
		{
			// A costume of this test's own to feed, drawn in the shop.
			RebootToHome();
			var drawn = DrawCostume();
			string feed = COMBINE_LIST + "/Viewport/Content/item" + drawn.costumeId;
			OpenCharacterMenu("/Button_Combine", COMBINE_LIST + "/Viewport/Content/item1");

			// The top item1 as the base, the drawn costume fed to it; the pop-up's yes sends CombineCostume.
			Host.Command.Tap(COMBINE_LIST + "/Viewport/Content/item1");
			Assert.StartsWith("Jacket Lv", TextOf(AVATAR + "/Combine/Text_Base"));
			ShowTab(COMBINE_LIST, drawn);
			Host.Command.Tap(feed);
			Assert.Equal("1", TextOf(AVATAR + "/Combine/Text_Feed"));
			Host.Command.Tap(AVATAR + "/Combine/Button_Combine");
			Assert.True(RunUntilShown("/UIRootMain/UI_Canvas_POP_Character/UI_Layout_POP_Character/Window/Button_Y"));
			Host.Command.Tap("/UIRootMain/UI_Canvas_POP_Character/UI_Layout_POP_Character/Window/Button_Y");
			string result = "/UIRootMain/UI_Canvas_POP_Child_Character/UI_Layout_POP_Child_Character/Window";
			Assert.True(RunUntilShown(result + "/Text", 20));
			Assert.StartsWith("Lv ", TextOf(result + "/Text"));

			// Its part listed again: the fed costume is gone.
			Host.Command.Tap(result + "/Button_Y");
			Settle();
			Assert.True(Frames.RunUntil(() => null == GameObject.Find(feed), 20));
			Assert.Null(SingletonGO<App.UserDataManager>.Instance.GetData<App.UDCostume>().GetCostumeFromCostumeId(drawn.costumeId));
		}

		[Fact]
		public void MakingTheAvatarAnewUsesATicketAndHomeReadsTheNewAppearance()
		{
			RebootToHome();
			Host.Command.Tap(HOME_MENU + "/Character");
			string tickets = CHARACTER + "/Button_Making/Fade/Ticket/Text_Amount";
			Assert.True(RunUntilShown(tickets));
			Settle();
			int ticket = int.Parse(TextOf(tickets));
			Assert.True(ticket >= 1);

			// The saved look is male (body size 0.9 to 1.1, ChrCreateParam.json); female gives 0.85 to 1.05; Reset brings back the male.
			OpenMaking();
			var body = GameObject.Find(CREATE).transform.Find("UI_Layout_Character_Create_2/ChrCreate/BodyParts_Setting/BodySize").GetComponent<Slider>();
			Host.Command.Tap(CREATE + "/UI_Layout_Character_Create_1/male_female_Root/female");
			Settle();
			Assert.Equal(0.85f, body.minValue);
			Assert.True(Frames.RunUntil(() => { Host.Command.Tap(CREATE + "/Button_Reset"); return App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive(); }, 20));
			Settle();
			Assert.Equal(new[] { 0.9f, 1.1f }, new[] { body.minValue, body.maxValue });

			// Nothing changed since the reset: the last page's Next uses no ticket and leaves.
			Host.Command.Tap(CREATE + "/UI_Layout_Character_Create_4/Next_Root/Button_Next");
			Assert.True(RunUntilShown(DIALOG + "/Message"));
			Assert.Equal("DontUseTicket", TextOf(DIALOG + "/Message"));
			Host.Command.Tap(DIALOG);	// the message closes on a tap
			Assert.True(Frames.RunUntil(() => !Shown(CREATE) && Shown(CHARACTER + "/Button_Making"), 20));
			Settle();

			// Making shows the saved look (data/player.json); the hair colour alone changed, then the last page's Next; the
			// ticket's dialog: yes (SetAppearanceData).
			OpenMaking();
			var before = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDAppearance>().GetAppearance().dataList;
			Assert.Equal(new[] { "Light", "Face 1", "Short hair", "Brown", "Dark brown", "Voice M1" }, new[] {
				"/UI_Layout_Character_Create_1/ChrCreate/height_weight_Root/Skin_Color/Text", "/UI_Layout_Character_Create_3/Button_Head/fade/face_Type/Text",
				"/UI_Layout_Character_Create_3/Button_Head/fade/Hair_Style/Text", "/UI_Layout_Character_Create_3/Button_Head/fade/Hair_Color/Text",
				"/UI_Layout_Character_Create_3/Button_Head/fade/Eye_Color/Text", "/UI_Layout_Character_Create_4/Player_Voice2/Text" }.Select(t => TextOf(CREATE + t)));
			Host.Command.Tap(HEAD + "/Button_Hair_Color_Right");
			Host.Command.Tap(CREATE + "/UI_Layout_Character_Create_4/Next_Root/Button_Next");
			Assert.True(RunUntilShown(DIALOG + "/Button_R"));
			Assert.Equal("ConfirmUseAvatarTicket", TextOf(DIALOG + "/Message"));
			Host.Command.Tap(DIALOG + "/Button_R");

			// Back on the character menu, one ticket fewer; the appearance Home reads is the new one, the name kept.
			Assert.True(Frames.RunUntil(() => !Shown(CREATE) && Shown(tickets) && (ticket - 1).ToString() == TextOf(tickets), 20));
			var appearance = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDAppearance>().GetAppearance().dataList;
			Assert.NotEqual(before.HairColor, appearance.HairColor);
			Assert.Equal(new object[] { before.gender, before.hairPart, before.facePart, before.voice, before.SkinColor, before.EyeColor, before.bodyScale, before.headScale, before.breastScale, before.spineScale, before.hipScale, before.armsScale, before.legsScale },
				new object[] { appearance.gender, appearance.hairPart, appearance.facePart, appearance.voice, appearance.SkinColor, appearance.EyeColor, appearance.bodyScale, appearance.headScale, appearance.breastScale, appearance.spineScale, appearance.hipScale, appearance.armsScale, appearance.legsScale });
			Assert.Equal("Player", appearance.nickname);
			Assert.Equal("Player", TextOf(HEADER + "/Name/Text_Name"));
		}

		[Fact]
		public void TheNavigatorsMakingSendsTheNavigatorsNewColours()
		{
			RebootToHome();
			Host.Command.Tap(HOME_MENU + "/Camp");
			string camp = "/UIRootMain/UI_Canvas_Home_Camp/UI_Layout_Home_Camp/Window/Button_NavMaking";
			Assert.True(RunUntilShown(camp));
			Settle();
			Host.Command.Tap(camp);
			Assert.True(Frames.RunUntil(() => null != NavAppearance() && !string.IsNullOrEmpty(TextOf(HEAD + "/Hair_Color/Text")), 20));
			Settle();
			var before = NavAppearance();
			string hair = TextOf(HEAD + "/Hair_Color/Text"), eye = TextOf(HEAD + "/Eye_Color/Text");

			// The next hair and eye colours, then the last page's Next: SetAppearanceData for the navigator (owner 2).
			Host.Command.Tap(HEAD + "/Button_Hair_Color_Right");
			Host.Command.Tap(HEAD + "/Button_Eye_Color_Right");
			Assert.NotEqual(hair, TextOf(HEAD + "/Hair_Color/Text"));
			Assert.NotEqual(eye, TextOf(HEAD + "/Eye_Color/Text"));
			Host.Command.Tap(CREATE + "/UI_Layout_Character_Create_4/Next_Root/Button_Next");
			Assert.True(Frames.RunUntil(() => !Shown(CREATE) && null != NavAppearance() && !ReferenceEquals(before, NavAppearance()), 20));
			var after = NavAppearance();
			Assert.NotEqual(before.HairColor, after.HairColor);
			Assert.NotEqual(before.EyeColor, after.EyeColor);
			Assert.Equal(before.gender, after.gender);
		}

		[Fact]
		public void TheNavigatorsCostumeMenuSendsTheNavigatorsWornCostumesOnLeaving()
		{
			RebootToHome();
			OpenNavAvatar();
			var nav = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDNavCostume>();
			var acc = Array.Find(nav.GetNavCostumeList(), c => "ACC" == c.part);
			Assert.NotNull(acc);
			string row = NAV_LIST + "/Viewport/Content/item" + acc.costumeId;
			var before = NavWornIds();
			Assert.DoesNotContain(acc.costumeId, before);

			// The accessory tab, the accessory put on; leaving sends SetCostume for the navigator (owner 2).
			ShowTab(NAV_LIST, acc);
			Host.Command.Tap(row);
			Assert.True(Shown(row + "/Fade/Icon_E"));
			LeaveToCamp();
			var after = NavWornIds();
			Assert.Contains(acc.costumeId, after);
			Assert.Equal(before.Count + 1, after.Count);

			// Dressed as before: a second tap takes the accessory off.
			OpenNavAvatar();
			ShowTab(NAV_LIST, acc);
			Assert.True(Shown(row + "/Fade/Icon_E"));
			Host.Command.Tap(row);
			Assert.False(Shown(row + "/Fade/Icon_E"));
			LeaveToCamp();
			Assert.Equal(before, NavWornIds());
		}

		[Fact]
		public void OptionsAreSavedAndStaySetAfterAReboot()
		{
			RebootToHome();
			OpenOptions();
			bool yRev = IsOn(OPTION + "/SettingRoot/Camera/Toggle_YRev");
			string graphic = IsOn(OPTION + "/SettingRoot/Graphic/Toggle_Low") ? "/Toggle_High" : "/Toggle_Low";
			string was = Array.Find(new[] { "/Toggle_High", "/Toggle_Middle", "/Toggle_Low" }, t => IsOn(OPTION + "/SettingRoot/Graphic" + t));

			// Y reversed and the other graphics level; closing saves them.
			SetOptions(graphic);
			RebootToHome();
			OpenOptions();
			Assert.Equal(!yRev, IsOn(OPTION + "/SettingRoot/Camera/Toggle_YRev"));
			Assert.True(IsOn(OPTION + "/SettingRoot/Graphic" + graphic));

			// As they were.
			SetOptions(was);
		}

		//---------------------------------------------------------------------------------------------

		static void OpenShop()
		{
			Host.Command.Tap(HOME_MENU + "/Shop");
			Assert.True(RunUntilShown(TC_ITEM, 20));
			Settle();
		}

		/// <summary>From Home, the character menu's button; its first-visit tutorial closed; until the object at shownPath is up.</summary>
		static void OpenCharacterMenu(string button, string shownPath)
		{
			if (!Shown(CHARACTER + button))
			{
				Host.Command.Tap(HOME_MENU + "/Character");
				Assert.True(RunUntilShown(CHARACTER + button));
				Settle();
			}
			Host.Command.Tap(CHARACTER + button);
			Assert.True(Frames.RunUntil(() => Shown(shownPath) || Shown(DIALOG + "/Button_C"), 20));
			if (Shown(DIALOG + "/Button_C")) Host.Command.Tap(DIALOG + "/Button_C");	// the tutorial
			Assert.True(RunUntilShown(shownPath));
			Settle();
		}

		/// <summary>The header's back button, and on until the character menu is up again.</summary>
		static void LeaveToCharacterMenu()
		{
			Host.Command.Tap(HEADER + "/Button_Back");
			Assert.True(Frames.RunUntil(() => !Shown(AVATAR) && Shown(CHARACTER + "/Button_Avatar"), 20));
			Settle();
		}

		/// <summary>From Home, the camp's navigator costume menu, until its tops are listed with the worn one marked.</summary>
		static void OpenNavAvatar()
		{
			if (!Shown(CAMP + "/Button_NavAvatar"))
			{
				Host.Command.Tap(HOME_MENU + "/Camp");
				Assert.True(RunUntilShown(CAMP + "/Button_NavAvatar"));
				Settle();
			}
			Host.Command.Tap(CAMP + "/Button_NavAvatar");
			// The tops listed, the worn one marked once the navigator's worn costumes are read.
			Assert.True(Frames.RunUntil(() => Shown(NAV_LIST + "/Viewport/Content") && null != WornRow(NAV_LIST), 20));
			Settle();
		}

		/// <summary>The header's back button, and on until the camp menu is up again.</summary>
		static void LeaveToCamp()
		{
			Host.Command.Tap(HEADER + "/Button_Back");
			Assert.True(Frames.RunUntil(() => !Shown(AVATAR) && Shown(CAMP + "/Button_NavAvatar"), 20));
			Settle();
		}

		/// <summary>The navigator's worn costume ids as last read, in order.</summary>
		static System.Collections.Generic.List<int> NavWornIds()
		{
			var ids = new System.Collections.Generic.List<int>();
			foreach (var c in SingletonGO<App.UserDataManager>.Instance.GetData<App.UDNavEquip>().GetNavEquipData()) ids.Add(c.costumeId);
			ids.Sort();
			return ids;
		}

		/// <summary>The shop's avatar gacha from Home: the costume drawn (the newest the player has), named in the result.</summary>
		static App.CostumeData DrawCostume()
		{
			int known = NewestCostumeId();
			OpenShop();
			Host.Command.Tap(GACHA);
			Assert.True(RunUntilShown(SHOP_POP + "/Gasha/Item/Button_Y_Child"));
			Host.Command.Tap(SHOP_POP + "/Gasha/Item/Button_Y_Child");
			Assert.True(RunUntilShown(DIALOG + "/Message", 20));
			string name = TextOf(DIALOG + "/Message").Replace(" NEW", "");
			Host.Command.Tap(DIALOG + "/Button_C");
			Assert.True(Frames.RunUntil(() => NewestCostumeId() > known, 20));
			Settle();	// the player data read again
			var drawn = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDCostume>().GetCostumeFromCostumeId(NewestCostumeId());
			Assert.Equal(name, drawn.m_MstAvatar.avatarName);
			return drawn;
		}

		/// <summary>The highest costume id among the player's costumes as last read (ids grow), 0 for none.</summary>
		static int NewestCostumeId()
		{
			int newest = 0;
			foreach (var c in SingletonGO<App.UserDataManager>.Instance.GetData<App.UDCostume>().GetCostumeList()) newest = Math.Max(newest, c.costumeId);
			return newest;
		}

		/// <summary>The tab of the costume's part.</summary>
		static string TabOf(App.CostumeData costume)
		{
			return "TOP" == costume.part ? "Button_UP" : ("BTM" == costume.part ? "Button_Down" : "Button_Item");
		}

		/// <summary>The tab of the costume's part, its row shown.</summary>
		static void ShowTab(string listPath, App.CostumeData costume)
		{
			Host.Command.Tap(AVATAR + "/Tab_List/" + TabOf(costume));
			Settle();
			Assert.True(ShowRow(listPath, "item" + costume.costumeId));
		}

		/// <summary>The path of the listed row marked as worn, null for none.</summary>
		static string WornRow(string listPath)
		{
			Transform content = GameObject.Find(listPath + "/Viewport/Content").transform;
			for (int i = 0; i < content.childCount; i++)
			{
				string path = listPath + "/Viewport/Content/" + content.GetChild(i).name;
				if (Shown(path) && Shown(path + "/Fade/Icon_E")) return path;
			}
			return null;
		}

		static void OpenMaking()
		{
			Host.Command.Tap(CHARACTER + "/Button_Making");
			Assert.True(RunUntilShown(CREATE + "/UI_Layout_Character_Create_1/male_female_Root/female"));
			Settle();
		}

		static void OpenOptions()
		{
			Host.Command.Tap(HOME_MENU + "/Option");
			Assert.True(RunUntilShown(OPTION + "/SettingRoot/Camera/Toggle_YRev"));
			Settle();
		}

		/// <summary>Y reversed turned over, this graphics level, and the close button.</summary>
		static void SetOptions(string graphic)
		{
			Host.Command.Tap(OPTION + "/SettingRoot/Camera/Toggle_YRev");
			Host.Command.Tap(OPTION + "/SettingRoot/Graphic" + graphic);
			Assert.True(IsOn(OPTION + "/SettingRoot/Graphic" + graphic));
			Assert.Single(new[] { "/Toggle_High", "/Toggle_Middle", "/Toggle_Low" }, t => IsOn(OPTION + "/SettingRoot/Graphic" + t));
			Host.Command.Tap(OPTION + "/Button_N");
			Assert.True(Frames.RunUntil(() => !Shown(OPTION), 20));
			Settle();
		}

		static App.WebAPI.API_GetAppearance.ResultData NavAppearance()
		{
			var nav = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDNavAppearance>();
			return null != nav && null != nav.GetNavAppearance() ? nav.GetNavAppearance().dataList : null;
		}

		/// <summary>Scrolls the list from its top down as a finger would until the row is shown; false when it never is.</summary>
		static bool ShowRow(string listPath, string row)
		{
			var scroll = Component<ScrollRect>(listPath);
			for (int step = 20; step >= 0; step--)
			{
				if (null != scroll) scroll.normalizedPosition = new Vector2(0f, step / 20f);
				EngineLoop.RunFrame();
				// Shown, and showing its costume.
				if (Shown(listPath + "/Viewport/Content/" + row)) return RunUntilShown(listPath + "/Viewport/Content/" + row + "/Fade/Text_Name");
			}
			return false;
		}

		/// <summary>The object's component of this type, without growing one on a placeholder.</summary>
		static T Component<T>(string path) where T : class
		{
			var go = GameObject.Find(path);
			Assert.NotNull(go);
			return Array.Find(go.GetComponents<Component>(), c => c is T) as T;
		}

		static bool IsOn(string path)
		{
			return Component<Toggle>(path).isOn;
		}
	}
}
