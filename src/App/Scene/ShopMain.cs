using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Zenlavan;
using App.WebAPI;

namespace App.Scene
{
	/// <summary>
	/// The shop (Home menu "Shop"; the header's plus buttons and the cases open it on a page): the shop menu with
	/// its tabs, the product pop-up and the age check. Store purchases go through InAppPurchaseManager; the
	/// store's answer decides, nothing is granted here.
	/// </summary>
	[SLua.DoNotToLua]
	public class ShopMain : SceneBase, IPaymentNotification
	{
		const string BUNDLE = "UI/Menu/Shop.assetbundle";

		private Home m_HomeScene = null;
		private GameObject m_ShopMenuGo = null;
		private ShopMenu m_ShopMenu = null;
		private GameObject m_ShopPopGo = null;
		private ShopPop m_ShopPop = null;
		private GameObject m_AgeVerifyPopGo = null;
		private AgeVerifyPop m_AgeVerifyPop = null;
		private readonly Dictionary<string, AppProductDetail> m_ProductDetailDic = new Dictionary<string, AppProductDetail>();

		/// <summary>True once the shop list has been shown the first time.</summary>
		public bool IsFirstLoadEnd { get; set; }

		protected override void StartScene()
		{
			m_HomeScene = _parentScene as Home;
			if (null != m_HomeScene)
			{
				m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
				m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
				m_HomeScene.SetMainChrState(HomeChrState.MenuBase);
				m_HomeScene.SetCameraTargetMain();
			}

			LocalSystem<NowLoading>.Instance.StartLoadingS();
			Transform rootMain = SingletonGO<UIManager>.GetInstance().GetRootContent("UIRootMain");

			CoroutineManager.BeginParallelizer(parallelCallback)
				.Add(CoroutineManager.BeginSerializer()
					.Add(ResourceLoader.LoadPrefab(BUNDLE, "UI_Canvas_Shop", rootMain.parent), (obj) =>
					{
						m_ShopMenuGo = obj as GameObject;
						if (null == m_ShopMenuGo)
						{
							Exit();
							return new CoroutineManager.Break(null);
						}
						m_ShopMenu = m_ShopMenuGo.AddComponent<ShopMenu>();
						m_ShopMenu.SetMainScene(this);
						m_ShopMenu.SetHomeScene(m_HomeScene);
						return null;
					})
					.Add(ResourceLoader.LoadPrefab(BUNDLE, "UI_Parts_Shop_Item", null, false), (obj) =>
					{
						AssetBundleAssetObject aobj = obj as AssetBundleAssetObject;
						m_ShopMenu.SetListItemPref(null != aobj ? aobj.Asset as GameObject : null);
						return null;
					})
				)
				.Add(CoroutineManager.BeginSerializer()
					.Add(ResourceLoader.LoadPrefab(BUNDLE, "UI_Canvas_POP_Shop", rootMain.parent), (obj) =>
					{
						m_ShopPopGo = obj as GameObject;
						if (null != m_ShopPopGo)
						{
							m_ShopPop = m_ShopPopGo.AddComponent<ShopPop>();
							m_ShopPop.SetMainScene(this);
							m_ShopPop.SetHomeScene(m_HomeScene);
							m_ShopPopGo.SetActive(false);
						}
						return null;
					})
					.Add(ResourceLoader.LoadPrefab(BUNDLE, "UI_Canvas_POP_AgeAuth", rootMain.parent), (obj) =>
					{
						m_AgeVerifyPopGo = obj as GameObject;
						if (null != m_AgeVerifyPopGo)
						{
							// The pop-up hides itself in Awake until CheckAgeVerify opens it.
							m_AgeVerifyPop = m_AgeVerifyPopGo.AddComponent<AgeVerifyPop>();
							m_AgeVerifyPop.SetMainScene(this);
							m_AgeVerifyPop.SetHomeScene(m_HomeScene);
						}
						return null;
					})
				)
			.AsStart("Shop Load");
		}

		/// <summary>Both loads done: the list is fetched and built, then the page the menu was opened on is shown.</summary>
		private object parallelCallback()
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			if (null == m_ShopMenu)
			{
				return null;
			}
			m_ShopMenu.CreateListView();
			if (EntryParam is ShopMenu.Menu)
			{
				m_ShopMenu.SetMenuPage((ShopMenu.Menu)EntryParam);
			}
			return null;
		}

		protected override void UpdateScene()
		{
		}

		protected override void DestroyScene()
		{
			var iap = Singleton<InAppPurchaseManager>.GetInstance();
			if (null != iap) { iap.SetInterface(null); }
			if (null != m_ShopMenuGo) { GameObject.Destroy(m_ShopMenuGo); }
			if (null != m_ShopPopGo) { GameObject.Destroy(m_ShopPopGo); }
			if (null != m_AgeVerifyPopGo) { GameObject.Destroy(m_AgeVerifyPopGo); }
		}

