/*
 * Debug panel handlers. Most are empty and do nothing; ChangeType cycles through the objects in
 * types so that one is active at a time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class DebugUICtrl : MonoBehaviour
    {
        public GameObject[] types;
        private int typeID;

        public void HPSTMax(Toggle check)
        {
        }

        public void TimeMax()
        {
        }

        void GetMainChr()
        {
        }

        public void BimRecovery()
        {
            GetMainChr();
        }

        public void DPDevOnOff()
        {
        }

        public void LobbyInfoOnOff()
        {

        }

        public void ChangeType()
        {
            // Wraps to the start: with three types, index 2 goes to 3, which equals the length and
            // resets to 0. Since typeID starts at 0, the first call shows index 1.
            typeID++;
            if (typeID == types.Length)
            {
                typeID = 0;
            }

            foreach (GameObject type in types)
            {
                type.SetActive(false);
            }

            types[typeID].SetActive(true);
        }

        #region リリーフアイテム

        public void AllReliefGoodsFall()
        {
        }

        #endregion

        public void DamageDebug()
        {
        }

        public void RetireButton()
        {
        }

    }


}
