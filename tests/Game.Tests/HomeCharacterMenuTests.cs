using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlavan;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>Home's character, exchange, gift, goods, camp and present box menus, opened from Home as a player does.</summary>
	[Collection("Program")]
	public class HomeCharacterMenuTests
	{
		/// <summary>
		/// These are full hierarchy paths for GameObject.Find, which only finds active objects.
		/// </summary>
		const string CHARACTER = "/UIRootMain/UI_Canvas_Home_Character/UI_Layout_Home_Character";
		const string AVATAR = "/UIRootMain/UI_Canvas_Avatar/UI_Layout_Avatar";
		const string AVATAR_ROWS = AVATAR + "/Tab_Anim/ScrollView_All/ScrollView/AvatarListView/Viewport/Content";
		const string CHILD_POP = "/UIRootMain/UI_Canvas_POP_Child_Character/UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character";
		const string GOODS = "/UIRootMain/UI_Canvas_Property/UI_Layout_Property";
		const string GOODS_ROWS = GOODS + "/Tab_Anim/ScrollView_All/ScrollView/InventoryListView/Viewport/Content";
		const string CAMP = "/UIRootMain/UI_Canvas_Home_Camp/UI_Layout_Home_Camp/Window/Sales";
		const string BOX = "/UIRootMain/UI_Canvas_Box/UI_Layout_Box/Tab_Anim";
		const string BOX_ROWS = BOX + "/ScrollView_All/ScrollView/BoxListView/Viewport/Content";
		const string HEADER = "/UIRootMain/UI_Canvas_Home/UI_Parts_Header/Window";

		public HomeCharacterMenuTests(ProgramFixture program) { }

		[Fact]
		public void TheCharacterMenuOpensItsMenusAndMakingNeedsAnAvatarTicket()
		{
			RebootToHome();
			Open(HOME_MENU + "/Character", "CharacterMain");
			int tickets = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDPlayerData>().PlayerData.avatarTicket;
			// Making is enabled exactly when the player holds at least one avatar ticket.
			Assert.Equal(tickets > 0, GameObject.Find(CHARACTER + "/Window/Character_All/Button_Making").GetComponent<Button>().interactable);

			Open(CHARACTER + "/Window/Character_All/Button_Exchange", "ExchangeMain");
			Open("/UIRootMain/UI_Canvas_Home/UI_Parts_Header/Window/Button_Back", "CharacterMain");
			Open(CHARACTER + "/Button_Present", "PresentMain");
		}

		[Fact]
		public void ATicketExchangedForACostumeThenShowsInGoods()
		{
			RebootToHome();
			Open(HOME_MENU + "/Goods", "GoodsMain");
			// The list view fills some frames after the scene opens, so the test waits for rows
			// before reading them.
			Assert.True(Frames.RunUntil(() => 0 < Rows(GOODS_ROWS).Count, 20));
			// These are the costume ids owned before the exchange, used later to pick out the one
			// added.
			var owned = Rows(GOODS_ROWS).Select(r => ((App.CostumeData)Data(r)).costumeId).ToList();

			Open(HOME_MENU + "/Character", "CharacterMain");
			Open(CHARACTER + "/Window/Character_All/Button_Exchange", "ExchangeMain");
			Assert.True(Frames.RunUntil(() => Idle() && 0 < Rows(AVATAR_ROWS).Count, 20));
			var row = Rows(AVATAR_ROWS)[0];
			var costume = (App.AvatarParam)Data(row);
			int tickets = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDPlayerData>().PlayerData.recycleTicket;
			// The first row must be affordable with recycle tickets, or the exchange could not go
			// through.
			Assert.True(costume.exchangeRt <= tickets);

			Host.Command.Tap(PathOf(row));
			Host.Command.Tap(AVATAR + "/Status/Button_Y");
			Host.Command.Tap(CHILD_POP + "/TicketList/Ticket/ScrollView_All/ScrollView/TicketListView/Viewport/Content/recycleTicket/Button_Y");
			// The shown count drops by the costume's price. For example, 5 tickets and an
			// exchangeRt of 3 should show "2".
			Assert.True(Frames.RunUntil(() => TextOf("/UIRootMain/UI_Canvas_Avatar/UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Ticket/Text_Num") == (tickets - costume.exchangeRt).ToString(), 20));

			Open(HOME_MENU + "/Goods", "GoodsMain");
			// There is exactly one more row, and it is the exchanged costume.
			Assert.True(Frames.RunUntil(() => Idle() && Rows(GOODS_ROWS).Count == owned.Count + 1, 20));
			var added = Rows(GOODS_ROWS).Select(r => (App.CostumeData)Data(r)).Single(c => !owned.Contains(c.costumeId));
			Assert.Equal(costume.index, added.masterId);
		}

		[Fact]
		public void AGiftToTheNavigatorRaisesHerMotivationAndPaysBackTickets()
		{
			RebootToHome();
			int before, after;
			App.CostumeData gift = GiftACostume(out before, out after);
			Assert.True(after > before);
			// Spaces around the count keep, for example, 1 from matching inside 12.
			Assert.Contains(" " + gift.recycleTicket + " ", TextOf(CHILD_POP + "/TicketIcon/Text"));
			Assert.Equal(after.ToString(), TextOf("/UIRootMain/UI_Canvas_Avatar/UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Appeal/Text_Num"));
			Assert.DoesNotContain(Rows(AVATAR_ROWS), r => ((App.CostumeData)Data(r)).costumeId == gift.costumeId);
		}

		[Fact]
		public void GoodsShowsThePlayersTheNavigatorsAndTheItemTabs()
		{
			RebootToHome();
			Open(HOME_MENU + "/Goods", "GoodsMain");
			var users = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDCostume>().GetCostumeList().Select(c => c.costumeId).ToList();
			Assert.NotEmpty(users);
			// Both sides are sorted because the list's order need not follow the data's order.
			Assert.True(Frames.RunUntil(() => Rows(GOODS_ROWS).Select(r => ((App.CostumeData)Data(r)).costumeId).OrderBy(i => i).SequenceEqual(users.OrderBy(i => i)), 20));

			Host.Command.Tap(GOODS + "/Tab_List/Button_Nav");
			var navs = SingletonGO<App.UserDataManager>.Instance.GetData<App.UDNavCostume>().GetNavCostumeList().Select(c => c.costumeId).ToList();
			Assert.NotEmpty(navs);
			Assert.True(Frames.RunUntil(() => Idle() && Rows(GOODS_ROWS).Select(r => ((App.CostumeData)Data(r)).costumeId).OrderBy(i => i).SequenceEqual(navs.OrderBy(i => i)), 20));

			Host.Command.Tap(GOODS + "/Tab_List/Button_Item");
			Assert.True(Frames.RunUntil(() => Idle() && 0 == Rows(GOODS_ROWS).Count, 20));
		}

		[Fact]
		public void TheCampContactsASponsorOnceTheNavigatorIsMotivatedEnough()
		{
			RebootToHome();
			Open(HOME_MENU + "/Camp", "CampMain");
			string motivation = "/UIRootMain/UI_Canvas_Home_Camp/UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Appeal/Text_Num";
			Assert.True(Frames.RunUntil(() => !string.IsNullOrEmpty(TextOf(motivation)), 20));
			// Below 10, a costume is gifted first. Camp is then reopened because the gift leaves
			// Home on the present menu.
			if (int.Parse(TextOf(motivation)) < 10)
			{
				int before, after;
				GiftACostume(out before, out after);
				Open(HOME_MENU + "/Camp", "CampMain");
			}
			Host.Command.Tap(CAMP + "/Sales/Button_Sales");
			string cost = "/UIRootMain/UI_Canvas_POP_Child_Character/UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/Cost";
			Assert.True(Frames.RunUntil(() => Idle() && "600" == TextOf(cost + "/List_Num/Text_Time/Text_Num"), 20));
			Host.Command.Tap(cost + "/Button_Y_Child");
			Assert.True(Frames.RunUntil(() => Idle() && !string.IsNullOrEmpty(TextOf(CAMP + "/Sales_ing/Button_Sales2/Fade/Text_TimeNum")), 20));
			// The pop-up timer alone is not enough; the stored sponsor state must change too.
			Assert.Equal(App.WebAPI.eSalesStatus.SELLING, SingletonGO<App.UserDataManager>.Instance.GetData<App.UDSponsorData>().GetData().EStatus);
		}

		[Fact]
		public void APresentTakenLeavesTheBoxAndTheCountChanges()
		{
			RebootToHome();
			Open(HOME_MENU + "/Box", "BoxMain");
			Assert.True(Frames.RunUntil(() => Idle() && 0 < Rows(BOX_ROWS).Count, 20));
			int count = int.Parse(TextOf(BOX + "/Text_Num"));
			// The badge count must equal the number of rows shown.
			Assert.Equal(count, Rows(BOX_ROWS).Count);
			// What the presents hold of TC and gems, which the header shows once they are taken.
			var held = Rows(BOX_ROWS).SelectMany(r => ((App.WebAPI.API_GetPresentList.ResultData)Data(r)).present).ToList();
			// This is the gold the header should show once everything is taken. For example, 1000
			// shown plus presents of 200 and 300 gives 1500.
			int gold = int.Parse(TextOf(HEADER + "/Gold/Text_Gold_Num")) + held.Where(i => "money" == i.itemId).Sum(i => i.count);
			int gems = int.Parse(TextOf(HEADER + "/Item/Text_Item_Num")) + held.Where(i => "unpaidPoint" == i.itemId).Sum(i => i.count);
			// Without money among the presents, the gold check would pass with nothing received.
			Assert.True(0 < held.Count(i => "money" == i.itemId));
			// The row's name is kept so the test can check afterwards that no row still has it.
			string taken = Rows(BOX_ROWS)[0].name;

			Host.Command.Tap(BOX_ROWS + "/" + taken + "/All/Button");
			Assert.True(RunUntilShown("/UIRootMain/UI_Canvas_POP_Box/UI_Layout_POP_Box/Window/Button_Y"));
			Host.Command.Tap("/UIRootMain/UI_Canvas_POP_Box/UI_Layout_POP_Box/Window/Button_Y");
			Assert.True(Frames.RunUntil(() => Idle() && (count - 1).ToString() == TextOf(BOX + "/Text_Num") && count - 1 == Rows(BOX_ROWS).Count, 20));
			Assert.DoesNotContain(Rows(BOX_ROWS), r => r.name == taken);

			Host.Command.Tap(BOX + "/Button_ReceiveAll");
			Assert.True(Frames.RunUntil(() => Idle() && "0" == TextOf(BOX + "/Text_Num") && 0 == Rows(BOX_ROWS).Count, 20));
			// The expected sums were taken before the first present was received, so they include
			// that present too.
			Assert.True(Frames.RunUntil(() => gold.ToString() == TextOf(HEADER + "/Gold/Text_Gold_Num") && gems.ToString() == TextOf(HEADER + "/Item/Text_Item_Num"), 20));
		}

		/// <summary>Character, Present: the first costume that can be given and has showy points (of the top, bottom or accessory tab) goes to the navigator.</summary>
		static App.CostumeData GiftACostume(out int before, out int after)
		{
			Open(HOME_MENU + "/Character", "CharacterMain");
			Open(CHARACTER + "/Button_Present", "PresentMain");
			App.ListItem row = null;
			// null means no tap, so the tab already open on entry is searched first.
			foreach (string tab in new[] { null, "Button_Down", "Button_Item" })
			{
				if (null != tab) Host.Command.Tap(AVATAR + "/Tab_List/" + tab);
				// The result is ignored, so an empty tab just moves the search on to the next one.
				Frames.RunUntil(() => Idle() && 0 < Rows(AVATAR_ROWS).Count, 10);
				// The first match wins, and tabs after it are never opened.
				row = Rows(AVATAR_ROWS).FirstOrDefault(r => { var c = (App.CostumeData)Data(r); return 1 == c.moveFlag && 0 == c.equip && 0 < c.showyPoint; });
				if (null != row) break;
			}
			Assert.NotNull(row);
			var gift = (App.CostumeData)Data(row);
			string motivation = "/UIRootMain/UI_Canvas_Avatar/UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Appeal/Text_Num";
			// The pop-up reads "<before>  →  <after>", so after is parsed from what follows this
			// prefix. For example, "12  →  15" gives 15.
			string from = TextOf(motivation) + "  →  ";
			before = int.Parse(TextOf(motivation));

			Host.Command.Tap(PathOf(row));
			Host.Command.Tap(AVATAR + "/Status/Button_Y");
			Host.Command.Tap("/UIRootMain/UI_Canvas_POP_Character/UI_Layout_POP_Character/Window/ButtonSet1/Button_Y");
			Assert.True(Frames.RunUntil(() => Idle() && TextOf(CHILD_POP + "/Present/Text_Num").StartsWith(from), 20));
			after = int.Parse(TextOf(CHILD_POP + "/Present/Text_Num").Substring(from.Length));
			Host.Command.Tap(CHILD_POP + "/Present/Button_Y_Child");
			Assert.True(Frames.RunUntil(() => !string.IsNullOrEmpty(TextOf(CHILD_POP + "/TicketIcon/Text")), 20));
			Host.Command.Tap(CHILD_POP + "/TicketIcon/Button_Y_Child");
			// An out parameter can't be used inside a lambda, so its value is copied to a local
			// first.
			int shown = after;
			Assert.True(Frames.RunUntil(() => Idle() && shown.ToString() == TextOf(motivation), 20));
			return gift;
		}

		/// <summary>Taps the button and runs frames until Home's open menu is that scene and nothing is loading.</summary>
		static void Open(string button, string scene)
		{
			Assert.True(RunUntilShown(button));
			Assert.True(Frames.RunUntil(Idle, 20));
			Host.Command.Tap(button);
			// The message names the menu actually reached, to tell a wrong turn from a slow one.
			Assert.True(Frames.RunUntil(() => Idle() && scene == Menu(), 20), "no " + scene + " but " + Menu());
		}

		static string Menu()
		{
			// A missing root, Home or menu gives null rather than throwing.
			var home = null != CurrentRoot() ? CurrentRoot().GetSubScene<App.Scene.Home>(true) : null;
			var menu = null != home ? home.GetSubScene<SceneBase>(true) : null;
			return null != menu ? menu.GetType().Name : null;
		}

		static bool Idle()
		{
			return !App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive();
		}

		/// <summary>The rows that the list view made under its content, in order.</summary>
		static List<App.ListItem> Rows(string content)
		{
			var go = GameObject.Find(content);
			var rows = new List<App.ListItem>();
			// A content object not found yet gives an empty list, which counts as no rows.
			for (int i = 0; null != go && i < go.transform.childCount; i++)
			{
				var item = Array.Find(go.transform.GetChild(i).GetComponents<Component>(), c => c is App.ListItem) as App.ListItem;
				// Inactive rows and rows without data are skipped, so the count matches what the
				// list shows.
				if (null != item && item.gameObject.activeInHierarchy && null != item.ItemData) rows.Add(item);
			}
			return rows;
		}

		static object Data(App.ListItem row)
		{
			return ((ListItemData)row.ItemData).ItemData;
		}

		static string PathOf(Component c)
		{
			string path = "";
			// The path is built from the leaf up by prepending names. For example, Root/A/Item
			// gives "/Root/A/Item", the form GameObject.Find takes.
			for (var t = c.transform; null != t; t = t.parent) path = "/" + t.name + path;
			return path;
		}
	}
}
