/*
 * Records a hack detection that arrives through OnHackDetected. It then waits until error display
 * is allowed and a UIManager exists, and shows a one-button dialog whose button quits the
 * application. IsViewError is set from outside and gates the dialog. Nothing in this class sets
 * IsHackDetected back to false.
 */
using System.Collections;
using Zenlavan;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 不正検知を処理するクラス
    /// </summary>
    public class XignCodeHandler : LocalSystem<XignCodeHandler>
    {
        private bool m_IsHackDetected = false;
        private string m_DetectedCode;
        private DialogBase m_ErrorDialog;
        private bool m_IsViewError = false;

        public bool IsHackDetected { get { return m_IsHackDetected; } }

        public bool IsViewError
        {
            get { return m_IsViewError; }
            set { m_IsViewError = value; }
        }

        /// <summary>
        /// ハック検知コールバック(XignCodeのエンジンから来ます)
        /// </summary>
        /// <param name="code">Message</param>
        private void OnHackDetected(string code)
        {
            AppDebug.Debug.LogError("OnHackDetected : {0}", code);

            m_IsHackDetected = true;
            m_DetectedCode = code;

            // The dialog goes through a coroutine, so the callback returns at once while the
            // waiting happens across frames.
            StartCoroutine(ViewErrorDialog(m_DetectedCode));
        }

        /// <summary>
        /// ダイアログの表示
        /// </summary>
        private IEnumerator ViewErrorDialog(string code)
        {
            // This checks once per frame; both conditions must hold, so nothing appears until
            // IsViewError has been set to true.
            while (!m_IsViewError || null == SingletonGO<UIManager>.Instance)
            {
                yield return null;
            }

            // The detected code fills the format slot of the Error_Illegal text; the button
            // callback quits and returns null.
            DialogBase dialog = CmnDialogUtil.CreateOneButton(
                string.Format(Utility.GetText(1, "Error_Illegal"), code), 0, "Close",
                delegate (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm)
                {
                    Application.Quit();

                    SoundPlayer.OK();
                    return null;
                });

            if (null != dialog)
            {
                SingletonGO<UIManager>.Instance.OpenDialog(dialog);
            }
        }

    }
}
