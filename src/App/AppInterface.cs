namespace App
{
    using Zenlavan;
    using Zenlavan.WebAPI;
    using App.Scene;
    using AppDebug;
    using SmartBeat;
    using System;

    using UberLogger;

    using UnityEngine;

    public class AppInterface
    {
        public static bool IsInitialized { get; protected set; }
        public static string LoadedLevelName { get; protected set; }

        public static void AppInitialize()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;

            // ロードされた現在のシーン名を保持しておく
            LoadedLevelName = VersionUtility.Application.loadedLevelName;

            UberLogger.Logger.SetupThread();

            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes"); // for .NET & Mono

            if (UnityEngine.Debug.isDebugBuild)
            {
                PluginInterface.ClearShowWhenLockedFlags();
            }

            var settings = Settings.SettingObject.GetInstance();
            var systemSetting = settings.SystemSetting;

            if (systemSetting.EnableUncaughtException)
            {
                PluginInterface.UncaughtException();
            }

            // setup main thread id after project setting GC(cleanup condition) setup

            var jobManager = JobManager.GetInstance(forceCreate: true);
            jobManager.SetupMainThreadId();

            // 例外発生時の挙動
            if (!string.IsNullOrEmpty(systemSetting.ExceptionSceneName))
            {
                ExceptionDelegateType redirect = ex =>
                {
                    VersionUtility.Application.LoadLevel(systemSetting.ExceptionSceneName);
                };

                CoroutineManager.ExceptionDelegate = redirect;
                SceneBase.ExceptionDelegate = redirect;
                UIManager.ExceptionDelegate = redirect;
            }

            // グループ化
            ResourceLoader.PackGroup = "Resource";

            if (!string.IsNullOrEmpty(settings.SystemSetting.SecurityErrorSceneName))
            {
                SecurityManager.GetInstance(forceCreate: true).SecurityErrorDelegate = secure =>
                {
                    VersionUtility.Application.LoadLevel(settings.SystemSetting.SecurityErrorSceneName);
                    return true;
                };
            }

            SetupWebAPI();

            setupNetwork();


#if UNITY_EDITOR
#else
            // SmartBeat
            SmartBeatBehaviour.Init();
#endif
            NotificationManager.GetInstance(forceCreate: true).ClearLocalNotifications();
            InAppPurchaseManager.GetInstance(forceCreate: true);


            SingletonGO<AppFrame>.GetInstance(forceCreate: true);
            SingletonGO<ScreenResolution>.GetInstance(forceCreate: true);
            SingletonGO<AppSoundManager>.GetInstance(forceCreate: true);

            // 依存関係が無いものたち
            SingletonGO<SaveDataManager>.GetInstance(forceCreate: true);
            SingletonGO<UserDataManager>.GetInstance(forceCreate: true);
            SingletonGO<ShareResManager>.GetInstance(forceCreate: true);
            SingletonGO<ConfigManager>.GetInstance(forceCreate: true);
            SingletonGO<LocalParamManager>.GetInstance(forceCreate: true);
            SingletonGO<PostEffectManager>.GetInstance(forceCreate: true);

            // 依存関係のあるものたち
            SingletonGO<AppMasterDataManager>.GetInstance(forceCreate: true);
            SingletonGO<UserProfileManager>.GetInstance(forceCreate: true);
            SingletonGO<AppNotificationManager>.GetInstance(forceCreate: true);
            SingletonGO<AppNotificationManager>.Instance.Initialize();

            SingletonGO<TutorialManager>.GetInstance(forceCreate: true);
            SingletonGO<AuthManager>.GetInstance(forceCreate: true);


            SingletonGO<TipsManager>.GetInstance(forceCreate: true);	
        }

        protected static void setupNetwork()
        {
            var certificateValidationManager = CertificateValidationManager.GetInstance(forceCreate: true);

            if ((Settings.SettingObject.GetInstance().Current.NetworkSetting.SSLCheckMode == Settings.EnvironmentSetting.Network_Setting.SSLCheckModeType.Disable)
                    && string.IsNullOrEmpty(Settings.Alias.CertificateTrustedThumbprintListURL))
            {
                certificateValidationManager.AddTrustedHostName("*");
            }

            certificateValidationManager.EnableCertificateValidation(enable: true);
        }

        public static bool Reboot()
        {
            if (string.IsNullOrEmpty(LoadedLevelName))
            {
                return false;
            }

            if (null != SingletonGO<UIManager>.Instance)
            {
                SingletonGO<UIManager>.GetInstance(forceCreate: true).Initialize();
            }

            if (MasterDataManager.Instance != null)
            {
                MasterDataManager.Instance.ClearMasterData(null);
            }

            VersionUtility.Application.LoadLevel(LoadedLevelName);
            return true;
        }
        public static void SetupWebAPI()
        {
            string os = string.Empty;
            string osVer = string.Empty;

            os = "android";
            osVer = "android";

            APIEnvironment.Initialize(
                appVerType: os,
                kpiPlatform: osVer,
                localeISO639: "jpn"
            );
        }

        public static void EntryBootScene()
        {
            SceneManager.GetInstance(forceCreate: true).EntryBootScene<Root, Boot>();
        }
    }
}
