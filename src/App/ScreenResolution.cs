/*
 * Keeps a single screen-resolution component. In Awake it records the first screen size seen in
 * the process, derives an aspect rectangle from it, picks a target frame rate and stores the
 * current size as the default. ScreenChange maps a spec to an entry of settings, scales that
 * entry's width by the aspect, applies the result with Screen.SetResolution and then waits in
 * stages. Requesting the same spec as last time returns a no-op. OffCamera disables every camera
 * it finds and OnCamera re-enables that same set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;

namespace App
{
    public class ScreenResolution : SingletonGO<ScreenResolution>
    {
        public const eSpecType DefaultSpec = eSpecType.qHD960;

        /// <summary>
        /// Static, so it is captured once per process: a later Awake keeps the first measured size,
        /// and the aspect does not follow sizes set by SetResolution.
        /// </summary>
        public static Vector2 start_screen_size;

        public Rect aspect;

        private int m_DefaultHeight;
        private int m_DefaultWidth;

        /// <summary>
        /// True from Awake until a resolution change completes. While it is true, _ScreenChange
        /// skips its first wait, so the first change after Awake starts at once.
        /// </summary>
        private bool isAwakeSet;
        /// <summary>
        /// Last spec requested, as an int, and -1 before any request. It is set even when the spec
        /// has no matching setting.
        /// </summary>
        private int current = -1;

        /// <summary>
        /// Indexed by the integer value of eSpecType, so the order here must follow the enum:
        /// FullHD picks 1920, qHD960 picks 960 and WQVGA_PLUS picks 427. Framerate is only logged.
        /// </summary>
        public List<Setting> settings = new List<Setting>()
        {
            new Setting() { width = 1920, framerate = 30, fullscreen = true },
            new Setting() { width = 1334, framerate = 30, fullscreen = true },
            new Setting() { width = 1280, framerate = 30, fullscreen = true },
            new Setting() { width = 1024, framerate = 30, fullscreen = true },
            new Setting() { width = 960, framerate = 30, fullscreen = true },
            new Setting() { width = 854, framerate = 30, fullscreen = true },
            new Setting() { width = 640, framerate = 30, fullscreen = true },
            new Setting() { width = 427, framerate = 30, fullscreen = true },
        };

        private List<Camera> offCameras = new List<Camera>();

        /// <summary>
        /// Seconds to wait: x before any change other than the first after Awake, y after setting
        /// the resolution, and z after yielding true.
        /// </summary>
        private Vector3 times = new Vector3(0.3f, 0.3f, 0.3f);

        public int GetDefaultHeight()
        {
            return m_DefaultHeight;
        }

        public int GetDefaultWidth()
        {
            return m_DefaultWidth;
        }

        private void SetDefaultResolusion()
        {
            m_DefaultHeight = Screen.height;
            m_DefaultWidth = Screen.width;
            AppDebug.Debug.Log("currentResolution:{0},{1}", m_DefaultWidth, m_DefaultHeight);
        }

        private void Awake()
        {
            isAwakeSet = true;

            if (start_screen_size == Vector2.zero)
            {
                start_screen_size = new Vector2(Screen.width, Screen.height);
            }

            aspect = calcScreenAspect(start_screen_size.x, start_screen_size.y);

            // A vSyncCount of 0 or 1 targets 60 fps; 2 or more targets 30.
            if (QualitySettings.vSyncCount <= 1)
            {
                Application.targetFrameRate = 60;
            }
            else
            {
                Application.targetFrameRate = 30;
            }

            AppDebug.Debug.Log("targetFrameRate = " + Application.targetFrameRate);

            SetDefaultResolusion();
        }

        public static Rect calcScreenAspect(float width, float height)
        {
            // The rectangle is one unit wide and height/width tall: 1920x1080 gives 0.5625, and
            // 1080x1920 gives about 1.778.
            float ratio = height / width;
            return new Rect(0f, 0f, 1f, ratio);
        }

        private void OffCamera()
        {
            offCameras.Clear();

            foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                AppDebug.DebugLog.PrintWarning(string.Empty, "camera continue @ {0}", cam.cullingMask);
                offCameras.Add(cam);
                cam.enabled = false;
            }
        }

        private void OnCamera()
        {
            foreach (Camera cam in offCameras)
            {
                cam.enabled = true;
            }
        }

        public EnhancedEnumerator ScreenChange(eSpecType spec)
        {
            if (current == (int)spec)
            {
                return CoroutineManager.NOP().AsEnhanced();
            }

            current = (int)spec;
            return _ScreenChange(current).AsEnhanced();
        }

        private IEnumerator _ScreenChange(int settingNo)
        {
            float time = times.x;

            if (!isAwakeSet)
            {
                while ((time -= Time.deltaTime) > 0f)
                {
                    yield return null;
                }
                yield return null;
            }

            // An out-of-range index logs a warning and ends without changing the resolution.
            if (settingNo >= settings.Count)
            {
                AppDebug.DebugLog.PrintWarning(string.Empty, "<color=#FFFF00>ScreenChange : unknown setting : {0},{1}</color>", settingNo, settings.Count);
                yield return new EndEnumerator(null);
                yield break;
            }

            Setting setting = settings[settingNo];
            setting.setToScreen();
            Screen.SetResolution(setting.towidth, setting.toheight, setting.fullscreen);

            AppDebug.DebugLog.Print(string.Empty, "<color=#FFFF00>ScreenChange Set: {0}\n{1}, {2}, {3}, {4}</color>",
                settingNo, setting.towidth, setting.toheight, setting.fullscreen, setting.framerate);

            time = times.y;
            while ((time -= Time.deltaTime) > 0f)
            {
                yield return null;
            }

            // Yields true after the new resolution is applied and the settle wait has passed,
            // before the final wait.
            yield return true;

            time = times.z;
            while ((time -= Time.deltaTime) > 0f)
            {
                yield return null;
            }

            isAwakeSet = false;
            yield return new EndEnumerator(null);
        }

        [Serializable]
        public class Setting
        {
            [NonSerialized]
            public int towidth;
            [NonSerialized]
            public int toheight;
            [NonSerialized]
            public Rect rect;

            public int width = 1280;
            public int framerate = 60;
            public bool fullscreen = true;

            public void setToScreen()
            {
                // Both sizes scale the setting's width because aspect.width is 1. Width 1280 with
                // ratio 0.5625 gives 1280x720; width 960 with ratio about 1.778 gives 960x1706
                // after truncation.
                rect = SingletonGO<ScreenResolution>.Instance.aspect;
                towidth = (int)(width * rect.width);
                toheight = (int)(width * rect.height);
            }
        }

        public enum checkGraphicPerformanceStep
        {
            None,
            Start,
            Stop,
        }

        public enum eSpecType
        {
            FullHD,
            iPhone6,
            HD720p,
            WSVGA,
            qHD960,
            FWVGA,
            HVGAW,
            WQVGA_PLUS,
        }
    }
}
