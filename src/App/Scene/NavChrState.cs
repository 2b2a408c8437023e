namespace App.Scene
{
    // ナビキャラのアニメ状況分類
    public enum NavChrState
    {
        /// <summary>
        /// None is 0 and is the default value. The remaining members follow in declared order.
        /// </summary>
        None,           // 調整できていないリース間ではここ
        Think,          // 考え事
        Present,        // 案内
        Talk,           // フキダシトーク
        Thanks,         // 感謝
        Ojigi,          // お辞儀
        GoSales,        // 社長セールスに遷移
        NowSales,       // 社長セールス中
    }
}
