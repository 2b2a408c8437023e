/*
 * Runs the account takeover popup, where the player types a user ID and a transfer code that are
 * sent to the takeover API. StartScene loads the popup prefab asynchronously and wires its buttons
 * and the default cancel action to onTakeoverButton and onBackButton. apiCompleteCallback either
 * shows an error dialog or, on success, builds account data with the new game user ID and writes
 * it to disk through a serialized coroutine. After the save succeeds, m_IsComplete is set, and
 * CloseCoroutine then calls AppInterface.Reboot before exiting the scene.
 */
namespace App.Scene {
    using App.WebAPI;
    using Zenlavan;
    using Zenlavan.WebAPI;
    using Zenlavan.WebAPI.Request;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using UnityEngine.UI;

    public class Takeover : SceneBase
    {
        /// <summary>
        /// Text IDs passed to CmnDialogUtil.CreateOneButtonWithTextId; the EMPTY_*, SAME_USER,
        /// MISS_LOCK_*, EXPIRATION and NOT_FOUND IDs are the dialog messages, and BTN_CLOSE labels
        /// the dialog's single button.
        /// </summary>
        public const string BTN_CLOSE            = "Takeover_Btn_Close";
        public const string BTN_TAKEOVER         = "Takeover_Btn_Takeover";
        public const string LABEL_UID            = "Takeover_Label_UID";
        public const string LABEL_CODE           = "Takeover_Label_Code";
        public const string EMPTY_UID            = "Takeover_EmptyUID";
        public const string EMPTY_CODE           = "Takeover_EmptyCode";
        public const string SAME_USER            = "Takeover_SameUser";
        public const string MISS_LOCK_TO         = "Takeover_MissLockTo";
        public const string MISS_LOCK_FROM       = "Takeover_MissLockFrom";
        public const string MISS_LOCK_CODE       = "Takeover_MissLockCode";
        public const string EXPIRATION           = "Takeover_Expiration";
        public const string NOT_FOUND            = "Takeover_NotFound";
        public const string COMPLETE             = "Takeover_Complete";

        /// <summary>
        /// Created once in StartScene with apiCompleteCallback as its result handler, then reused
        /// for every submission through apiCall.
        /// </summary>
        private API_EndTakeover m_ApiEndTakeover;
        private UIPartsRoot     m_UIPartsRoot = null;
        private InputField      m_InputUID    = null;
        private InputField      m_InputCode   = null;
        /// <summary>
        /// m_Animator plays the popup's IN and Out transitions, while m_DispAnimator, on the Set
        /// node, receives the Over trigger after a successful save.
        /// </summary>
        private Animator        m_Animator    = null;
        private Animator        m_DispAnimator = null;
        /// <summary>
        /// Set only after the new account data is saved; CloseCoroutine reads it to decide whether
        /// to reboot.
        /// </summary>
        private bool            m_IsComplete  = false;


