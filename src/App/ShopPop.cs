/*
 * Drives the shop's purchase popup. One component fills a shared window for each kind of product
 * (skill unit, case, gem, TC, ticket, other store product, avatar gacha), switches the tab
 * animator to the matching panel, and binds the generic left and right buttons to closures for
 * that product. Each public MenuIN variant turns the object on, locks the main scene, runs its
 * setup and plays the IN trigger. MenuOut plays Out, runs the pending m_OnCloseProc, waits for the
 * Out state to end, then restores the scene and clears all handlers. Unit, TC and ticket buys are
 * counted locally and sent in one ProductBuy when the popup closes, while case and gacha buys call
 * the server at once in a chain of serialized coroutines. SetMainScene and SetHomeScene must run
 * before the popup is opened.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using ZenlavanError = Zenlavan.Error;
using Zenlavan;
using App.Scene;
using App.WebAPI;

namespace App
{
	//-------------------------------------------------
	// ショップ画面 ポップアップ表示処理
	//-------------------------------------------------
	public class ShopPop : MonoBehaviour
	{
		/// <summary>
		/// Every tab path below is built by appending to this root, so the window's hierarchy path
		/// is held in one string; the gacha path uses the folder name "Gasha" exactly as the
		/// lookups need it.
		/// </summary>
		private const string Path = "UI_Layout_POP_Default/Window/";			// 購入画面ウィンドウパス
		private const string PathUnit = Path + "Unit/Unit/";					// ユニット
		private const string PathItem = Path + "Item/Item/";					// アイテム
		private const string PathCase = Path + "Case/Case/";					// ケース
		private const string PathGacha = Path + "Gasha/Item/";					// ガチャ

		// 画面のルート
		private UIPartsRoot m_UIPartsRoot;
		/// <summary>
		/// Set through SetMainScene; every MenuIN variant, MenuOut's final step and several
		/// purchase callbacks use it without a null check.
		/// </summary>
		private ShopMain m_MainScene;
		/// <summary>
		/// Set through SetHomeScene; purchase paths use it to redraw the header (RefleshHeader),
		/// play the case opening demo and return home after a gacha error.
		/// </summary>
		private Home m_HomeScene;
		
		// 表示演出アニメータ
		private Animator m_InOutAnimator;			// ポップアップIN/OUT用
		/// <summary>
		/// Receives one of the triggers "Unit", "Case", "Item" or "Gasha"; the gem, TC, ticket and
		/// other-product popups all share the "Item" panel.
		/// </summary>
		private Animator m_TabAnm;                  // Unit、Item、Case、Gasha切り替え用

		// 操作フラグ
		bool m_IsInteractable = false;
		
		// ボタンのコールバック
		private Action m_LeftBtnHandler = null;     // 左ボタン
		/// <summary>
		/// Each Setup method rebinds these as closures that capture the current product info and
		/// player data; OnLeftBtn and OnRightBtn call whatever is bound, and MenuOut sets them back
		/// to null.
		/// </summary>
		private Action m_RightBtnHandler = null;    // 右ボタン

		// UnitBuy
		private int m_TotalBuyNum = 0;

		// Case演出用
		private Animator m_DispAnimator;		// 開封演出切り替え用アニメータ
		/// <summary>
		/// Written by the case setup from the master data's r5Get; Update copies it into the case
		/// animator's "use5Star" bool.
		/// </summary>
		bool m_Use5Star = false;

		// 状態フラグ
		private bool m_ReqUpdateShopList = false;	// ショップリスト要求フラグ
		/// <summary>
		/// Marks purchases counted locally but not yet sent; the close processes send a request
		/// only when this is set and m_TotalBuyNum is above zero.
		/// </summary>
		private bool m_ReqUpdateParam = false;		// サーバへ購入通信を要求

		// スキルアイコンセッター
		IconSetter m_SkillIconSetter;

		// 購入リザルト
		API_ProductBuy.ResultList m_BuyResult;
		/// <summary>
		/// Reset to false at the start of every _ProductBuy and set true only by the success
		/// callback, so after a request it tells whether that request succeeded.
		/// </summary>
		bool m_BuyComplete = false;

		// アバターガチャリザルト
		private API_AvatarGacha.ResultList m_AvatarGacha;

		// 終了時のみ特殊処理対象となるコルーチン
		private EnhancedEnumerator m_OnCloseProc = EnhancedEnumerator.NOP();

		//===============================================================
		//
		//初期化
		//
		//===============================================================
		public ShopPop()
		{

		}

		/// <summary>
		/// Stores the shop scene that this popup locks while open and unlocks, refreshes or
		/// redirects after purchases.
		/// </summary>
		public void SetMainScene(ShopMain main)
		{
			m_MainScene = main;
		}

		/// <summary>
		/// Stores the home scene used for header refreshes, the case demo and returning home.
		/// </summary>
		public void SetHomeScene(Home home)
		{
			m_HomeScene = home;
		}

		/// <summary>
		/// Reports the last value passed to SetInteractable; it stays false if that call came
		/// before Awake had created the parts root.
		/// </summary>
		public bool IsInteractable
		{
			get { return m_IsInteractable; }
		}

		/// <summary>
		/// Adds the UIPartsRoot at runtime, caches the three animators, and wires each tab's back
		/// button to OnCloseButton and each tab's buy buttons to the generic OnLeftBtn/OnRightBtn.
		/// The buttons stay wired to those two dispatchers, and each MenuIN only swaps the
		/// delegates they call.
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();				// UIPartsRoot
			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Default");
			m_TabAnm = m_UIPartsRoot.FindComponent<Animator>(Path);              // 全体のアニメ
			m_DispAnimator = m_UIPartsRoot.FindComponent<Animator>(PathCase);    // 演出用アニメ

			// 購入Unit

			// 戻るボタン
			GameObject ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Unit/Button_N");
			// Each lookup is optional: a missing child is skipped silently and that button gets no
			// handler.
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnCloseButton, null, null);
			}

			// 購入Item

			// 戻るボタン
			ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Item/Button_N");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnCloseButton, null, null);
			}

			// 購入Case

			// 戻るボタン
			ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Case/Button_N");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnCloseButton, null, null);
			}
			// 購入Gacha

			// 戻るボタン
			ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Gasha/Button_N");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnCloseButton, null, null);
			}

			// 購入Unit
			//単票
			ChildObject = m_UIPartsRoot.FindChildGameObject(PathUnit + "Button_One");
			// In the unit tab the single-buy button uses the right handler and the buy-all button
			// uses the left one; the other tabs wire only the right.
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnRightBtn, null, null);
			}
			//全部
			ChildObject = m_UIPartsRoot.FindChildGameObject(PathUnit + "Button_MAX");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnLeftBtn, null, null);
			}

			// スキルアイコンセッター
			GameObject iconBase = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Icon_SkillIcon");
			// SetupUnitIcon calls the icon setter without a null check, so the unit tab needs this
			// child to exist.
			if(null != iconBase) {
				m_SkillIconSetter = iconBase.AddComponent<IconSetter>();
			}

			// 購入Item
			//単票
			ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Item/Item/Button_Y_Child");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnRightBtn, null, null);
			}

			// 購入Case
			//単票
			ChildObject = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Case/Case/Button_Release");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnRightBtn, null, null);
			}

			// 購入Gacha
			//単票
			ChildObject = m_UIPartsRoot.FindChildGameObject(PathGacha + "Button_Y_Child");
			if (null != ChildObject)
			{
				// イベント登録
				UIUtil.AddEventHandler(ChildObject, this.OnRightBtn, null, null);
			}

			// Hidden only after all lookups and handler wiring are done; each MenuIN variant
			// switches it back on.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Runs every frame but changes the case animator only while it is active and enabled, and
		/// only when its "use5Star" bool differs from m_Use5Star.
		/// </summary>
		void Update()
		{
			if (null != m_DispAnimator && m_DispAnimator.isActiveAndEnabled)
			{
				// Reading the current value first means SetBool is called only on a change, not
				// every frame.
				bool o5 = m_DispAnimator.GetBool("use5Star");
				if (m_Use5Star != o5)
				{
					// レア4,5演出が変更になったら更新
					m_DispAnimator.SetBool("use5Star", m_Use5Star);
				}
			}
		}

		//===============================================================
		//戻るボタン
		object OnCloseButton(GameObject target, object[] param)
		{
			// Plays the cancel sound and starts the close sequence; purchase code also calls it
			// with null arguments, so closing is how every local purchase gets sent through
			// m_OnCloseProc.
			SoundPlayer.CANCEL();
			MenuOut(null, null);
			return null;
		}

		/// <summary>
		/// Plays the OK sound and does nothing else.
		/// </summary>
		object OnShowAvatarButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();
			return null;
		}

		//===============================================================
		//
		//共通
		//
		//===============================================================

		void MenuIN()
		{
			// Without an in/out animator the popup opens with no animation and nothing else in
			// this method runs.
			if (null == m_InOutAnimator)
				return;
			m_InOutAnimator.ResetTrigger("IN");
			// The reset just before it clears any stale IN trigger, so exactly one IN request is
			// pending afterwards.
			m_InOutAnimator.SetTrigger("IN");
		}



		//===============================================================
		//
		//Unit購入
		//
		//===============================================================

		public void MenuIN(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo)
		{
			// Order matters: the object must be active before its animators take triggers, and the
			// main scene is locked before the popup's own buttons are enabled, so input reaches
			// only the popup.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);

			m_TabAnm.ResetTrigger("Unit");
			m_TabAnm.SetTrigger("Unit");

			// The icon and the numbers are split: SetupUnitIcon draws only the chip, while
			// SetupInfo works out counts and prices and binds the buy handlers and the close
			// process.
			SetupUnitIcon(info, mstInfo);
			SetupInfo(info, mstInfo);

			MenuIN();
		}

		// ユニットのアイコンセットアップ
		void SetupUnitIcon(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo)
		{
			// アイコンをセッティング
			string fileName = mstInfo.chipSpriteName;
			// Asks the icon setter for the chip sprite by its name from the skill icon folder.
			m_SkillIconSetter.ReqIcon(fileName,TexUIDefine.SkillIconPath);

			// スキルアイコン発光色
			m_SkillIconSetter.GetComponent<UnityEngine.UI.Image>().color
				= (Color)SkillUIDefine.ICON_EMISSION_COLOR[(int)mstInfo.role];

			// ハート演出
			GameObject connObj = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Icon_SkillConnect");
			// The connection heart's sprite is picked by name from the object's sprite list, using
			// the unit's ConnectInt.
			if (null != connObj)
			{
				// ハートの色を変える
				UnityEngine.UI.Image heartImage = connObj.GetComponent<UnityEngine.UI.Image>();
				UISpriteList spriteList = connObj.GetComponent<UISpriteList>();
				heartImage.sprite = spriteList.Get(SkillUIDefine.GetConnectSpriteName(mstInfo.ConnectInt));
			}

			// チップの背景を変える
			GameObject bgObj = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Icon_SkillChip");
			// A unit whose type is exactly "MEMORY" gets the active background for its role; any
			// other type gets the passive background.
			if (null != bgObj)
			{
				// 背景の色を変える
				UnityEngine.UI.Image bgImage = bgObj.GetComponent<UnityEngine.UI.Image>();
				UISpriteList spriteList = bgObj.GetComponent<UISpriteList>();

				// メモリーか
				if (mstInfo.type.Equals("MEMORY"))
				{
					// 通常に更新
					bgImage.sprite = spriteList.Get(SkillUIDefine.GetActiveBGSpriteName(
						mstInfo.role, SkillUIDefine.eRoleSpriteType.DEFAULT
						));
				}
				else
				{
					// 通常に更新
					bgImage.sprite = spriteList.Get(SkillUIDefine.GetPassiveBGSpriteName(
						mstInfo.role, SkillUIDefine.eRoleSpriteType.DEFAULT
						));
				}
			}

			// レアチップ
			GameObject rareObj = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Icon_SkillRairity");
			// Same "MEMORY" split as the background: active rarity sprites for memory units,
			// passive ones for the rest.
			if (null != rareObj)
			{
				// レアリティの表示を変える
				UnityEngine.UI.Image rareImage = rareObj.GetComponent<UnityEngine.UI.Image>();
				UISpriteList spriteList = rareObj.GetComponent<UISpriteList>();

				// メモリーか
				if (mstInfo.type.Equals("MEMORY"))
				{
					// レアリティに応じて変化
					rareImage.sprite = spriteList.Get(SkillUIDefine.GetActiveRareSpriteName(
						mstInfo.rare
						));
				}
				else
				{
					// レアリティに応じて変化
					rareImage.sprite = spriteList.Get(SkillUIDefine.GetPassiveRareSpriteName(
						mstInfo.rare
						));
				}
			}

			// 発光演出
			GameObject rareFlashObj = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Panel_Rare_Flash");
			// The shared helper sets up the rarity flash from the unit type and rarity.
			if (null != rareFlashObj)
			{
				// 共通化関数使用
				SkillUIDefine.SetupRareFlash(
					rareFlashObj.transform,
					mstInfo.type, mstInfo.rare
					);
			}

			// 電気数表示
			GameObject elecNumObj = m_UIPartsRoot.FindChildGameObject(PathUnit + "SkillUnit_Child/Text_Electricity_Num");
			if (null != elecNumObj)
			{
				// Shows the cost with a "w" suffix, e.g. cost 12 is shown as "12w".
				elecNumObj.GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}w", mstInfo.cost);
			}
		}
		// 情報をセットする
		void SetupInfo(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo)
		{
			// マスタデータ
			MstSkillUnitLevel mstUnitLv = Singleton<MasterDataManager>.Instance.GetAccessObject<MstSkillUnitLevel>(null);

			// レベルアップに使う次の経験値
			SkillUnitLevelInfo nextSkillUnitLvInfo = mstUnitLv.GetSkillUnitLevelInfo(info.level + 1);
			// With no level data for the next level the method returns before writing any text,
			// setting any button or binding the buy handlers and close process.
			if (null == nextSkillUnitLvInfo)
			{
				return;
			}

			// 次の経験値
			int nextExp = (int)nextSkillUnitLvInfo.GetUnitExp(mstInfo.rare);
			// A negative experience value for the next level marks the maximum level; isMax later
			// switches the label to a red "MAX" and fills the gauge.
			bool isMax = nextExp < 0;

			// ユニットの累計経験値
			int totalExp = mstUnitLv.GetTotalExp(info.level, mstInfo.rare);

			// ユニットの購入可能数計算
			int buyLimitNum = Mathf.Min(
				ShopDefine.UnitPrm[mstInfo.rare].BuyLimNum,
				Mathf.Max(totalExp - info.exp, 0)	// 経験値には0以下を入れない
				);

			// ここから
			int nextBuyCount	 = info.buyCount + 1;							// 購入回数+1
			// Example: BuyLimNum 10, total experience 25 and current exp 20 give buyLimitNum =
			// min(10, 5) = 5; with buyCount 2 this leaves 3 to buy and the next buy is number 3.
			// Max() keeps the remaining count at 0 or more.
			int remainBuyCount	 = Mathf.Max(buyLimitNum - info.buyCount, 0);	// あと何カード買えるか

			// ユニット名
			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Text_Name");
			// The name, remaining count and description texts are each written only if their Text
			// component is found.
			if (null != textComp)
			{
				textComp.text = mstInfo.name;
			}
			// ユニット購入可能数
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Text_NaxtNum");
			if (null != textComp)
			{
				textComp.text = remainBuyCount.ToString();
			}
			// ユニットの説明
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Text_Ability");
			if (null != textComp)
			{
				// パズル中の説明だけ、レベルに応じた値になっているので、特殊SkillFullIdxを組む
				// SKILL-R01-1_1
				string skillFullIdx = SkillDefine.GetSkillFullIdx(mstInfo.skillIdx, info.level);

				// The description comes from a skill parameter looked up by the level-specific
				// index; if the lookup returns null the text keeps its previous content.
				LocalParamGetter<SkillParam> skillParamGetter = new LocalParamGetter<SkillParam>();
				SkillParam skillPrm = skillParamGetter.Get(skillFullIdx);

				if (null != skillPrm)
				{
					textComp.text = skillPrm.skillDetail;
				}
			}
			// ユニット購入ボタン単票
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Button_One/Fade/Text_Icon_Num");
			if (null != textComp)
			{
				// The single-buy label shows the price of the next purchase only,
				// CalcUnitBuyPrice(rare, buyCount + 1), or "0" when nothing is left to buy.
				if (0 == remainBuyCount)
				{
					textComp.text = "0";
				}
				else
				{
					// 購入数を足した値を購入単価として計算
					int unitPrice = ShopDefine.CalcUnitBuyPrice(mstInfo.rare, nextBuyCount);

					textComp.text = unitPrice.ToString();
				}
			}
			UnityEngine.UI.Button buyBtn = m_UIPartsRoot.FindComponent<UnityEngine.UI.Button>(
				PathUnit + "Button_One");
			// Both buy buttons are hidden when the remaining count is 0 and shown otherwise;
			// checking activeSelf first avoids calling SetActive when nothing changes.
			if (null != buyBtn)
			{
				if (0 == remainBuyCount)
				{
					if (buyBtn.gameObject.activeSelf)
					{
						buyBtn.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!buyBtn.gameObject.activeSelf)
					{
						buyBtn.gameObject.SetActive(true);
					}
				}
			}

			// If the buy-all price text is missing or nothing is left, this stays 0, and that 0 is
			// what the left-button closure below captures as the price.
			int packagePrice = 0;
			// ユニット購入ボタン一括
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Button_MAX/Fade/Text_Icon_Num");
			if (null != textComp)
			{
				// The buy-all price is the difference of two running totals. Example: buyCount 2
				// and limit 5 give CalcUnitSumPrice(rare, 5) minus CalcUnitSumPrice(rare, 2),
				// which covers purchases 3, 4 and 5.
				if (0 == remainBuyCount)
				{
					textComp.text = "0";
				}
				else
				{
					// 丁度限界まで購入したときの積算値
					packagePrice =
						ShopDefine.CalcUnitSumPrice(mstInfo.rare, buyLimitNum) -
						ShopDefine.CalcUnitSumPrice(mstInfo.rare, info.buyCount);

					textComp.text = packagePrice.ToString();
				}
			}
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Button_MAX/Fade/Text_Buy_Num");
			if (null != textComp)
			{
				// The buy-all button also shows how many cards it will buy, e.g. "3枚購入".
				textComp.text = string.Format("{0}枚購入", remainBuyCount);
			}

			buyBtn = m_UIPartsRoot.FindComponent<UnityEngine.UI.Button>(
				PathUnit + "Button_MAX");
			if (null != buyBtn)
			{
				if (0 == remainBuyCount)
				{
					if (buyBtn.gameObject.activeSelf)
					{
						buyBtn.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!buyBtn.gameObject.activeSelf)
					{
						buyBtn.gameObject.SetActive(true);
					}
				}

			}
			// 経験値(LV)
			textComp = m_UIPartsRoot.FindComponent<Text>(PathUnit + "Lv/Text_EXPNum");
			if (null != textComp)
			{
				// Shows "exp/next", or the red rich-text "MAX" in place of the next value at max
				// level.
				textComp.text = string.Format("{0}/{1}",
					info.exp,
					isMax ? "<color=red>MAX</color>" : nextExp.ToString());
			}

			// ユニット経験値ゲージ
			UnityEngine.UI.Image imageComp = m_UIPartsRoot.FindComponent<UnityEngine.UI.Image>(
				PathUnit + "Lv/Gauge");
			if (null != imageComp)
			{
				// Below max level the fill is exp divided by next, e.g. 30/40 gives 0.75 with the
				// "impossible" color; once exp reaches next the color turns to "possible".
				if (!isMax)
				{
					imageComp.fillAmount = (float)info.exp / (float)nextExp;

					// ゲージの色
					if (info.exp >= nextExp)
					{
						imageComp.color = (Color)SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.POSSIBLE);
					}
					// レベルアップ不可
					else
					{
						imageComp.color = (Color)SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.IMPOSSIBLE);
					}
				}
				// 最大レベルはゲージ最大
				else
				{
					imageComp.color = (Color)SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.MAX);
					imageComp.fillAmount = 1.0f;
				}
			}

			// The player data is fetched once and captured. The left closure buys the rest
			// (buyLimitNum - buyCount at the price worked out above), the right one buys one, and
			// the close process is rebuilt around this info. Because each purchase calls SetupInfo
			// again, these are rebound with fresh numbers after each buy.
			PlayerData plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;
			//全て購入するボタンのハンドラを登録
			m_LeftBtnHandler = () => OnBuyUnitAll(info, mstInfo, plyData, buyLimitNum - info.buyCount, packagePrice);
			//1つ購入するボタンのハンドラを登録
			m_RightBtnHandler = () => OnBuyUnitOnce(info, mstInfo, plyData);

			// 購入後終了ボタンのタイミング
			m_OnCloseProc = CoroutineManager.Coroutine(
				() => UnitBuyCloseProc(info).AsEnhanced()
			);
		}

		//スキルチップ1枚の購入
		void OnBuyUnitOnce(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo, PlayerData playerData)
		{
			// Buys one chip locally: checks money, changes the shared info and player objects,
			// then redraws. Nothing is sent to the server until the popup closes.
			SoundPlayer.OK();
			
			int nextBuyCount	 = info.buyCount + 1;							// 購入回数+1

			// 購入単価
			int buyPrice = ShopDefine.CalcUnitBuyPrice(mstInfo.rare, nextBuyCount);
			
			// マネーが足りない
			if(buyPrice > playerData.money) {
				// Not enough money: logs both values, shows a one-button notice and returns with
				// no state changed.
				AppDebug.Debug.Log("Money Short : {0},{1}", buyPrice, playerData.money);
				CmnDialogUtil.CreateOneButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE, "TcShort", TextDefine.TEXTSHEET_COMMON, "Close",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						return null;
					});
				return;
			}

			// 購入する
			playerData.money -= buyPrice;
			// The same info object is captured by the handlers and the close process, so these
			// increments carry over to the next SetupInfo and to the quantity sent on close.
			info.exp++;
			info.buyCount++;

			// 購入カウント
			m_TotalBuyNum++;

			// UserData情報リクエスト要求フラグ
			m_ReqUpdateParam = true;

			// ショップリスト更新要求
			m_ReqUpdateShopList = true;

			// UI情報更新
			m_HomeScene.RefleshHeader();
			// Redrawing rebinds the handlers and reprices the buttons, e.g. buyCount going from 2
			// to 3 makes the next single price CalcUnitBuyPrice(rare, 4).
			SetupInfo(info, mstInfo);
		}

		//スキルチップ全てを購入
		void OnBuyUnitAll(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo, PlayerData playerData, int buyNum, int buyPrice)
		{
			// Buys all remaining chips at the buyNum and buyPrice captured when SetupInfo ran,
			// after a yes/no confirmation.
			SoundPlayer.OK();
			
			// マネーが足りない
			if(buyPrice > playerData.money) {
				// The money check happens before the confirmation dialog, so a player who cannot
				// afford the bundle never sees it.
				AppDebug.Debug.Log("Money Short : {0},{1}", buyPrice, playerData.money);
				CmnDialogUtil.CreateOneButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE, "TcShort", TextDefine.TEXTSHEET_COMMON, "Close",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						return null;
					});
				return;
			}

			// 購入ポップアップ表示
			string msg = string.Format(Utility.GetText(
							TextDefine.TEXTCATEGORY_MULTIPURPOSE, "UnitBundleBuyPop"),		//{0}を{1}枚購入しますか？\n(必要な電池:{2})"
							mstInfo.name, buyNum, buyPrice);								//メッセージ
			// The message is filled with the unit name, count and total price; the right-hand
			// button is "Yes".
			CmnDialogUtil.CreateTwoButton(msg,
										  TextDefine.TEXTSHEET_COMMON, "No",				//いいえ
										  TextDefine.TEXTSHEET_COMMON, "Yes",				//はい
				delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
					// Only a right-button result commits the purchase; a null parameter array or
					// any other button plays the cancel sound and changes nothing.
					if(cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight) {	// はいボタンチェック.
						SoundPlayer.OK();

						// 購入する
						playerData.money -= buyPrice;
						// Adding buyNum brings buyCount to the limit, so the following SetupInfo
						// finds nothing left and hides both buy buttons.
						info.exp += buyNum;
						info.buyCount += buyNum;

						// 購入カウント
						m_TotalBuyNum += buyNum;

						// UserData情報リクエスト要求フラグ
						m_ReqUpdateParam = true;

						// ショップリスト更新要求
						m_ReqUpdateShopList = true;

						// UI情報更新
						m_HomeScene.RefleshHeader();
						// Same redraw as the single buy, with the header refreshed first so the
						// lower money shows.
						SetupInfo(info, mstInfo);
					}
					else {
						SoundPlayer.CANCEL();
					}
					return null;
				});
		}

		// 購入処理終了時チェック
		IEnumerator UnitBuyCloseProc(API_GetShopList.UnitInfo info)
		{
			// サーバへリクエストが必要で何か買っている
			if(m_ReqUpdateParam && m_TotalBuyNum > 0) {
				// 購入
				EnhancedEnumerator coroutine = ProductBuy((int)info.shopType, (int)info.shopId, m_TotalBuyNum, null, false);
				// Sends every unit bought while the popup was open as one request of quantity
				// m_TotalBuyNum, e.g. one single buy plus a buy-all of 3 sends 4, without a
				// discount and without an end callback.
				while(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}

				// ユーザデータ取得
				coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer(UserDataManager.eFLAG.PLAYER).GetEnumerator();
				// After the purchase request the player data is fetched again, so the local
				// changes to money and exp are replaced by the server's values.
				while(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}
			}
			// 購入回数を戻す
			m_ReqUpdateParam = false;
			// The counter and request flag are cleared whether or not a request was sent, so the
			// next popup starts counting from zero.
			m_TotalBuyNum = 0;

			yield break;
		}



		//===============================================================
		//
		//Case購入
		//
		//===============================================================

		public void MenuIN(API_GetShopList.CaseInfo info, CaseInfo mstInfo)
		{
			// Same opening order as the unit popup, showing the case panel.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);

			m_TabAnm.ResetTrigger("Case");
			m_TabAnm.SetTrigger("Case");
			// Unlike the unit and ticket setups, this leaves m_OnCloseProc as it is, which after
			// any MenuOut is the no-op set there.
			SetupInfo(info, mstInfo);

			MenuIN();
		}

		// 情報をセットアップ
		void SetupInfo(API_GetShopList.CaseInfo info, CaseInfo mstInfo)
		{
			GameObject CaseIconObj = m_UIPartsRoot.FindChildGameObject(PathCase + "Box/Icon_Box");

			// The case icon changes only when the master data names one; an empty name keeps the
			// previous sprite.
			if (null != CaseIconObj && !string.IsNullOrEmpty(mstInfo.iconName))
			{
				UnityEngine.UI.Image rareImage = CaseIconObj.GetComponent<UnityEngine.UI.Image>();
				UISpriteList spriteList = CaseIconObj.GetComponent<UISpriteList>();

				rareImage.sprite = spriteList.Get(mstInfo.iconName);
			}

			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Box/Text_Genre");
			if (null != textComp)
			{
				textComp.text = mstInfo.caseName;
			}

			textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Box/Text_Stage_Num");
			if (null != textComp)
			{
				textComp.text = mstInfo.stage.ToString();
			}
			

			textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Cost/Text_Num");
			if (null != textComp)
			{
				// Shows the money range as "min～max".
				textComp.text = string.Format("{0}～{1}", mstInfo.minGetMoney, mstInfo.maxGetMoney);
			}

			textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Unit_All/Unit/Text_Unit_Num");
			if (null != textComp)
			{
				textComp.text = mstInfo.getNum.ToString();
			}

			textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Unit_All/R_Unit/Text_R_Unit_Num");
			if (null != textComp)
			{
				// Writes the count of rarity 3–4 units the case gives.
				textComp.text = mstInfo.r34Get.ToString();
			}

			// 演出
			if (mstInfo.r5Get > 0)
			{
				// A case with any rarity 5 units turns the 5-star effect on and writes their
				// count; otherwise the effect is turned off and the SR count text keeps its
				// previous content.
				m_Use5Star = true;

				textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Unit_All/SR_Unit/Text_SR_Unit_Num");
				if (null != textComp)
				{
					textComp.text = mstInfo.r5Get.ToString();
				}
			}
			else
			{
				m_Use5Star = false;
			}


			textComp = m_UIPartsRoot.FindComponent<Text>(PathCase + "Button_Release/Fade/Release/Text_Icon_Num");
			if (null != textComp)
			{
				// Shows the case price taken from the shop list entry, not from master data.
				textComp.text = info.needCost.ToString();
			}


			// Only the right button is bound; this tab wires no left button.
			PlayerData plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;
			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyCase(info, mstInfo, plyData);
		}

		// 購入
		void OnBuyCase(API_GetShopList.CaseInfo info, CaseInfo mstInfo, PlayerData playerData)
		{
			// Buys a case at once: checks paid points, then runs purchase, opening demo and close
			// as one serialized chain.
			SoundPlayer.OK();

			// お金が足りない
			if (info.needCost > playerData.totalPaidPoint) {
				// Not enough paid points: the two-button dialog either jumps to the BBALL shop
				// page (right button) or just closes, and closes this popup in both cases.
				AppDebug.Debug.Log("Gem Short : {0},{1}", info.needCost, playerData.money);
				CmnDialogUtil.CreateTwoButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE, "GemShort", TextDefine.TEXTSHEET_COMMON, "Close",
					1000, "GotoShop",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						if (cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight)
						{   //ショップへボタン
							m_MainScene.SetMenuPage(ShopMenu.Menu.BBALL);
						}
						OnCloseButton(null, null);
						
						return null;
					});
				return;
			}

			// The loading indicator started here is ended in the chain's last step.
			LocalSystem<NowLoading>.Instance.StartLoadingS();			// ロード中

			// Quantity is always 1, and the discount flag is 1 whenever the entry has a discount
			// end date. Each step runs only after the one before it ends, so the demo sees the
			// result the callback stored.
			CoroutineManager.BeginSerializer()
				.Add(ProductBuy((int)info.shopType, (int)info.shopId, 1, null, (info.discountEndDate != null)))	// 商品購入
				.Add(CoroutineManager.Coroutine(() =>									// 演出処理
				{
					// _ProductBuy clears m_BuyResult before the request and only the success
					// callback sets it, so a failed purchase skips the demo.
					if(null == m_BuyResult) {
						return null;
					}

					int spc = mstInfo.modelDisp;
					// The demo gets the money and gems held before the purchase as present minus
					// gained, e.g. presentMoney 1500 and getMoney 300 pass 1200 and 300, plus the
					// case's display model and the units won.
					return m_HomeScene.OpenDemo(m_BuyResult.caseResult.presentMoney - m_BuyResult.caseResult.getMoney, m_BuyResult.caseResult.getMoney,
					                            m_BuyResult.caseResult.presentGem - m_BuyResult.caseResult.getGem, m_BuyResult.caseResult.getGem,
					                            spc, m_BuyResult.caseResult.units);
				}))
				.Add(CoroutineManager.Function(() =>									// アイテムリストの更新リクエスト
				{
					// 購入画面からHomeに戻る
					OnCloseButton(null, null);

					// Loading ends after the close sequence has been started, not after it
					// finishes.
					LocalSystem<NowLoading>.Instance.EndLoading();						// ロード解除
					
					// The shop list is reloaded so the bought case's state appears at once.
					m_MainScene.ResetList();
					return null;
				}))
				.AsStart("AvatarGacha");


		}



		//===============================================================
		//
		//Gem購入（ストア）
		//
		//===============================================================

		public void MenuINGem(AppProductDetail info)
		{
			// Store gems use the shared "Item" panel.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);
			
			m_TabAnm.ResetTrigger("Item");
			m_TabAnm.SetTrigger("Item");
			SetupGemInfo(info);

			MenuIN();
		}
		
		// 情報をセット
		void SetupGemInfo(AppProductDetail info)
		{
			GameObject ItemIconObj = m_UIPartsRoot.FindChildGameObject(PathItem + "Panel_Item");
			
			// The product image is set only when the product names one.
			if(null != ItemIconObj && !string.IsNullOrEmpty(info.imageName))
			{
				UISpriteList spriteList	 = ItemIconObj.GetComponent<UISpriteList>();
				UnityEngine.UI.Image image = ItemIconObj.GetComponent<UnityEngine.UI.Image>();
				
				image.sprite = spriteList.Get(info.imageName);
			}

			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text");
			if(null != textComp)
			{
				// The heading text is a template filled with the product name.
				textComp.text = string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GemBuyPop"), info.name);
			}
			textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text_Mess");
			if(null != textComp)
			{
				textComp.text = string.Format("{0}", (string)info.description);
			}

			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyGem(info);
		}

		// 購入
		void OnBuyGem(AppProductDetail info)
		{
			// Hands the store product id to the main scene's payment flow with an empty second
			// argument; the popup stays open and no local count changes.
			m_MainScene.StartPayment(info.product_id, string.Empty);

			SoundPlayer.OK();
		}

		//===============================================================
		//
		//TC購入
		//
		//===============================================================

		public void MenuIN(API_GetShopList.TCInfo info)
		{
			// TC purchases also use the "Item" panel.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);

			m_TabAnm.ResetTrigger("Item");
			m_TabAnm.SetTrigger("Item");

			SetupInfo(info);

			MenuIN();
		}

		void SetupInfo(API_GetShopList.TCInfo info)
		{
			// アイテムアイコンを変更する
			GameObject ItemIconObj = m_UIPartsRoot.FindChildGameObject(PathItem + "Panel_Item");

			if(null != ItemIconObj && !string.IsNullOrEmpty(info.imageName))
			{
				UISpriteList spriteList		= ItemIconObj.GetComponent<UISpriteList>();
				UnityEngine.UI.Image image = ItemIconObj.GetComponent<UnityEngine.UI.Image>();
				
				image.sprite = spriteList.Get(info.imageName);
			}

			// あなたの持ちお宝
			var plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;

			// 文言設定
			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text");
			if(null != textComp)
			{
				// The template is filled with the cost, the item name and the player's current
				// paid points read at setup.
				textComp.text = string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"TCBuyPop"), info.needCost, info.name, plyData.totalPaidPoint);
			}
			textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text_Mess");
			if(null != textComp)
			{
				// Setup also binds the right button to OnBuyTC and makes TcBuyCloseProc the close
				// process, so the actual request happens when the popup closes.
				textComp.text = string.Format("{0}", (string)info.description);
			}

			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyTC(info, plyData);

			// 購入後終了ボタンのタイミング
			m_OnCloseProc = CoroutineManager.Coroutine(
				() => TcBuyCloseProc(info).AsEnhanced()
			);
		}

		// 購入
		void OnBuyTC(API_GetShopList.TCInfo info, PlayerData playerData)
		{
			// Checks paid points, counts one purchase and closes; the close then sends the
			// request.
			SoundPlayer.OK();
			
			// お金が足りない
			if(info.needCost > playerData.totalPaidPoint) {
				// Same not-enough-points dialog as the case purchase; the popup is closed either
				// way.
				AppDebug.Debug.Log("Gem Short : {0},{1}", info.needCost, playerData.money);
				CmnDialogUtil.CreateTwoButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GemShort", TextDefine.TEXTSHEET_COMMON, "Close",
					1000, "GotoShop",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						if (cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight)
						{   //ショップへボタン
							m_MainScene.SetMenuPage(ShopMenu.Menu.BBALL);
						}
						OnCloseButton(null, null);
						
						return null;
					});
				return;
			}

			// Paid points are not changed here; the player data fetched in TcBuyCloseProc after
			// the server call gives the new balance.
			m_TotalBuyNum++;

			// UserData情報リクエスト要求フラグ
			m_ReqUpdateParam = true;

			// ホーム画面へ戻る
			OnCloseButton(null, null);
		}

		// 購入処理終了時チェック
		IEnumerator TcBuyCloseProc(API_GetShopList.TCInfo info)
		{
			// サーバへリクエストが必要で何か買っている
			if(m_ReqUpdateParam && m_TotalBuyNum > 0) {
				// 購入
				EnhancedEnumerator coroutine = ProductBuy(info.shopType, info.shopId, m_TotalBuyNum, null, false);
				// Sends the counted TC purchases in one request, then fetches the player data
				// again, as the unit close process does.
				while(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}


				// ユーザデータ取得
				coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer(UserDataManager.eFLAG.PLAYER).GetEnumerator();
				while(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}
			}
			// 購入回数を戻す
			m_ReqUpdateParam = false;
			// Cleared whether or not a request was made.
			m_TotalBuyNum = 0;

			yield break;
		}



		//===============================================================
		//
		//Ticket購入
		//
		//===============================================================

		public void MenuIN(API_GetShopList.TicketInfo info)
		{
			// Ticket purchases use the "Item" panel as well.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);
			
			m_TabAnm.ResetTrigger("Item");
			m_TabAnm.SetTrigger("Item");

			SetupInfo(info);
			
			MenuIN();
		}

		void SetupInfo(API_GetShopList.TicketInfo info)
		{
			// アイテムアイコンを変更する
			GameObject ItemIconObj = m_UIPartsRoot.FindChildGameObject(PathItem + "Panel_Item");

			if(null != ItemIconObj && !string.IsNullOrEmpty(info.imageName))
			{
				UISpriteList spriteList		= ItemIconObj.GetComponent<UISpriteList>();
				UnityEngine.UI.Image image = ItemIconObj.GetComponent<UnityEngine.UI.Image>();
				
				image.sprite = spriteList.Get( info.imageName);
			}

			// あなたの持ちお宝
			var plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;

			// 文言設定
			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text");
			if(null != textComp)
			{
				// Filled with cost, name and current paid points, like the TC text.
				textComp.text = string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE, "TicketBuyPop"), info.needCost, info.name, plyData.totalPaidPoint);
			}
			textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text_Mess");
			if(null != textComp)
			{
				textComp.text = string.Format("{0}", (string)info.description);
			}
			
			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyTicket(info, plyData);

			// 購入後終了ボタンのタイミング
			m_OnCloseProc = CoroutineManager.Coroutine(
				() => TicketBuyCloseProc(info).AsEnhanced()
			);
		}

		void OnBuyTicket(API_GetShopList.TicketInfo info, PlayerData playerData)
		{
			// Unlike the TC purchase, this takes the cost off the local paid points and redraws
			// the header before closing.
			SoundPlayer.OK();
			
			// お金が足りない
			if(info.needCost > playerData.totalPaidPoint) {
				// Same not-enough-points dialog as the other paid-point purchases.
				AppDebug.Debug.Log("Gem Short : {0},{1}", info.needCost, playerData.money);
				CmnDialogUtil.CreateTwoButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GemShort", TextDefine.TEXTSHEET_COMMON, "Close",
					1000, "GotoShop",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						if (cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight)
						{   //ショップへボタン
							m_MainScene.SetMenuPage(ShopMenu.Menu.BBALL);
						}
						OnCloseButton(null, null);
						
						return null;
					});
				return;
			}

			// お金を減らす
			playerData.SubPaidPoint( info.needCost);

			// The buy count on the info object goes up and the local counter rises by one; closing
			// then runs TicketBuyCloseProc.
			info.buyCount++;
			m_TotalBuyNum++;

			// UserData情報リクエスト要求フラグ
			m_ReqUpdateParam = true;

			// UI情報更新
			m_HomeScene.RefleshHeader();

			// ホーム画面へ戻る
			OnCloseButton(null, null);

		}

		// 購入処理終了時チェック
		IEnumerator TicketBuyCloseProc(API_GetShopList.TicketInfo info)
		{
			// サーバへリクエストが必要で何か買っている
			if(m_ReqUpdateParam && m_TotalBuyNum > 0) {
				// 購入
				EnhancedEnumerator coroutine = ProductBuy(info.shopType, info.shopId, m_TotalBuyNum, null, false);
				// Sends the counted ticket purchases in one request.
				while(coroutine.MoveNext()) {
					yield return coroutine.Current;
				}

				// The completion message appears only when the success callback ran for this
				// request.
				if(m_BuyComplete) {
					coroutine = CmnDialogUtil.CreateMsgWithTextIdCoroutine(
						TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"TicketBuyComplete", null);
					while(coroutine.MoveNext()) {
						yield return coroutine.Current;
					}
				}
				// ユーザデータ取得
				coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer(UserDataManager.eFLAG.PLAYER).GetEnumerator();
				// The player data fetched here replaces the locally reduced paid points with the
				// server's values.
				while(coroutine.MoveNext())
				{
					yield return coroutine.Current;
				}
			}
			// 購入回数を戻す
			m_ReqUpdateParam = false;
			m_TotalBuyNum = 0;
			
			yield break;
		}



		//===============================================================
		//
		//その他購入
		//
		//===============================================================
		
		public void MenuINOther(AppProductDetail info)
		{
			// Other store products use the "Item" panel and follow the same payment route as gems.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);
			
			m_TabAnm.ResetTrigger("Item");
			m_TabAnm.SetTrigger("Item");
			SetupOtherInfo(info);
			
			MenuIN();
		}
		
		// 情報をセット
		void SetupOtherInfo(AppProductDetail info)
		{
			GameObject ItemIconObj = m_UIPartsRoot.FindChildGameObject(PathItem + "Panel_Item");
			
			if(null != ItemIconObj && !string.IsNullOrEmpty(info.imageName))
			{
				UISpriteList spriteList	 = ItemIconObj.GetComponent<UISpriteList>();
				UnityEngine.UI.Image image = ItemIconObj.GetComponent<UnityEngine.UI.Image>();
				
				image.sprite = spriteList.Get(info.imageName);
			}
			
			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text");
			if(null != textComp)
			{
				// The heading template is filled with the product name only.
				textComp.text = string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"OtherBuyPop"), info.name);
			}
			textComp = m_UIPartsRoot.FindComponent<Text>(PathItem + "Text_Mess");
			if(null != textComp)
			{
				textComp.text = string.Format("{0}", (string)info.description);
			}
			
			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyOther(info);
		}
		
		// 購入
		void OnBuyOther(AppProductDetail info)
		{
			// Goes through the main scene's payment flow with the product id, as the gem purchase
			// does.
			m_MainScene.StartPayment(info.product_id, string.Empty);
			
			SoundPlayer.OK();
		}



		//===============================================================
		//
		//ガチャ購入
		//
		//===============================================================

		public void MenuINGacha(API_GetShopList.GachaInfo info)
		{
			// Gacha purchases switch the tab animator to the "Gasha" panel.
			gameObject.SetActive(true);
			m_MainScene.SetInteractable(false);
			SetInteractable(true);
			
			m_TabAnm.ResetTrigger("Gasha");
			m_TabAnm.SetTrigger("Gasha");
			SetupGashaInfo(info);
			
			MenuIN();
		}
		
		// 情報をセット
		void SetupGashaInfo(API_GetShopList.GachaInfo info)
		{
			// あなたの持ちお宝
			var plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;

			Text textComp = m_UIPartsRoot.FindComponent<Text>(PathGacha + "Text");
			if(null != textComp)
			{
				// Filled with the item count, cost and current paid points.
				textComp.text = string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GachaBuyPop"), info.itemNum, info.needCost, plyData.totalPaidPoint);
			}
			
			//購入ボタン単票のハンドラを登録
			m_RightBtnHandler = () => OnBuyGacha(info);
		}

		/// <summary>
		/// Player data is read again at click time, not taken from setup, so the check sees the
		/// current balance.
		/// </summary>
		void OnBuyGacha(API_GetShopList.GachaInfo info)
		{
			SoundPlayer.OK();
			
			var plyData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData;
			
			// お金が足りない
			if(info.needCost > plyData.totalPaidPoint) {
				// Same not-enough-points dialog as the other paid-point purchases.
				AppDebug.Debug.Log("Gem Short : {0},{1}", info.needCost, plyData.money);
				CmnDialogUtil.CreateTwoButtonWithTextId(
					TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GemShort", TextDefine.TEXTSHEET_COMMON, "Close",
					1000, "GotoShop",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						if (cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight)
						{   //ショップへボタン
							m_MainScene.SetMenuPage(ShopMenu.Menu.BBALL);
						}
						OnCloseButton(null, null);
						
						return null;
					});
				return;
			}


			LocalSystem<NowLoading>.Instance.StartLoadingS();			// ロード中

			// Draws the gacha, plays the result demo, then closes and ends loading; unlike the
			// case chain it does not reload the shop list.
			CoroutineManager.BeginSerializer()
				.Add( GetAvatarGacha( info.shopType, info.shopId), null)	// 商品取得
				.Add(CoroutineManager.Coroutine(() =>									// 演出処理
				{
					// No stored result (failure) or an empty result list skips the demo and goes
					// straight to closing.
					if(null == m_AvatarGacha) {
						return null;
					}
					if(m_AvatarGacha.dataList.Length == 0){						//結果が０ならスルー
						return null;
					}
					return m_MainScene.AvatarGachaDemo(m_AvatarGacha.dataList);
				}))
				.Add(CoroutineManager.Function(() =>
				{
					// 購入画面からHomeに戻る
					OnCloseButton(null, null);

					LocalSystem<NowLoading>.Instance.EndLoading();						// ロード解除
					return null;
				}))
				.AsStart("AvatarGacha");



		}

		// ガチャを引く
		public IEnumerator GetAvatarGacha(int shopType, int shopId)
		{
			// 通信要求
			m_AvatarGacha = null;
			// The result field is cleared first so that a failed draw leaves it null for the chain
			// above.
			API_AvatarGacha api = new API_AvatarGacha(shopType, shopId, ApiAvatarGachaCBComplete, ApiAvatarGachaCBError);
			var coroutineWk = api.CallCoroutine(false);
			while(coroutineWk.MoveNext())
			{
				yield return coroutineWk.Current;
			}

			yield break;
		}

		void ApiAvatarGachaCBComplete(string result_info, int result_code, API_AvatarGacha.ResultList result)
		{
			// Stores the draw result and flags the user's character data for refresh.
			m_AvatarGacha = result;

			var userDataMng = SingletonGO<UserDataManager>.Instance;
			userDataMng.SetNeedUpdateF(UserDataManager.eFLAG.USER_PLAYER_DATACHARACTER);
		}
		EnhancedEnumerator ApiAvatarGachaCBError(string result_info, int result_code)
		{
			// Three gacha error codes show an error dialog that includes the code and sends the
			// player home when closed; any other code returns null.
			switch(result_code)
			{
			case ZenlavanError.AP_AVATAR_GACHA_SELECTED_ITEM:
			case ZenlavanError.AP_AVATAR_GACHA_AVATAR_ADD_LIMIT_OVER:
			case ZenlavanError.AP_AVATAR_GACHA_AVATAR_REMAIN:
				return CmnDialogUtil.CreateOneButtonCoroutine(string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GachaError"), result_code), TextDefine.TEXTSHEET_COMMON, "Close",
					delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
						SoundPlayer.OK();
						m_HomeScene.GotoHome();
						return null;
					} );
			}

			return null;
		}

		//===============================================================
		//
		//共通
		//
		//===============================================================

		EnhancedEnumerator ProductBuy(int shop_type, int shop_id, int buy_num, Action endCB = null, bool discount = false)
		{
			// Wraps _ProductBuy in the EnhancedEnumerator form that the close processes and
			// serializers use.
			return _ProductBuy(shop_type, shop_id, buy_num, endCB, discount).AsEnhanced();
		}

		// 商品購入
		IEnumerator _ProductBuy(int shop_type, int shop_id, int buy_num, Action endCB, bool discount)
		{
			// 通信要求
			m_BuyResult = null;
			// Both result fields are reset before each request so results from an earlier purchase
			// are never read as this one's.
			m_BuyComplete = false;
			// The discount flag goes to the API as 1 or 0.
			API_ProductBuy api = new API_ProductBuy(shop_type, shop_id, buy_num, discount ? 1 : 0, ApiProductBuyCBComplete, ApiProductBuyCBError);
			var coroutineWk = api.CallCoroutine(false);
			while(coroutineWk.MoveNext())
			{
				yield return coroutineWk.Current;
			}

			// The optional callback runs after the API coroutine has finished, whether the request
			// succeeded or failed.
			if(null != endCB) {
				endCB();
			}
		}

		void ApiProductBuyCBComplete(string result_info, int result_code, API_ProductBuy.ResultList result)
		{
			// Success stores the result for the case demo and marks the purchase complete for the
			// ticket message.
			m_BuyResult = result;
			m_BuyComplete = true;
			var userDataMng = SingletonGO<UserDataManager>.Instance;
			// ユーザデータ情報リクエストフラグ
			userDataMng.SetNeedUpdateF(3u);
		}
		EnhancedEnumerator ApiProductBuyCBError(string result_info, int result_code)
		{
			// These eight codes flag the player data for refresh and show a generic error that
			// includes the code.
			switch(result_code)
			{
				case ZenlavanError.AP_PRODUCT_BUY_GET_MONEY_FAIL:
				case ZenlavanError.AP_PRODUCT_BUY_UPDATE_MONEY_FAIL:
				case ZenlavanError.AP_PRODUCT_BUY_NOT_SUFFICIENT_COST:
				case ZenlavanError.AP_PRODUCT_BUY_GET_SHOP_FAIL:
				case ZenlavanError.AP_PRODUCT_BUY_GET_TOWN_SHOP_FAIL:
				case ZenlavanError.AP_PRODUCT_BUY_CASE_NOT_FOUND:
				case ZenlavanError.AP_PRODUCT_BUY_UPDATE_PRISENT_FAIL:
				case ZenlavanError.AP_PRODUCT_BUY_FAILED_TO_UPDATE_UPDATETIMESTAMP:
					// ユーザデータ情報リクエストフラグ
					SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.eFLAG.PLAYER);

					return CmnDialogUtil.CreateOneButtonCoroutine(string.Format(Utility.GetText(TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"ProductBuyError"), result_code), TextDefine.TEXTSHEET_COMMON, "Close",
						delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
							SoundPlayer.OK();
							return null;
						} );
				
				// An expired product flags a player refresh and shows the "Expired" message.
				case ZenlavanError.AP_PRODUCT_BUY_ALREADY_EXPIRED:
					// 購入済み的な意味合いでこうしている
					// ユーザデータ情報リクエストフラグ
					SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.eFLAG.PLAYER);
					
					//ただちにポップアップで通す
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(
						TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"Expired", TextDefine.TEXTSHEET_COMMON, "Close",
						delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
							SoundPlayer.OK();
							return null;
						} );
					
				// TC shortage shows a notice only, with no refresh flag.
				case ZenlavanError.AP_PRODUCT_BUY_MONEY_SHORTAGE_TC:
					//ただちにポップアップで通す
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(
						TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"TcShort", TextDefine.TEXTSHEET_COMMON, "Close",
						delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
							SoundPlayer.OK();
							return null;
						} );

				// Paid-point shortage offers the BBALL shop page on the right button; this dialog
				// does not close the popup itself.
				case ZenlavanError.AP_PRODUCT_BUY_MONEY_SHORTAGE_PAID:
					//ただちにポップアップで通す
					return CmnDialogUtil.CreateTwoButtonWithTextIdCoroutine(
						TextDefine.TEXTCATEGORY_MULTIPURPOSE ,"GemShort", TextDefine.TEXTSHEET_COMMON, "Close",
						1000, "GotoShop",
						delegate(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) {
							if (cbprm != null && (int)cbprm[0] == DialogDefine.CheckedButtonRight)
							{   //ショップへボタン
								m_MainScene.SetMenuPage(ShopMenu.Menu.BBALL);
							}
							SoundPlayer.OK();
							
							return null;
						});
			}

			// Any other code returns null.
			return null;
		}

		//===============================================================
		//
		// 戻る
		//
		//===============================================================
		public void MenuOut(GameObject target, object menuParam)
		{
			// Without an in/out animator nothing happens: no close process, no unlock and no
			// hiding.
			if (null == m_InOutAnimator)
				return;

			// 遷移アニメ
			m_InOutAnimator.ResetTrigger("Out");
			// The chain below waits one frame, runs the pending close process (server sends),
			// waits until the animator has left "Out", then unlocks the scene, hides the popup and
			// resets all per-product state.
			m_InOutAnimator.SetTrigger("Out");

			// メニュー非選択化
			SetInteractable(false);

			// コルーチンで遷移処理
			CoroutineManager.BeginSerializer()
				.Add(CoroutineManager.WaitForFrames(1))						// IN/OUTリクエストはメインと違う順番、1フレーム待って確実なスタートを保証
				.Add(m_OnCloseProc)											// 購入終了時の処理
				.Add(CoroutineManager.While(() =>						// アニメーション終了待ち
				{
					// Returning true keeps the wait going; null ends it once the animator is no
					// longer in the "Out" state.
					if (IsMenuOut())
					{
						return null;
					}
					return true;
				}))
				.Add(CoroutineManager.Function(() =>							// 終了時の処理
				{
					// シーンの操作受付を復活させる
					m_MainScene.SetInteractable(true);

					// ポップアップを非表示にする
					gameObject.SetActive(false);

					// ボタンのコールバックをクリアする
					m_LeftBtnHandler = null;
					m_RightBtnHandler = null;
					// The close process is reset to a no-op so a later popup that does not set one
					// (case, gem, gacha, other) does not run an old one.
					m_OnCloseProc = EnhancedEnumerator.NOP();
					m_ReqUpdateParam = false;
					
					// 購入を行ったらリストの更新
					if (m_ReqUpdateShopList)
					{
						// Only unit purchases set this flag, so only they reload the shop list
						// here.
						m_MainScene.ResetList();
					}
					m_ReqUpdateShopList = false;
					return null;
				}))
				.AsStart("MenuOut");
		}
		/// <summary>
		/// Returns false only while layer 0 is in the "Out" state, so it also returns true before
		/// that state has been entered.
		/// </summary>
		public bool IsMenuOut()
		{
			if (null == m_InOutAnimator)
				return true;

			if (m_InOutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Out"))
			{
				return false;
			}
			return true;
		}

		//===============================================================
		//
		// 左ボタン
		//
		//===============================================================
		object OnLeftBtn(GameObject target, object[] param)
		{
			// A click with no handler bound, e.g. after MenuOut, is ignored.
			if (null == m_LeftBtnHandler)
				return null;
			m_LeftBtnHandler();
			return null;
		}

		//===============================================================
		//
		// 右ボタン
		//
		//===============================================================
		object OnRightBtn(GameObject target, object[] param)
		{
			// The right button runs the buy action bound by the last Setup call.
			if (null == m_RightBtnHandler)
				return null;
			m_RightBtnHandler();
			return null;
		}


		//===============================================================
		//
		// 操作受付設定
		//
		//===============================================================
		public void SetInteractable(bool b)
		{
			// Before Awake there is no parts root, so neither the flag nor any button changes.
			// Otherwise every Button under the root, back buttons included, is set to the given
			// state.
			if (null == m_UIPartsRoot)
				return;
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<UnityEngine.UI.Button>((comp) => { (comp as UnityEngine.UI.Button).interactable = b; }, false);
		}


	}
}
