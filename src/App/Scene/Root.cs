/*
 * Root scene that runs the scene lifecycle from Unity's Start and Update callbacks and, when a
 * child scene ends, reads its result to choose the next child scene or to quit the application. A
 * SceneController result either starts a scene by type or starts a DefaultScriptScene built from a
 * module, filename and script name; a result that is not a controller, a mismatched controller
 * class, or an unknown control type quits.
 */
using System;
using LitJson;
using App;
using Zenlavan;

namespace App.Scene
{
    public class Root : SceneBase, IRootScene
    {    
        /// <summary>
        /// Unity calls Start once, before the first Update, so scene start runs before any
        /// per-frame update.
        /// </summary>
        private void Start()
        {
            ExecuteStartScene();
        }

        private void Update()
        {
            ExecuteUpdateScene();
        }

        //子シーンを起動する。
        public new T EntrySubScene<T>(object entryParam = null, object argument = null) where T : SceneBase
        {
            return base.EntrySubScene<T>(entryParam, argument);
        }

        [SLua.DisableAmbiguousWarning]
        public new SceneBase EntrySubScene(Type type, object entryParam = null, object argument = null)
        {
            return base.EntrySubScene(type, entryParam, argument);
        }

        protected void exitApp()
        {
            UnityEngine.Application.Quit();
        }

        public void ExitScene()
        {
            Exit(null);
        }

        protected override void EndSubSceneNotify(SceneBase endScene, SceneBase.EndStatus endStatus, object resultParam)
        {
            // Once this scene has ended, later child results are ignored, so no new scene starts
            // and no quit is issued.
            if( Status == SceneStatus.End )
            {
                return;
            }

            // A null result, or one that is not a SceneController, means no next scene was
            // requested.
            var controller = resultParam as SceneController;
            if( controller == null )
            {
                AppDebug.DebugLog.Print("Scene", "Quit the application for Root scene has been completed.");

                exitApp();
                return;
            }

            switch( controller.ControlType )
            {
                case SceneController.Type.EntryScene:
                    {
                        // ControlType and the concrete controller class must agree; a mismatch is
                        // logged and quits.
                        var ctr = controller as EntrySceneController;
                        if( ctr == null ) {
                            AppDebug.DebugLog.PrintError("Scene", "Invalid EntryScene");
                            exitApp();
                        }
                        else
                        {
                            this.EntrySubScene(ctr.ObjectType, ctr.EntryParam, ctr.Argument);
                        }
                    }
                    break;

                case SceneController.Type.EntryScriptScene:
                    {
                        var ctr = controller as EntryScriptSceneControllerEx;
                        if( ctr == null ) {
                            AppDebug.DebugLog.PrintError("Scene", "Invalid EntryScriptScene");
                            exitApp();
                        }
                        else
                        {
                            // The script location goes in as the entry parameter, while the
                            // controller's Argument passes through unchanged.
                            EntrySubScene<DefaultScriptScene>(new DefaultScriptScene.ScriptParam(ctr.Module, ctr.Filename, ctr.ScriptName), ctr.Argument);
                        }
                    }
                    break;

                default:
                    // Any other control type quits.
                    exitApp();
                    break;
            }
        }
    }
}
