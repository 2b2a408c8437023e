/*
 * Turns this object 90 degrees about its own up axis whenever the shared input manager reports the
 * "ChangeWind" button down.
 */
using UnityEngine;

namespace App
{
    public class ChangeWind : MonoBehaviour
    {
        private bool mIsChange = false;

        private void Start()
        {
        }

        void Update()
        {
            //入力で向きを90度回転
            if (LocalSystem<CrossPlatformInput.CrsInputManager>.Instance != null)
            {
                // Without an input manager the flag keeps its previous value.
                mIsChange = LocalSystem<CrossPlatformInput.CrsInputManager>.Instance.GetButtonDown("ChangeWind");
            }
            if (mIsChange)
            {
                transform.Rotate(Vector3.up, 90);
            }
        }
    }
}
