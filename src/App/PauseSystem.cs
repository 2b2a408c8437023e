/*
 * Defers pause changes requested through ReqPause until LateUpdate, which sets Time.timeScale to 0
 * or 1 and updates the applied state that GetPause reports. Nested requests are counted, so in
 * relative mode the game resumes only after as many resumes as pauses; absolute mode overrides the
 * count.
 */
using AppDebug;
using UnityEngine;

namespace App
{
    /// <summary>
    /// ポーズ処理の制御.
    /// </summary>
    public class PauseSystem : LocalSystem<PauseSystem>
    {
        /// <summary>
        /// Set by ReqPause and cleared by LateUpdate once applied; mPause is the requested state
        /// and mIsPause the applied one.
        /// </summary>
        private bool         mReqPause;
        private bool         mPause;
        private bool         mIsPause;
        /// <summary>
        /// Nesting depth of relative pause requests. Example: pause, pause, resume leaves 1 and
        /// stays paused; a second resume reaches 0 and applies.
        /// </summary>
        private int          mPauseCnt;

        /// <summary>
        /// LateUpdate関数.  
        /// </summary>
        private void LateUpdate()
        {
            //モードの変更が要求されているので、実際にポーズの変更をしていく
            if (mReqPause) {
                if (mPause) {
                    Time.timeScale = 0f;
                    mIsPause = true;
                } else {
                    Time.timeScale = 1.0f;
                    mIsPause = false;
               }

                mReqPause = false;
            }
        }

        /// <summary>
        /// ポーズの変更を要求する
        /// </summary>
        /// <param name="bPause">true：停止/ false：再開.</param>
        /// <param name="bAbs">ポーズパラメータを絶対値にするか.</param>
        public void ReqPause(bool bPause, bool bAbs = false)
        {
            // Absolute mode ignores the count and applies any change at once; the reset at the end
            // then forces the count to 1 or 0, discarding earlier nesting.
            if(bAbs){
                //絶対値モードなので同じものならなにもしない
                if(mPause == bPause){
                    return;
                }
            }else{
                if(mPause == bPause){
                    //同じステータスで停止の場合はカウントを増やして帰る
                    if(mPause){
                        ++mPauseCnt;
                    }

                    return;
                }
                else{
                    //違うステータスで開放の場合はカウントを下げる
                    if(!bPause){
                        --mPauseCnt;
                    }

                    //数値が０以下にならない場合は内部で止める
                    if(mPauseCnt > 0){
                        return;
                    }
                }
            }

            //モードの変更が要求されているのを保持
            mReqPause = true;
            mPause = bPause;

            //ポーズ指定いたカウントをセットする
            if(mPause){
                mPauseCnt = 1;
            }else{
                mPauseCnt = 0;
            }
        }

        /// <summary>
        /// ポーズの状態を取得する.
        /// </summary>
        public bool GetPause()
        {
            // Lags ReqPause by up to one frame, since the state only changes in LateUpdate.
            return mIsPause;
        }
    }
}
