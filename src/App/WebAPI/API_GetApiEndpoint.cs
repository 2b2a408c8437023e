/*
 * Requests the API endpoint and sends the app version, the version type and the KPI platform.
 * ResponseNotifyHandler reads the response's result_info string and picks a dialog coroutine for
 * it. Each coroutine opens a common dialog through UIManager and yields once per frame until a
 * button callback sets its local isEnd flag. It then either retries the request through the
 * APIContext or reboots the app. The Create*Dialog helpers build the dialog text and buttons that
 * these coroutines rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlavan;
using Zenlavan.WebAPI;

using Zenlavan.WebAPI.Response;

namespace App.WebAPI
{
    public class API_GetApiEndpoint : API_Base<GetApiEndpointData>
    {
        public API_GetApiEndpoint() : base() { }

        /// <summary>
        /// Only OnComplete is set here; unlike the other API classes in this document, OnError is
        /// not assigned.
        /// </summary>
        public API_GetApiEndpoint(System.Action<string, int, GetApiEndpointData> cbComplete) : this()
        {
            this.OnComplete = cbComplete;
        }

        //========================================================================
        public override string APIName { get { return "GetApiEndpoint"; } }

        /// <summary>
        /// Does not call base.setRequestParam, unlike the other API classes in this document, and
        /// sets these three parameters directly.
        /// </summary>
        protected override void setRequestParam(APIRequest request)
        {
            request.SetParam("version", APIEnvironment.AppVersion);
            request.SetParam("version_type", APIEnvironment.AppVersionType);
            request.SetParam("kpi_platform", APIEnvironment.KPIPlatform);
        }


        //========================================================================
        public override EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context)
        {
            // Stays null for an empty result_info, so the caller gets no dialog to run.
            EnhancedEnumerator res = null;

            //---------------
            var resInfo = context?.Response?.result_info;
            // A missing context, Response or result_info also returns null, so no dialog opens.
            if( resInfo == null ) { return null; }

            switch(resInfo)
            {
            // An empty result_info opens no dialog and leaves res null.
            case "": break;
            case "invalid_state":           res = DisplayRetryDialog("Network_InvalidState", null, context); break;
            case "time_out":                res = DisplayRetryDialog("Network_Timeout", null, context); break;
            case "network_error":           res = DisplayRetryDialog("Network_NetworkError", null, context); break;
            // An api_exception sends the user back to the title, which reboots the app, instead of
            // offering a retry.
            case "api_exception":           res = DisplayBackToTitleDialog("Network_UnknownException", null, context); break;
            // Maintenance and unsupported-version dialogs use fixed text and do not need the
            // context.
            case "maintenance":             res = DisplayMaintenanceDialog(); break;
            case "invalid_supported_version": res = DisplayDownloadDialog(); break;
            default: 
                // Any other result_info shows Network_Unknown and passes result_code as text. For
                // example, a code of 500 becomes "500" and fills the {0} slot of the localized
                // message.
                res = DisplayRetryDialog("Network_Unknown", context.Response.result_code.ToString(), context); 
                break;
            }
            //---------------
            return res;
        }


        //========================================================================
        public EnhancedEnumerator DisplayRetryDialog(string textId, string addText, APIContext context) { return _displayRetryDialog(textId, addText, context).AsEnhanced(); }
        /// <summary>
        /// Opens a one-button retry dialog whose button value is true. It waits until the button
        /// callback sets isEnd, calls context.Retry(), and then ends with EndEnumerator(true).
        /// </summary>
        protected virtual IEnumerator _displayRetryDialog(string textId, string addText, APIContext context)
        {
            bool retry = false;
            bool isEnd = false;
            Create1ButtonDialog(textId, addText, "Network_Retry", true, (dlg, cbType, param)=>
            {
                retry = true;
                isEnd = true;
                SoundPlayer.OK();
                return null;
            });

            // The do-while yields at least one frame before it checks isEnd, so the dialog always
            // gets a frame to show.
            do {yield return null; } while(!isEnd);

            // Retry runs only after the dialog is answered, so the request is not sent again while
            // the message is still on screen.
            context.Retry();
            yield return new EndEnumerator(retry);
        }


        //========================================================================
        public EnhancedEnumerator DisplayBackToTitleDialog(string textId, string addText, APIContext context) { return _displayBackToTitleDialog(textId, addText, context).AsEnhanced(); }
        /// <summary>
        /// Same wait loop as the retry dialog, but after the click it calls AppInterface.Reboot.
        /// retry is never set, so the coroutine ends with EndEnumerator(false).
        /// </summary>
        protected virtual IEnumerator _displayBackToTitleDialog(string textId, string addText, APIContext context)
        {
            bool retry = false;
            bool isEnd = false;
            Create1ButtonDialog(textId, addText, "Network_Title", true, (dlg, cbType, param)=>
            {
                SoundPlayer.OK();
                isEnd = true;
                return null;
            });

            do {yield return null; } while(!isEnd);

            AppInterface.Reboot();
            yield return new EndEnumerator(retry);
        }


        //========================================================================
        public EnhancedEnumerator DisplayDownloadDialog() { return _DisplayDownloadDialog().AsEnhanced(); }
        /// <summary>
        /// The button callback plays the OK sound and opens the app store page for the AppID read
        /// from the settings object.
        /// </summary>
        protected virtual IEnumerator _DisplayDownloadDialog()
        {
            bool retry = false;
            bool isEnd = false;
            CreateDownloadDialog((dlg, cbType, param)=>
            {
                SoundPlayer.OK();

                //------------------
                // goto appstore
                //------------------
                Settings.SettingObject sobj = Settings.SettingObject.GetInstance();
                PluginInterface.LaunchAppStore(sobj.AppSetting.AppID); 
                return null;
            });

            do {yield return null; } while(!isEnd);

            yield return new EndEnumerator(retry);
        }

        /// <summary>
        /// Builds a dialog with the Network_InvalidSupportedVersion message and a single
        /// Network_Download button whose value is 0, and sets IsCancelable to false.
        /// </summary>
        protected DialogBase CreateDownloadDialog(DialogBase.Callback callback)
        {
            UIManager uiMgr = SingletonGO<UIManager>.GetInstance();

            CmnDialogCtrl copyDlgBase = uiMgr.CreateDialog<CmnDialogCtrl>
                (
                    null, uiMgr.GetRootContent("UIRootMain").parent, 
                    0.15f, callback
                );

            copyDlgBase.IsCancelable = false;
            copyDlgBase.SetMessage("", Utility.GetText("Network_InvalidSupportedVersion"));

            copyDlgBase.SetOneButtonNFinish(Utility.GetText("Network_Download"), 0);

            uiMgr.OpenDialog(copyDlgBase);
            return copyDlgBase;
        }


        //========================================================================
        public EnhancedEnumerator DisplayMaintenanceDialog() { return _DisplayMaintenanceDialog().AsEnhanced(); }
        /// <summary>
        /// Waits for the maintenance dialog. A button value of 1 ends the wait and reboots the app.
        /// Any other click opens the detail URL and keeps the coroutine waiting, so the dialog can
        /// be used several times.
        /// </summary>
        protected virtual IEnumerator _DisplayMaintenanceDialog()
        {
            bool retry = false;
            bool isEnd = false;
            CreateMaintenanceDialog((dlg, cbType, param)=>
            {
                SoundPlayer.OK();

                //------------------
                if(param != null && (int)param[0] == 1)
                {
                    isEnd = true;
                }else{
                    // Trim removes whitespace around the localized URL text before it is handed to
                    // Application.OpenURL.
                    Application.OpenURL(Utility.GetText("DetailURL").Trim());
                }
                return null;
            });

            do {yield return null; } while(!isEnd);

            AppInterface.Reboot();
            yield return new EndEnumerator(retry);
        }

        protected DialogBase CreateMaintenanceDialog(DialogBase.Callback callback)
        {
            UIManager uiMgr = SingletonGO<UIManager>.GetInstance();

            CmnDialogCtrl copyDlgBase = uiMgr.CreateDialog<CmnDialogCtrl>
                (
                    null, uiMgr.GetRootContent("UIRootMain").parent, 
                    0.15f, callback
                );

            copyDlgBase.IsCancelable = false;
            copyDlgBase.SetMessage("", Utility.GetText("Network_Maintenance"));

            // The button values 0 and 1 must match the check in the _DisplayMaintenanceDialog
            // callback.
            copyDlgBase.SetTwoButtonNNFinish(Utility.GetText("Network_Detail"), 0);
            copyDlgBase.SetTwoButtonY(Utility.GetText("Network_Title"),  1);

            uiMgr.OpenDialog(copyDlgBase);
            return copyDlgBase;
        }


        //========================================================================
        protected DialogBase Create1ButtonDialog(
            string textId, string addText, string btnId, object value, DialogBase.Callback callback)
        {
            UIManager uiMgr = SingletonGO<UIManager>.GetInstance();

            CmnDialogCtrl copyDlgBase = uiMgr.CreateDialog<CmnDialogCtrl>
                (
                    null, uiMgr.GetRootContent("UIRootMain").parent, 
                    0.15f, callback
                );

            // An empty or null textId gives an empty message. Otherwise addText fills the {0} slot
            // of the localized text.
            string msg = string.IsNullOrEmpty(textId)? string.Empty: string.Format(Utility.GetText(textId), addText);
            copyDlgBase.SetMessage("", msg); 

            // value is the object given to the button, and it can reach the callback's param.
            copyDlgBase.SetOneButton(Utility.GetText(btnId), value);

            uiMgr.OpenDialog(copyDlgBase);
            return copyDlgBase;
        }

    }
}
