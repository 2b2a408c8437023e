using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Button helpers over UIManager: click handlers, disabling, the back key.
	/// </summary>
	public static class UIUtil
	{
		/// <summary>Calls cb with cbParams when the button on go is clicked (uGUI Button, else NGUI UIButton).</summary>
		public static void AddEventHandler(GameObject go, UIManager.EventCallback cb, object[] cbParams = null, Action<Exception> exceptionCallback = null)
		{
			if (null == go) return;
			var libType = null == go.GetComponent<Button>() && null != go.GetComponent<UIButton>() ? UIManager.LibraryType.NGUI : UIManager.LibraryType.uGUI;
			SingletonGO<UIManager>.GetInstance().SetButtonEvent(libType, go, cb, exceptionCallback, cbParams ?? new object[0]);
		}

		public static void AddEventHandler(IEnumerable<Behaviour> buttons, UIManager.EventCallback cb, object[] cbParams = null, Action<Exception> exceptionCallback = null)
		{
			if (null == buttons) return;
			foreach (var button in buttons)
			{
				if (null != button) AddEventHandler(button.gameObject, cb, cbParams, exceptionCallback);
			}
		}

		/// <summary>Buttons for which isDisable answers true stop taking clicks; the others take them.</summary>
		public static void SetButtonDisable(IEnumerable<Behaviour> buttons, Func<Behaviour, bool> isDisable)
		{
			foreach (var button in buttons)
			{
				if (null == button) continue;
				var selectable = button as Selectable ?? button.GetComponent<Selectable>();
				if (null != selectable) selectable.interactable = !isDisable(button);
			}
		}

		/// <summary>The back key was released this frame and no dialog takes it first.</summary>
		public static bool CheckBackButton()
		{
			if (!Input.GetKeyUp(KeyCode.Escape)) return false;
			var uiMgr = SingletonGO<UIManager>.Instance;
			return null == uiMgr || (uiMgr.EventEnabled && null == uiMgr.GetDisplayDialog());
		}
	}

	public static class LVUtil
	{
		/// <summary>
		/// Makes the list view object `name` under parent: one line of cells in dir, each cell the
		/// size of itemPrefab's RectTransform; vertical lists run downward (a negative cell height), the first row at the top.
		/// </summary>
		public static T InitListView<T>(ListViewBase.Direction dir, Transform parent, string name, GameObject itemPrefab) where T : ListViewBase
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>().SetParent(parent, false);
			var view = go.AddComponent<T>();
			var cell = null != itemPrefab ? itemPrefab.GetComponent<RectTransform>() : null;
			Vector2 size = null != cell ? cell.sizeDelta : new Vector2(100f, 100f);
			view.SetGridLayout(dir, (int)size.x, ListViewBase.Direction.Vertical == dir ? -(int)size.y : (int)size.y, 1);
			// The view fills parent; rows go under Viewport/Content of its ScrollRect.
			var rt = (RectTransform)go.transform;
			rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
			var uiView = view as ListViewBase_uGUI;
			if (null != uiView)
			{
				uiView.Viewport = NewFill("Viewport", rt);
				uiView.Viewport.gameObject.AddComponent<RectMask2D>();
				uiView.Content = NewFill("Content", uiView.Viewport);
			}
			// Rows are recycled within the view's rect plus one cell on each side; along the list the area takes in every
			// row, since nothing is drawn here and a placeholder view is only one cell long.
			var recycled = view as RecycledListViewBase;
			if (null != recycled)
			{
				Rect r = rt.rect;
				if (ListViewBase.Direction.Vertical == dir) { r.yMin = float.MinValue / 4f; r.yMax = float.MaxValue / 4f; }
				else { r.xMin = float.MinValue / 4f; r.xMax = float.MaxValue / 4f; }
				recycled.Initialize(itemPrefab, typeof(ListItem), -1, new Rect(r.x - size.x, r.y - size.y, r.width + size.x * 2f, r.height + size.y * 2f));
			}
			return view;
		}

		private static RectTransform NewFill(string name, Transform parent)
		{
			var rt = new GameObject(name).AddComponent<RectTransform>();
			rt.SetParent(parent, false);
			rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
			return rt;
		}
	}

	public static class ListViewUtility
	{
		/// <summary>Sets the text of the Text at path under the list item.</summary>
		public static void LVUtil_setListItemLabel(Component item, string path, string text)
		{
			var t = null != item ? item.transform.Find(path) : null;
			var label = null != t ? t.GetComponent<Text>() : null;
			if (null != label) label.text = text;
		}
	}
}