        override protected void StartScene()
        {
            UIManager uiMng = SingletonGO<UIManager>.GetInstance();

            m_ApiEndTakeover = new API_EndTakeover(this.apiCompleteCallback);

            // The popup is parented to the parent of the UIRootMain content; the AsStart callback
            // receives the loaded object as arg.
            ResourceLoader.LoadPrefab("UI/Common/Prefabs", "UI_Canvas_POP_CodeInput", uiMng.GetRootContent("UIRootMain").parent, true)
            .AsStart("StartTakeover", (arg) =>
            {
                var go = arg as GameObject;
                // If the prefab did not load as a GameObject, the scene exits before any field
                // below is assigned.
                if ((null == go))
                {
                    this.Exit();
                    return null;
                }

                m_UIPartsRoot = go.AddComponent<UIPartsRoot>();
                m_UIPartsRoot.CollectChildComponent<InputField>(false);

                // Both paths are relative to the prefab root; if one is not found, the field may
                // stay null, and onTakeoverButton reads .text from both.
                m_InputUID    = m_UIPartsRoot.FindComponent<InputField>("UI_Layout_POP_CodeInput/Window/Point/Set/Window/Button_Name/Window/InputField");
                m_InputCode   = m_UIPartsRoot.FindComponent<InputField>("UI_Layout_POP_CodeInput/Window/Point/Set/Window/Button_Code/Window/InputField");

                {
                    // The first Animator under the root, including inactive ones, becomes the
                    // transition animator used by the IN and Out triggers.
                    var animator = m_UIPartsRoot.GetComponentInChildren<Animator>(true);
                    if (null != animator)
                    {
                        m_Animator = animator;
                    }
                }
                {
                    var animator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_CodeInput/Window/Point/Set");
                    if (null != animator)
                    {
                        m_DispAnimator = animator;
                    }
                }

                {
                    // Buttons under Button_N close the popup, and so do the Window_OK buttons
                    // wired below, which are shown after a completed takeover.
                    var node = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_CodeInput/Window/Button_N");
                    if (null != node)
                    {
                        var buttonList = node.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(buttonList, this.onBackButton);
                    }
                }

                {
                    var node = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_CodeInput/Window/Point/Set/Window/Button_Y_Child");
                    if (null != node)
                    {
                        var buttonList = node.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(buttonList, this.onTakeoverButton);
                    }
                }

                {
                    var node = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_CodeInput/Window/Point/Set/Window_OK/Button_Y_Child");
                    if (null != node)
                    {
                        var buttonList = node.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(buttonList, this.onBackButton);
                    }
                }


                // The default cancel action, for example a back key handled by UIManager, takes
                // the same close path as the close buttons.
                uiMng.SetDefaultCancelDelegate(this.onBackButton);

                // m_UIPartsRoot is a component on go, so these two calls deactivate and then
                // reactivate the same object before the IN trigger starts the entry animation.
                go.SetActive(false);
                m_UIPartsRoot.gameObject.SetActive(true);
                m_Animator.SetTrigger("IN");

                return null;
            });
        }


        override protected void DestroyScene()
        {
            // Destroys the whole popup instance; the references are cleared afterwards so nothing
            // keeps using the destroyed components.
            if ((null != m_UIPartsRoot)) { UnityEngine.Object.Destroy(m_UIPartsRoot.gameObject); }

            m_UIPartsRoot = null;
            m_InputUID = null;
            m_InputCode = null;
            return;
        }

        /// <summary>
        /// Looks the label up under m_UIPartsRoot, including inactive children, and does nothing if
        /// no Text with that name exists.
        /// </summary>
        protected void setLabel(UIPartsRoot partsRoot, string labelName, string text)
        {
            Text label = m_UIPartsRoot.GetChildComponent<Text>(labelName, true);
            if ((null != label))
            {
                label.text = text;
            }

            label = null;
            return;
        }

        protected object onTakeoverButton(GameObject target, object[] cbParams)
        {
            SoundPlayer.OK();

            string uid  = m_InputUID.text;
            string code = m_InputCode.text;

            // Only null or empty text is rejected here, so whitespace-only input still reaches the
            // API, and the server result then decides the message.
            if(string.IsNullOrEmpty(uid))
            {
                CmnDialogUtil.CreateOneButtonWithTextId(5, Takeover.EMPTY_UID, 5, Takeover.BTN_CLOSE, null);
                return null;
            }

            if (string.IsNullOrEmpty(code))
            {
                CmnDialogUtil.CreateOneButtonWithTextId(5, Takeover.EMPTY_CODE, 5, Takeover.BTN_CLOSE, null);
                return null;
            }

            apiCall(uid, code);
            return null;
        }

        protected object onBackButton(GameObject target, object[] cbParams)
        {
            // The close runs as a coroutine so the Out animation can start before Exit; the cancel
            // sound plays at once.
            this.StartCoroutine(CloseCoroutine());

            SoundPlayer.CANCEL();

            return null;
        }

        private IEnumerator CloseCoroutine()
        {
            m_Animator.SetTrigger("Out");

            // The loop body runs once: if the animator is already in the POP_Out state it waits a
            // single frame, then breaks either way.
            while (true)
            {
                var info = m_Animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName("POP_Out"))
                {
                    yield return null;
                }
                break;
            }

            // After a completed takeover, the app reboots so the saved account data is used; Exit
            // still runs afterwards.
            if (m_IsComplete)
            {
                AppInterface.Reboot();
            }
            Exit();

            yield break;
        }

        protected void apiCall(string uid, string code)
        {
            m_ApiEndTakeover.SetUIDAndCode(uid, code);
            // The current auth token is sent along with the entered UID and code; the result
            // arrives later in apiCompleteCallback.
            m_ApiEndTakeover.SetGarnorexToken(AuthManager.Instance.GetToken());
            m_ApiEndTakeover.Call();
        }