		/// <summary>Input on or off for the shop menu and Home.</summary>
		public void SetInteractable(bool b)
		{
			if (null != m_ShopMenu) { m_ShopMenu.SetInteractable(b); }
			if (null != m_HomeScene) { m_HomeScene.SetInteractable(b); }
		}

		/// <summary>Shows this page of the shop.</summary>
		public void SetMenuPage(ShopMenu.Menu menu)
		{
			if (null != m_ShopMenu) { m_ShopMenu.SetMenuPage(menu); }
		}

		/// <summary>Fetches and builds the shop list again (after a purchase).</summary>
		public void ResetList()
		{
			if (null != m_ShopMenu) { m_ShopMenu.ResetupList(); }
		}

		/// <summary>Whether the product pop-up is open.</summary>
		public bool IsInfoPopOpen()
		{
			return null != m_ShopPopGo && m_ShopPopGo.activeSelf;
		}

		/// <summary>The pop-up of a skill unit.</summary>
		public void OpenInfoPop(API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuIN(info, mstInfo);
		}

		/// <summary>The pop-up of a case.</summary>
		public void OpenInfoPop(API_GetShopList.CaseInfo info, CaseInfo mstInfo)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuIN(info, mstInfo);
		}

		/// <summary>The pop-up of an avatar gacha.</summary>
		public void OpenInfoPop(API_GetShopList.GachaInfo info)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuINGacha(info);
		}

		/// <summary>The pop-up of travel coins.</summary>
		public void OpenInfoPop(API_GetShopList.TCInfo info)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuIN(info);
		}

		/// <summary>The pop-up of a ticket.</summary>
		public void OpenInfoPop(API_GetShopList.TicketInfo info)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuIN(info);
		}

		/// <summary>The pop-up of a gem product of the store.</summary>
		public void OpenGemInfoPop(AppProductDetail info)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuINGem(info);
		}

		/// <summary>The pop-up of another product of the store.</summary>
		public void OpenOtherInfoPop(AppProductDetail info)
		{
			if (!openPop()) { return; }
			m_ShopPop.MenuINOther(info);
		}

		private bool openPop()
		{
			if (null == m_ShopPop) { return false; }
			m_ShopPopGo.SetActive(true);
			return true;
		}

		/// <summary>
		/// Gem purchases need the age check: a player the server knows as adult (by the shop list, or saved by the
		/// age pop-up since) goes on at once; otherwise the age pop-up asks, and onOk runs only when it ends with the
		/// purchase allowed.
		/// </summary>
		public void CheckAgeVerify(API_GetShopList.ResultList shopData, Action onOk)
		{
			if ((null != shopData && 0 != shopData.adultFlag) || (null != m_AgeVerifyPop && m_AgeVerifyPop.IsAdultSaved))
			{
				if (null != onOk) { onOk(); }
				return;
			}
			if (null == m_AgeVerifyPop)
			{
				return;
			}
			StartCoroutine(ageVerify(onOk));
		}

		private IEnumerator ageVerify(Action onOk)
		{
			m_AgeVerifyPop.MenuIN();
			while (m_AgeVerifyPop.IsMenuIn()) { yield return null; }
			if (m_AgeVerifyPop.IsPaymentOK && null != onOk) { onOk(); }
		}

		/// <summary>Keeps the store products of the shop list by product id.</summary>
		public void CreateProductDetailDic(AppProductDetail[] paymentList)
		{
			m_ProductDetailDic.Clear();
			if (null == paymentList) { return; }
			foreach (AppProductDetail detail in paymentList)
			{
				if (null != detail && !string.IsNullOrEmpty(detail.product_id)) { m_ProductDetailDic[detail.product_id] = detail; }
			}
		}

		/// <summary>Asks the store for the latest details of the listed products; when the store cannot answer the listed prices stay.</summary>
		public EnhancedEnumerator CorrectLatestPrice(AppProductDetail[] paymentList)
		{
			return correctLatestPrice(paymentList).AsEnhanced();
		}

		private IEnumerator correctLatestPrice(AppProductDetail[] paymentList)
		{
			if (null == paymentList || 0 == paymentList.Length) { yield break; }
			var ids = new List<string>();
			foreach (AppProductDetail detail in paymentList)
			{
				if (null != detail && !string.IsNullOrEmpty(detail.product_id)) { ids.Add(detail.product_id); }
			}
			var iap = Singleton<InAppPurchaseManager>.GetInstance();
			if (!iap.RequestProductDetails(ids.ToArray()))
			{
				AppDebug.Debug.Log("CorrectLatestPrice: the store gives no product details");
				yield break;
			}
			while (iap.IsPaymentProcessing) { yield return null; }
		}

		/// <summary>Takes the store's notices again: purchases the store reports go through this scene.</summary>
		public void AcceptPaymentProcess()
		{
			Singleton<InAppPurchaseManager>.GetInstance().SetInterface(this);
		}

		/// <summary>Starts a store purchase of this product; when the store will not take it the player is told.</summary>
		public void StartPayment(string productId, string payload)
		{
			var iap = Singleton<InAppPurchaseManager>.GetInstance();
			iap.SetInterface(this);
			if (iap.StartPayment(productId))
			{
				SetInteractable(false);
				LocalSystem<NowLoading>.Instance.StartLoadingS();
				return;
			}
			AppDebug.Debug.Log("StartPayment {0}: the store does not take purchases", productId);
			CmnDialogUtil.CreateOneButtonWithTextId(1000, "PaymentNotAvailable", CmnDialogUtil.LabelType.OK, "Close",
				(dlg, cbType, cbprm) =>
				{
					SoundPlayer.OK();
					SetInteractable(true);
					return null;
				});
		}

		//-----------------------
		// IPaymentNotification
		//-----------------------

		public void Processing(InAppPurchaseManager manager, bool isPaymenting)
		{
		}

		/// <summary>
		/// The store reports paid transactions. Nothing is granted by the client: the receipts are left with the
		/// store unfinished until the server has checked them, and the player data is read again.
		/// </summary>
		public void PaymentInfo(InAppPurchaseManager manager, PaymentReceiptData[] receiptList, string transactionIds)
		{
			AppDebug.Debug.Log("PaymentInfo: {0} (left for the server's receipt check)", transactionIds);
			endPayment();
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.Flag.Player);
		}

		public bool LastDeferredInfo(InAppPurchaseManager manager)
		{
			endPayment();
			return true;
		}

		public bool LastCancelInfo(InAppPurchaseManager manager)
		{
			endPayment();
			return true;
		}

		public bool LastErrorInfo(InAppPurchaseManager manager, string[] errorTransactionList, string[] invalidProductList)
		{
			endPayment();
			CmnDialogUtil.CreateOneButtonWithTextId(1000, "PaymentError", CmnDialogUtil.LabelType.OK, "Close",
				(dlg, cbType, cbprm) => { SoundPlayer.OK(); return null; });
			return true;
		}

		private void endPayment()
		{
			if (LocalSystem<NowLoading>.Instance.IsActive()) { LocalSystem<NowLoading>.Instance.EndLoading(); }
			SetInteractable(true);
		}

		/// <summary>The avatar gacha's result: each costume drawn is shown in turn (new ones marked), then the costumes are read again.</summary>
		public IEnumerator AvatarGachaDemo(API_AvatarGacha.ResultData[] dataList)
		{
			MstAvatar mst = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();
			var text = new StringBuilder();
			foreach (API_AvatarGacha.ResultData data in dataList)
			{
				AvatarParam param = null != mst ? mst.GetAvatarParam(data.mstId) : null;
				if (0 < text.Length) { text.Append("\n"); }
				text.Append(null != param ? param.avatarName : data.mstId);
				if (0 != data.isNew) { text.Append(" NEW"); }
			}
			LocalSystem<NowLoading>.Instance.EndLoading();
			var dialog = CmnDialogUtil.CreateOneButtonCoroutine(text.ToString(), CmnDialogUtil.LabelType.OK, "Close",
				(dlg, cbType, cbprm) => { SoundPlayer.OK(); return null; });
			while (dialog.MoveNext()) { yield return dialog.Current; }
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer(UserDataManager.eFLAG.USER_PLAYER_DATACHARACTER, false).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			SetInteractable(true);
			ResetList();
		}

		private object OnChangeMenu(GameObject target, object[] cbParams)
		{
			if (Home.CheckMyScene(GetType(), cbParams))
			{
				// The same shop on another page: only the page changes.
				if (1 < cbParams.Length && cbParams[1] is ShopMenu.Menu)
				{
					SetMenuPage((ShopMenu.Menu)cbParams[1]);
				}
				return null;
			}
			Exit(cbParams);
			return null;
		}

		private object OnBackMenu(GameObject target, object[] cbParams)
		{
			return null;
		}

		private object OnCancelMenu(GameObject target, object[] cbParams)
		{
			if (IsInfoPopOpen())
			{
				m_ShopPop.MenuOut(null, null);
				return true;
			}
			return null;
		}
	}
}
