using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>Callback values of the two-button dialogs.</summary>
	public static class DialogDefine
	{
		public const int CheckedButtonLeft = 0;
		public const int CheckedButtonRight = 1;
	}

	/// <summary>Text category of the error scene's dialog.</summary>
	public static class DialogWindowID
	{
		public const int FADEIN = 0;
	}

	/// <summary>
	/// Builds CmnDialogCtrl dialogs from texts or text ids (category, id), opens them, and in the
	/// *Coroutine forms waits until they are closed.
	/// </summary>
	public static class CmnDialogUtil
	{
		/// <summary>Text categories of the button labels.</summary>
		public static class LabelType
		{
			public const int OK = (int)Utility.TextType.COMMON;
		}

		static GameObject s_Template;

		static CmnDialogCtrl create(string msg, DialogBase.Callback cb)
		{
			// One inactive template object is created on first use and kept across scene loads.
			// All dialogs are made from it.
			if (null == s_Template)
			{
				s_Template = new GameObject("CmnDialog");
				s_Template.SetActive(false);
				Object.DontDestroyOnLoad(s_Template);
			}
			var uiMgr = SingletonGO<UIManager>.GetInstance();
			var root = uiMgr.GetRootContent("UIRootMain");
			// Dialogs go under the parent of UIRootMain, or get no parent when that root is
			// missing.
			var dlg = uiMgr.CreateDialog<CmnDialogCtrl>(s_Template, null != root ? root.parent : null, DialogBase.DefaultAnimationDuration, cb);
			// The title is always empty.
			dlg.SetMessage("", msg);
			return dlg;
		}

		static DialogBase open(CmnDialogCtrl dlg)
		{
			SingletonGO<UIManager>.GetInstance().OpenDialog(dlg);
			return dlg;
		}

		static EnhancedEnumerator wait(DialogBase dlg)
		{
			return waitClose(dlg).AsEnhanced();
		}
		static IEnumerator waitClose(DialogBase dlg)
		{
			while (null != dlg && DialogBase.Status.Destroyed != dlg.NowStatus) yield return null;
			// Reached once the dialog is Destroyed, or at once for a null dialog.
			yield return new EndEnumerator(null);
		}

		//--- one button
		public static DialogBase CreateOneButton(string msg, int btnCategory, string btnTextId, DialogBase.Callback cb)
		{
			var dlg = create(msg, cb);
			// The single button answers 0.
			dlg.SetOneButton(Utility.GetText(btnCategory, btnTextId), 0);
			return open(dlg);
		}
		public static DialogBase CreateOneButtonWithTextId(int category, string textId, int btnCategory, string btnTextId, DialogBase.Callback cb)
		{
			return CreateOneButton(Utility.GetText(category, textId), btnCategory, btnTextId, cb);
		}
		public static EnhancedEnumerator CreateOneButtonCoroutine(string msg, int btnCategory, string btnTextId, DialogBase.Callback cb)
		{
			// The dialog opens at the call, not when the returned enumerator is first advanced.
			return wait(CreateOneButton(msg, btnCategory, btnTextId, cb));
		}
		public static EnhancedEnumerator CreateOneButtonWithTextIdCoroutine(int category, string textId, int btnCategory, string btnTextId, DialogBase.Callback cb)
		{
			return wait(CreateOneButtonWithTextId(category, textId, btnCategory, btnTextId, cb));
		}

		//--- two buttons: left answers CheckedButtonLeft, right CheckedButtonRight
		public static DialogBase CreateTwoButton(string msg, int lCategory, string lTextId, int rCategory, string rTextId, DialogBase.Callback cb)
		{
			var dlg = create(msg, cb);
			dlg.SetTwoButtonN(Utility.GetText(lCategory, lTextId), DialogDefine.CheckedButtonLeft);
			dlg.SetTwoButtonY(Utility.GetText(rCategory, rTextId), DialogDefine.CheckedButtonRight);
			return open(dlg);
		}
		public static DialogBase CreateTwoButtonWithTextId(int category, string textId, int lCategory, string lTextId, int rCategory, string rTextId, DialogBase.Callback cb)
		{
			return CreateTwoButton(Utility.GetText(category, textId), lCategory, lTextId, rCategory, rTextId, cb);
		}
		public static EnhancedEnumerator CreateTwoButtonWithTextIdCoroutine(int category, string textId, int lCategory, string lTextId, int rCategory, string rTextId, DialogBase.Callback cb)
		{
			return wait(CreateTwoButtonWithTextId(category, textId, lCategory, lTextId, rCategory, rTextId, cb));
		}

		//--- message only: a tap on the window closes it (when useButton)
		public static DialogBase CreateMsgButton(string msg, DialogBase.Callback cb, bool useButton = true)
		{
			var dlg = create(msg, cb);
			// With useButton false, no window button is set here.
			if (useButton) dlg.SetWindowButton(0);
			return open(dlg);
		}
		public static DialogBase CreateMsgWithTextId(int category, string textId, DialogBase.Callback cb, bool useButton = true)
		{
			return CreateMsgButton(Utility.GetText(category, textId), cb, useButton);
		}
		public static EnhancedEnumerator CreateMsgCoroutine(string msg, DialogBase.Callback cb)
		{
			return wait(CreateMsgButton(msg, cb));
		}
		public static EnhancedEnumerator CreateMsgWithTextIdCoroutine(int category, string textId, DialogBase.Callback cb)
		{
			return wait(CreateMsgWithTextId(category, textId, cb));
		}

		/// <summary>No web view here: the page address is shown with a close button.</summary>
		public static DialogBase CreateWebview(DialogBase.Callback cb, string url)
		{
			// The address is the message text. The button is the "Close" text of the COMMON
			// category.
			return CreateOneButton(url, LabelType.OK, "Close", cb);
		}
	}
}