        protected void apiCompleteCallback(string result_info, int result_code, API_EndTakeover.ResultData data)
        {
            string message = string.Empty;

            // An empty result_info means success and returns early without a dialog. The other
            // known codes map to text IDs, with invalid_param sharing NOT_FOUND, and an unknown
            // code leaves message empty.
            switch (result_info)
            {
                case "": // 正常終了
                    {
                        // data.gameuserId is the account being taken over; the other credentials
                        // come from the current account.
                        var newAccountData = createTmpAccountData(data.gameuserId);

                        // The save runs as a coroutine. m_IsComplete, which makes closing reboot the
                        // game, is set only once the file is written.
                        execSaveAccount(
                            newAccountData,
                            () =>
                            {
                                m_DispAnimator.SetTrigger("Over");
                                m_IsComplete = true;
                            }
                        );
                        return;
                    }

                case "same_user":
                    {
                        message = Takeover.SAME_USER;
                        break;
                    }

                case "miss_lock_to":
                    {
                        message = Takeover.MISS_LOCK_TO;
                        break;
                    }

                case "miss_lock_from":
                    {
                        message = Takeover.MISS_LOCK_FROM;
                        break;
                    }

                case "miss_lock_code":
                    {
                        message = Takeover.MISS_LOCK_CODE;
                        break;
                    }

                case "expiration":
                    {
                        message = Takeover.EXPIRATION;
                        break;
                    }

                case "not_found":
                    {
                        message = Takeover.NOT_FOUND;
                        break;
                    }

                case "invalid_param":
                    {
                        message = Takeover.NOT_FOUND;
                        break;
                    }
            }

            // For the error codes, closing this dialog only dismisses it, so the popup stays open
            // and the player can correct the input and retry.
            CmnDialogUtil.CreateOneButtonWithTextId(5, message, 5, Takeover.BTN_CLOSE,
                (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbParams) => {
                    if (string.Empty == result_info) // 正常終了
                    {
                        this.Exit();
                    }
                    return null;
                });
        }

        /// <summary>
        /// Builds a new object rather than editing APIEnvironment.AccountData, so the live account
        /// changes only once execSaveAccount has written the file.
        /// </summary>
        AccountData createTmpAccountData(string newGameUserId)
        {
            AccountData accountData = APIEnvironment.AccountData;
            return new AccountData()
            {
                app_id = accountData.app_id,
                gameuser_id = newGameUserId,
                password = accountData.password,
                secret_code = accountData.secret_code,
                secure_token = accountData.secure_token,
                code = accountData.code
            };
        }

        void execSaveAccount(AccountData ad, System.Action callback)
        {
            // The serializer runs _saveAccountData to its end and passes its final value to this
            // callback as a.
            CoroutineManager.BeginSerializer().Add(this._saveAccountData(ad).AsEnhanced(), (a) =>
            {
                var result = a as bool?;

                // A null or non-bool result counts as failure. A disk-full dialog is shown that
                // exits the scene when closed, and Break stops the serializer, so the account data
                // and m_IsComplete are left unchanged.
                if (!(result ?? false))
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(5, "Takeover_DiskFull", 5, Takeover.BTN_CLOSE,
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbParams) => 
                        {
                            this.Exit();
                            return null;
                        });
                    return new CoroutineManager.Break();
                }

                // Applied in memory only after the file write reported success, keeping memory and
                // disk in step.
                APIEnvironment.SetAccountData(ad);

                if (null != callback) callback();

                return null;
            })
            .AsStart("SaveAccount");
        }

        /// <summary>
        /// Serializes the account data into memory with BinaryFormatter, then writes the bytes
        /// through SaveDataHelper and yields a bool end result.
        /// </summary>
        IEnumerator _saveAccountData(AccountData ad)
        {
            using (var memstm = new MemoryStream())
            {
                if (!CommonUtility.BinaryFormatterSerialize(memstm, ad))
                {
                    yield return false.AsEndEnumerator();
                }

                var filename = Login.GetAccountDataFileName();
                var coroutine = SaveDataHelper.DataSave(filename, Login.ACCOUNT_DATA_VERSION, 2719146895u, memstm.ToArray());
                // The save coroutine is stepped by hand, yielding one frame per step, so its last
                // Current is the value passed on as the result.
                while (coroutine.MoveNext())
                {
                    yield return null;
                }

                yield return coroutine.Current.AsEndEnumerator();
            }
        }
    }
}
