/*
 * Cycles the control layout on each ChangeType call, wrapping to the first entry after the last.
 * It deactivates every entry, hides and shows the windows listed in the chosen entry's UITypePram,
 * copies that entry's jump and crouch flags to the tapCheker on its parent, and switches CamPad
 * jump and JoyPad crouch to match. Finally it passes the new index to MapImageSelect on this
 * object's parent.
 */
namespace App
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ChangeControlType : MonoBehaviour
	{
		public GameObject[] types;
		int typeID = 0;


		public void ChangeType()
		{
			// typeID starts at 0, so the first call selects index 1; with three types, successive
			// calls give 1, 2, 0, 1.
			typeID++;
			if (typeID == types.Length)
			{
				typeID = 0; 
			}

			foreach ( GameObject type in types)
			{
				type.SetActive(false); 
			}

			foreach (GameObject obj in types[typeID].GetComponent<UITypePram>().hideWindows)
			{
				if (obj.activeSelf)
				{
					obj.SetActive(false);
				}
			}
			foreach (GameObject obj in types[typeID].GetComponent<UITypePram>().showWindows)
			{
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
				}
			}



			// The tapCheker comes from the chosen type object's parent, so each type must sit
			// under an object that has one.
			types[typeID].transform.parent.GetComponent<tapCheker>().m_useFlicJump = types[typeID].GetComponent<UITypePram>().m_useFlicJump;
			types[typeID].transform.parent.GetComponent<tapCheker>().m_useTapCrouch = types[typeID].GetComponent<UITypePram>().m_useTapCrouch; 
			types[typeID].transform.parent.GetComponent<tapCheker>().m_useMoveCrouchEnd = types[typeID].GetComponent<UITypePram>().m_useMoveCrouchEnd; 
			types[typeID].transform.parent.GetComponent<tapCheker>().m_useJoyPadJump = types[typeID].GetComponent<UITypePram>().m_useJoyPadJump;
			types[typeID].transform.parent.GetComponent<tapCheker>().m_useJoyPadCrouch = types[typeID].GetComponent<UITypePram>().m_useJoyPadCrouch;
		
			if (types[typeID].GetComponent<UITypePram>().m_useJoyPadJump == false)
			{
				// CamPad and JoyPad are optional; when unset, their flags keep their previous
				// values.
				if(types[typeID].GetComponent<UITypePram>().CamPad)
				{
					types[typeID].GetComponent<UITypePram>().CamPad.GetComponent<CameraJumpCheck>().useJump = false; 
				}
			}
			else
			{
				if(types[typeID].GetComponent<UITypePram>().CamPad)
				{
					types[typeID].GetComponent<UITypePram>().CamPad.GetComponent<CameraJumpCheck>().useJump = true; 
				}
			}
				
			if (types[typeID].GetComponent<UITypePram>().m_useJoyPadCrouch == false)
			{
				if(types[typeID].GetComponent<UITypePram>().JoyPad)
				{
					types[typeID].GetComponent<UITypePram>().JoyPad.GetComponent<MoveCrouchCheck>().useCrouch = false; 
				}
			}
			else
			{
				if(types[typeID].GetComponent<UITypePram>().JoyPad)
				{
					types[typeID].GetComponent<UITypePram>().JoyPad.GetComponent<MoveCrouchCheck>().useCrouch = true; 
				}
			}

			//scrollRectとmapsettingChange を同時に発行..				
			transform.parent.GetComponent<MapImageSelect>().mapSettingChange(typeID);
		}
	}
}
