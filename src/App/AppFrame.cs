/*
 * Per-frame driver kept on a singleton GameObject: it reads system settings once in Awake. Each
 * Update then runs timed garbage collection and unused-asset unloading and pumps the job,
 * security, web API and purchase managers. Each timed task tracks its own in-flight state, so a
 * new run never starts while the previous one is still going. Its timer only advances while
 * nothing is running.
 */
namespace App
{
    using Zenlavan;
    using Zenlavan.WebAPI;
    using System;

    using UnityEngine;

    public class AppFrame : SingletonGO<AppFrame>
    {
        #region field

        private Settings.System_Setting _systemSetting;
        private float _GCCollectExecuteTimer;
        private JobManager.TaskGC _task;
        private float _uuaExecuteTimer;
        private bool _isActiveUUA;

        private FPSMeasure _fpsMeasure;
        #endregion

        private bool m_IsStopAutoClean;
        public bool IsStopAutoClean
        {
            get
            {
                return m_IsStopAutoClean;
            }

            set
            {
                m_IsStopAutoClean = value;
            }
        }
        public float FPS
        {
            get
            {
                // Reports 0 until Awake has created the measuring component.
                return (null != _fpsMeasure) ? _fpsMeasure.FPS : 0.0f;
            }
        }

        private void Awake()
        {
            _systemSetting = Settings.SettingObject.GetInstance().SystemSetting;

            var fpsMeasureGo = new GameObject("FPSMeasure");
            _fpsMeasure = fpsMeasureGo.AddComponent<FPSMeasure>();
            // Parented under this object so the measurer is destroyed together with the frame.
            fpsMeasureGo.transform.SetParent(base.gameObject.transform);
        }

        // Use this for initialization
        void Start()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setIsDebug(false);

            AppsFlyer.setAppID(PluginInterface.GetBundleId());
            AppsFlyer.trackAppLaunch();
        }

        private void gcProcess(float timeSec)
        {
            // While a GC job is still pending the timer does not advance, so the interval is
            // counted from the previous job's completion.
            if (null != _task)
            {
                if (!_task.IsCompleted)
                {
                    return;
                }

                _task = null;
            }

            _GCCollectExecuteTimer += Time.deltaTime;
            if (_GCCollectExecuteTimer < timeSec)
            {
                return;
            }

            // With a 30-second setting at about 60 frames per second, a job is queued roughly
            // every 1800 frames after the last one finished.
            _task = JobManager.GetInstance(forceCreate: true)
                                .AddCreateTaskGC();

            _GCCollectExecuteTimer = 0.0f;
        }

        private void uuaProcess(float timeSec)
        {
            if (_isActiveUUA)
            {
                return;
            }

            _uuaExecuteTimer += Time.deltaTime;
            if (_uuaExecuteTimer < timeSec)
            {
                return;
            }

            _uuaExecuteTimer = 0.0f;

            // Set before the background unload starts and cleared only by its completion callback,
            // which keeps unloads from overlapping.
            _isActiveUUA = true;
            ResourceUtility
                .SafeUnloadUnusedAssets()
                .AsStartBG(
                    "SafeUnloadUnusedAssets",
                    _ =>
                    {
                        return _isActiveUUA = false;
                    });
        }

        // Update is called once per frame
        void Update()
        {
            // project setting GC ---
            var gcExeTimeSec = _systemSetting.GCCollectExecuteTimeSec;
            if (0.0f < gcExeTimeSec)
            {
                gcProcess(gcExeTimeSec);
            }
            // --------------------------------------

            if (false == m_IsStopAutoClean)
            {
                // project setting UnloadUnusedAssets ---
                var uuaExeTimeSec = _systemSetting.UUAExecuteTimeSec;
                // While auto clean is stopped this timer is not advanced either, so it resumes
                // from where it stopped.
                if (0.0f < uuaExeTimeSec)
                {
                    uuaProcess(uuaExeTimeSec);
                }
                // --------------------------------------
            }

            // Executed MainThread
            if (Singleton<JobManager>.IsInstance)
            {
                // Only managers that already exist are pumped here; unlike the purchase manager
                // below, these are never created by this loop.
                Singleton<JobManager>.Instance.Update();
            }

            // Security
            if (Singleton<SecurityManager>.IsInstance)
            {
                Singleton<SecurityManager>.Instance.Update();
            }

            APICallInterface.Update();

            Singleton<InAppPurchaseManager>.GetInstance(forceCreate: true).Update();
        }
    }
}
