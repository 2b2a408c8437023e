namespace App.WebAPI
{
    /// <summary>
    /// マルチ用の状態
    /// </summary>
    public enum eLockStatus
    {
        /// <summary>ロックされていない</summary>
        NONE,
        /// <summary>解錠中</summary>
        UNLOCK,
        /// <summary>システム施錠のみ</summary>
        SYSTEM_LOCK,
        /// <summary>ユーザー施錠込み</summary>
        USER_LOCK,
    }
}
