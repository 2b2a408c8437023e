/*
 * Animated message dialog: initializeObject caches the animator, the background object and the
 * message text from fixed child paths, so it must run before any other member here uses those
 * fields. SetMessage fills the text. UseButton shows the background and registers onButtonCallback
 * on it through UIManager. A tap then invokes the Action callback with the stored parameters and
 * calls Finish.
 */
namespace App
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenlavan;

    public class CmnMsgDialogCtrl : DialogBase
    {
        private Animator m_Animator;
        private GameObject m_BtnGo;
        private Text m_MainText;

		public CmnMsgDialogCtrl()
		{
		}

		#region implement ControllerBase methods
		/// <summary>
		/// オブジェクト初期化
		/// オーバーライドして初期化処理を追加可能
		/// </summary>
		protected override void initializeObject()
		{
			base.initializeObject();

            //===============================
			//Change you controller by flag.
            //---------------------------------------------
            //flags
            //  frame : 1
            //  action：2
            //  hold : 4
            //---------------------------------------------
            this.callbackFilterFlag = (int)(CallbackTypeFlag.Canceled | CallbackTypeFlag.Action);
			m_Animator = GetComponentInChildren<Animator> ();

            // The background object itself serves as the button, so a tap anywhere on it fires the
            // callback.
            m_BtnGo = FindChildGameObject("UI_Layout_POP_Dialog/BG");

            m_MainText = FindComponent<Text>("UI_Layout_POP_Dialog/Window/Text");
        }
        #endregion

        #region implement DialogBase methods
        protected override IEnumerator startDisplayAnimation(float duration)
        {
            // Resetting before setting clears any trigger still pending from an earlier call, so
            // the animation is triggered only once.
            m_Animator.ResetTrigger("IN");
            m_Animator.SetTrigger("IN");
            yield return new EndEnumerator(null);
        }

        protected override IEnumerator endDisplayAnimation(float duration)
        {
            m_Animator.ResetTrigger("Out");
            m_Animator.SetTrigger("Out");

            // Waiting one frame lets the animator leave "Default" first; polling at once could
            // still see Default and end before the out animation plays.
            yield return null;

			// The loop yields each frame until layer 0 is back in the "Default" state, which marks
			// the end of the out animation.
			while (true)
			{
				AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
				if (!info.IsName("Default"))
					yield return null;
				else
					break;
			}

			yield return new EndEnumerator(null);
        }
        #endregion

        #region virtual Callback
        /// <summary>
        /// ボタンコールバック処理
        /// </summary>
        protected virtual object onButtonCallback(GameObject target, object cbParam)
        {
            // A second tap after Finish returns null without invoking the callback again.
            if (NowStatus == Status.Finished)
            {
                //既に閉じアニメーション中
                return null;
            }

            //パラメータが可変数引数
            var result = InvokeCallback(CallbackType.Action, cbParam as object[]);

            this.Finish();
            return result;
        }


        #endregion

        #region public methods

        public void SetMessage(string main)
        {
            m_MainText.text = main;
        }

        /// <summary>
        /// ボタンの表示指定 　※ボタンコールバックは貼り替えられます
        /// </summary>
        public void UseButton(bool b, params object[] cbParams)
        {
            // Hiding returns early without registering anything, so a handler set by an earlier
            // call stays in place.
            if (!b)
            {
                m_BtnGo.SetActive(false);
                return;
            }

            m_BtnGo.SetActive(true);
            UIManager.EventInfo eventInfo = SingletonGO<UIManager>.GetInstance(true).SetButtonEvent(
                UIManager.LibraryType.uGUI,
                m_BtnGo.gameObject,
                new UIManager.EventCallback(onButtonCallback),
                null,
                cbParams );

            eventInfo.SetForceEnable(true);
        }
        #endregion
    }
}
