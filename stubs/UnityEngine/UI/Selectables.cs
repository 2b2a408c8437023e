// Stand-in for Unity uGUI (controls): Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField holding values and raising events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	// The on-screen keyboard an InputField asks for (there is none here).
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
}

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Interactable unless switched off here or by a CanvasGroup above.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !g.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool m_IsOn;
		// Not filled on a placeholder, as a prefab's toggle has no group unless one is given (the view's Toggle.group).
		private ToggleGroup m_Group;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				// In a group that allows no switching off, the toggle on stays on until another of the group turns on.
				if (!value && m_Group != null && IsActive() && !m_Group.allowSwitchOff && !m_Group.AnyTogglesOn(this)) return;
				m_IsOn = value;
				if (value && m_Group != null && IsActive()) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		// The group: an active toggle is a member of it (the others of the group turn off when this one turns on).
		public ToggleGroup group
		{
			get { return m_Group; }
			set { OnDisable(); m_Group = value; if (IsActive()) OnEnable(); }
		}

		void OnEnable()
		{
			if (m_Group == null) return;
			m_Group.m_Toggles.Add(this);
			if (m_IsOn) m_Group.NotifyToggleOn(this);
		}

		void OnDisable() { if (m_Group != null) m_Group.m_Toggles.Remove(this); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		[NonSerialized] internal List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false;
		}

		// Whether a toggle of the group other than the one given is on.
		public bool AnyTogglesOn(Toggle but = null) { return m_Toggles.Exists(t => t != but && t.isOn); }
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public Direction direction;
		public RectTransform fillRect;
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float v)
		{
			v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		public Direction direction;
		public RectTransform handleRect;
		public ScrollEvent onValueChanged = new ScrollEvent();
		[SerializeField] private float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_Value == value) return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public Text textComponent;
		public int characterLimit;
		public TouchScreenKeyboardType keyboardType;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] private string m_Text = "";

		public bool isFocused { get; private set; }

		// Text entry: cut to characterLimit, shown in textComponent, onValueChanged on change.
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}

		public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }

		// Ends editing: onEndEdit gets the text.
		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}
	}
}
