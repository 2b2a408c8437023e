/*
 * Releases the virtual button named by ButtonName through the input manager whenever
 * StateResetEvent is invoked.
 */
using App.CrossPlatformInput;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class StateResetEvents : MonoBehaviour
    {
        public string ButtonName;  // ステートギミックの状態をレセットするため、ボタン名情報を取る

        public void StateResetEvent()
        {
            LocalSystem<CrsInputManager>.Instance.SetButtonUp(ButtonName);
        }
    }
}
