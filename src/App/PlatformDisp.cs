using UnityEngine;

namespace App
{
    /// <summary>
    /// プラットフォーム別に表示するかしないを判定する
    /// </summary>
    public class PlatformDisp : MonoBehaviour
    {
        public enum Disp
        {
            All,
            Android,
            IPhone,
            Other,
        }

        [Tooltip("表示タイプ")]
        [SerializeField]
        private Disp m_Disp;
        [Tooltip("レビュー中は表示しない")]
        [SerializeField]
        private bool m_ReviewNotDisp;

        private void Awake()
        {
            bool isActive = false;

            switch (m_Disp)
            {
                case Disp.All:
                    isActive = true;
                    break;

                case Disp.Android:
#if !UNITY_EDITOR && UNITY_ANDROID
                    isActive = true;
#endif
                    break;

                case Disp.IPhone:
#if !UNITY_EDITOR && UNITY_IOS
                    isActive = true;
#endif
                    break;

                case Disp.Other:
#if !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IOS)
#else
                    isActive = true;
#endif
                    break;
            }

            if (m_ReviewNotDisp && Settings.Alias.IsReview)
            {
                isActive = false;
            }
            gameObject.SetActive(isActive);
        }
    }
}
