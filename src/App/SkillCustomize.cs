using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The deck board of skill chips: the Draggable chips and Droppable slots below it. Type 0 is a slot of the board
	/// (unique id = slot number), any other type an owned chip of the list (unique id = inventory id). One pointer at a
	/// time may hold a chip (PointerId, -1 when free); a chip dropped on a slot is set there, one dropped nowhere goes back.
	/// </summary>
	public class SkillCustomize : MonoBehaviour
	{
		const string SELECT_PARAM = "Select";

		/// <summary>Slot number -> inventory id of the chip set there.</summary>
		readonly Dictionary<int, int> m_SlotChips = new Dictionary<int, int>();
		readonly List<Draggable> m_Chips = new List<Draggable>();
		readonly List<Droppable> m_Slots = new List<Droppable>();
		int m_PointerId = -1;
		bool m_IsPowerSetMode = false;
		int m_SelectType = -1;
		int m_SelectId = -1;

		/// <summary>The pointer holding a chip; -1 when none does.</summary>
		public int PointerId
		{
			get { return m_PointerId; }
			set { m_PointerId = value; }
		}

		/// <summary>No chip is on its way back (chips go back at once here), so a new one may be caught.</summary>
		public bool IsChipTweenMoveEnd
		{
			get { return true; }
		}

		/// <summary>In power set mode the slots highlight under the pointer and no chips move.</summary>
		public bool IsPowerSetMode
		{
			get { return m_IsPowerSetMode; }
		}

		/// <summary>The chips and slots below the board answer to it.</summary>
		void Awake()
		{
			m_Chips.AddRange(GetComponentsInChildren<Draggable>(true));
			m_Slots.AddRange(GetComponentsInChildren<Droppable>(true));
			foreach (Draggable chip in m_Chips)
			{
				chip.SetSkillCustomize(this);
			}
			foreach (Droppable slot in m_Slots)
			{
				slot.SetSkillCustomize(this);
			}
		}

		Draggable findChip(int uniqueId, int type)
		{
			return m_Chips.Find(c => c.UniqueId == uniqueId && c.Type == type);
		}

		/// <summary>The floating copy of the chip to carry, or null: an empty slot, a chip already set, or power set mode.</summary>
		public GameObject CatchChip(int uniqueId, int type)
		{
			if (m_IsPowerSetMode)
			{
				return null;
			}
			if (type == 0 ? !m_SlotChips.ContainsKey(uniqueId) : m_SlotChips.ContainsValue(uniqueId))
			{
				return null;
			}
			Draggable chip = findChip(uniqueId, type);
			if (null == chip)
			{
				return null;
			}
			chip.IsActive = true;
			return Instantiate(chip.gameObject);
		}

		/// <summary>
		/// A chip let go over a slot or the list. On a slot (dstType 0) a chip of the list is set there, and a chip of
		/// another slot moves there (the two swap); on the list a chip of a slot leaves the board. False: nothing moved.
		/// </summary>
		public bool ReleaseChip(int srcUniqueId, int dstUniqueId, int srcType, int dstType)
		{
			Draggable chip = findChip(srcUniqueId, srcType);
			if (null != chip)
			{
				chip.IsActive = false;
			}
			if (dstType == 0)
			{
				if (srcType == 0)
				{
					int moved;
					if (srcUniqueId == dstUniqueId || !m_SlotChips.TryGetValue(srcUniqueId, out moved))
					{
						return false;
					}
					int other;
					bool swap = m_SlotChips.TryGetValue(dstUniqueId, out other);
					m_SlotChips[dstUniqueId] = moved;
					if (swap)
					{
						m_SlotChips[srcUniqueId] = other;
					}
					else
					{
						m_SlotChips.Remove(srcUniqueId);
					}
					return true;
				}
				if (m_SlotChips.ContainsValue(srcUniqueId))
				{
					return false;
				}
				m_SlotChips[dstUniqueId] = srcUniqueId;
				return true;
			}
			if (srcType == 0)
			{
				return m_SlotChips.Remove(srcUniqueId);
			}
			return false;
		}

		/// <summary>The held chip goes back where it was caught; the board keeps its chips.</summary>
		public void RemoveChip(int uniqueId, int type)
		{
			Draggable chip = findChip(uniqueId, type);
			if (null != chip)
			{
				chip.IsActive = false;
			}
		}

		/// <summary>Highlights a slot (1) or clears it (0) through its animator's "Select" value.</summary>
		public void SetPanelSelectAnimParam(int uniqueId, int value)
		{
			Droppable slot = m_Slots.Find(s => s.UniqueId == uniqueId && s.Type == 0);
			if (null == slot)
			{
				return;
			}
			Animator animator = slot.GetComponent<Animator>();
			if (null != animator)
			{
				animator.SetInteger(SELECT_PARAM, value);
			}
		}

		/// <summary>The tapped slot (or chip of the list) becomes the selected one.</summary>
		public void SelectPanel(int type, int uniqueId)
		{
			m_SelectType = type;
			m_SelectId = uniqueId;
		}
	}
}
