/*
 * Shows a one-button error dialog on start; pressing the button reboots by reloading the scene
 * recorded during app initialization.
 */
namespace App
{
    using SLua;
    using UnityEngine;

    [DoNotToLua]
    public class ErrorScene : MonoBehaviour
    {
        static Zenlavan.DialogBase.Callback cbk;

        private void Start()
        {
            CmnDialogUtil.CreateOneButtonWithTextId(DialogWindowID.FADEIN, "Error_Text", DialogWindowID.FADEIN, "Error_Button", (dlg, cbType, param) =>
                {
                    App.AppInterface.Reboot();
                    return null;
                });
        }
    }
}
