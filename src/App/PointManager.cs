/*
 * Keeps per-character points, data values and death counts keyed by character unique id, plus team
 * totals, and synchronizes them over Photon. Clients report changes with SendPointToMaster, the
 * master applies them in UpdatePointRPC, and the dictionaries reach the other clients through
 * OnPhotonSerializeView. At match end the master packs each character's values into
 * "point,data,death" strings, sends them to the others and notifies GameFlowManager.
 * GetRankingList then turns those strings into sorted, ranked entries. AddCharacter must run for
 * an id before updates for it are accepted.
 */
using AppDebug;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// Holds one character's parsed result; the constructor leaves rank and reason unset, and
    /// GetRankingList fills them in.
    /// </summary>
    public class ResultScoreInfo
    {
        //result score
        public int resultScore;

        //chip data
        public int chipData;

        //Death count
        public int deahtCount;

        /// <summary>
        /// Zero-based position after sorting; tied entries share the larger index of their group.
        /// </summary>
        public int rank;
        public RankReason reason;

        public ResultScoreInfo(int score, int cData, int death)
        {
            resultScore = score;
            chipData = cData;
            deahtCount = death;
        }
    }    

    /// <summary>
    /// キャラクター/座標/ポイントの構造体
    /// </summary>
    public class ChrPt
    {
        /// <summary>
        /// Snapshot of the leading character built by GetSelfRankAndTopInBattle; a single instance
        /// is reused and returned on each call.
        /// </summary>
        public CharacterCore    m_Chr       = null;
        public int              m_Point     = 0;
        public int              m_DataValue = 0;
        public int              m_DeathCnt  = 0;
    }

    /// <summary>
    /// ポイント管理クラス
    /// </summary>
    public class PointManager : LocalSystem<PointManager>, IPunObservable
    {
        private int             m_WinPoint;         //勝利するために必要なポイント
        private bool            m_bTeamMach;        //true:チーム戦 / false:個人戦
        /// <summary>
        /// The three per-character dictionaries share keys: AddCharacter inserts into all three
        /// together and UpdatePointRPC overwrites all three together.
        /// </summary>
        private Dictionary<int, int>     mPointDataDic   = new Dictionary<int, int>();
        private Dictionary<int, int>     mDataValueDic   = new Dictionary<int, int>();
        private Dictionary<int, int>     mDeathCntDic    = new Dictionary<int, int>();
        /// <summary>
        /// Written by SendResultPointRPC and SendResultScore, or replaced wholesale by
        /// SetResultPointRPC and SetResultPoint; unlike the other dictionaries it is not part of
        /// the serialized view.
        /// </summary>
        private Dictionary<int, string>  mResultDataDic  = new Dictionary<int,string>();       //リザルト画面表示用のデータ集合体
        private Dictionary<int, int>     mTeamPointDataDic = new Dictionary<int, int>();       //チームポイント管理用
        public bool             m_DispPoint;
        private ChrPt           m_TopChrPt      = new ChrPt();

        /// <summary>
        /// Every RPC sent from this class goes through it, so Start must have run before
        /// SendPointToMaster or the result sends are used online.
        /// </summary>
        private PhotonView      myPV;                   //自身のPhotonViewコンポーネント
        /// <summary>
        /// Zero-based; written by GetRankingList and GetSelfRankAndTopInBattle, whichever ran last.
        /// </summary>
        private int             m_MyRank = 0;           //ランキング順位

        /// <summary>
        /// 目標ポイントの取得プロパティ
        /// </summary>
        public int WinPoint
        {
            get { return m_WinPoint; }
        }
        
        /// <summary>
        /// ポイントデータのディクショナリ取得プロパティ
        /// </summary>
        public Dictionary<int, int> PointDataDic
        {
            get { return mPointDataDic; }
        }

        /// <summary>
        /// データ値のディクショナリプロパティ
        /// </summary>
        public Dictionary<int, int> DataValueDic
        {
            get { return mDataValueDic; }
        }

        /// <summary>
        /// 死亡回数のディクショナリプロパティ
        /// </summary>
        public Dictionary<int, int> DeathCntDic
        {
            get { return mDeathCntDic; }
        }

        /// <summary>
        /// リザルトデータのディクショナリプロパティ
        /// </summary>
        public Dictionary<int, string> ResultDataDic
        {
            get { return mResultDataDic; }
        }

        /// <summary>
        /// チーム戦のポイントデータプロパティ
        /// </summary>
        public Dictionary<int, int> TeamPointDataDic
        {
            get { return mTeamPointDataDic; }
        }

        /// <summary>
        /// チームマッチであるかどうかプロパティ
        /// </summary>
        public bool IsTeamMach
        {
            get { return m_bTeamMach; }
        }

        /// <summary>
        /// 自身の順位を取得するプロパティ
        /// </summary>
        public int MyRank
        {
            get { return m_MyRank; }
        }

        /// <summary>
        ///  スタート
        /// </summary>
        private void Start()
        {
            //自身のPhotonViewコンポーネントを取得する
            myPV = PhotonView.Get(this);
            // Team mode is read once here; AddCharacter and UpdatePointRPC rely on this value for
            // the rest of the match.
            m_bTeamMach = PUNUtil.IsTeamMach();
        }

        /// <summary>
        /// シリアル化
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Writer and reader must handle the four dictionaries in the same order. The reader
            // replaces its references with the received objects rather than merging into them.
            if(stream.isWriting){
                //ポイントデータをストリームに書き込む
                stream.SendNext(mPointDataDic);
                stream.SendNext(mDataValueDic);
                stream.SendNext(mDeathCntDic);
                stream.SendNext(mTeamPointDataDic);
            }else{
                //ポイントデータを取得する
                mPointDataDic       = (Dictionary<int, int>)stream.ReceiveNext();
                mDataValueDic       = (Dictionary<int, int>)stream.ReceiveNext();
                mDeathCntDic        = (Dictionary<int, int>)stream.ReceiveNext();
                mTeamPointDataDic   = (Dictionary<int, int>)stream.ReceiveNext();
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(int point)
        {
            LocalParamGetter<BattleParam> paramGetter = new LocalParamGetter<BattleParam>();
            if (paramGetter == null) { return; }

            // m_WinPoint is only set when the "cmn" BattleParam entry exists; otherwise it keeps
            // its previous value.
            BattleParam param = paramGetter.Get("cmn");
            if (param == null) { return; }

            m_WinPoint = point;
        }


        #region ポイント取得処理

        /// <summary>
        /// 動的ポイント取得
        /// </summary>
        /// <param name="id">キャラクターイメージID.</param>
        public int GetDynamicPoint(int id)
        {
            // Negative ids return 0 without logging, and unknown ids return 0 with a log, so
            // callers cannot tell a missing character from one with zero points.
            if(id < 0){return 0;}

            if(!mPointDataDic.ContainsKey(id)){
                Debug.Log("GetDynamicPoint not found : " + id);
                return 0;
            }

            return mPointDataDic[id];
        }

        /// <summary>
        /// データ値取得
        /// </summary>
        public int GetDataValue(int id)
        {
            if (!mDataValueDic.ContainsKey(id))
            {
                Debug.Log("GetDataValue not found : " + id);
                return 0;
            }

            return mDataValueDic[id];

        }

        /// <summary>
        /// 死亡回数取得
        /// </summary>
        public int GetDeathCnt(int id)
        {
            if (!mDeathCntDic.ContainsKey(id))
            {
                Debug.Log("GetDeathCnt not found : " + id);
                return 0;
            }

            return mDeathCntDic[id];
        }

        #endregion

        /// <summary>
        /// キャラクター追加
        /// </summary>
        /// <param name="id">キャラクターイメージID.</param>
        public void AddCharacter(int id, int initialPoint)
        {
            // In team mode each team's total is created at 0 when its first member is added; later
            // members do not reset it.
            if (IsTeamMach)
            {
                CharacterCore core = LocalSystem<CharacterManager>.Instance.GetCharacter(id);
                if (core != null && !mTeamPointDataDic.ContainsKey(core.TeamId))
                {
                    mTeamPointDataDic[core.TeamId] = 0;
                }
            }

            //個人のポイントを記録する
            mPointDataDic[id] = initialPoint;
            // Adding an id again resets its point to initialPoint and its data value and death
            // count to 0, while team totals are kept.
            mDataValueDic[id] = 0;
            mDeathCntDic[id]  = 0;
        }

        /// <summary>
        /// ポイント情報をマスター側へ送る
        /// </summary>
        /// <param name="id">キャラクターイメージID.</param>
        /// <param name="point">新しいポイント</param>
        public void SendPointToMaster(int id, int point, int dataValue, int death, bool isGuaranteed = false)
        {
            // Offline play calls the RPC body directly, so the same update path runs without a
            // network.
            if (PUNUtil.IsOnline())
            {
                myPV.RPC("UpdatePointRPC", PhotonTargets.MasterClient, id, point, dataValue, death, isGuaranteed);
            }
            else
            {
                UpdatePointRPC(id, point, dataValue, death, isGuaranteed);
            }
        }

        /// <summary>
        /// ポイントを更新するRPC関数
        /// </summary>
        /// <param name="isGuaranteed">もうポイント値がカウントされている場合</param>
        [PunRPC]
        public void UpdatePointRPC(int id, int point, int dataValue, int deathCnt, bool isGuaranteed)
        {
            // Updates for ids never passed to AddCharacter are dropped.
            if (!mPointDataDic.ContainsKey(id))
            {
                return;
            }

            if (IsTeamMach)
            {
                //チーム戦の場合はチームポイントに反映する
                int getPoint = point - GetDynamicPoint(id);
                if (!isGuaranteed)
                {
                    UpdateTeamPoint(id, getPoint);
                }
            }
            else
            {
                int getPoint = point - GetDynamicPoint(id);
                // Fires only on an increase that lands exactly one below WinPoint. Example: with
                // WinPoint 10, a rise from 8 to 9 broadcasts, but a drop from 10 to 9 does not.
                if (getPoint > 0 && point == m_WinPoint - 1)
                {
                    //近クリアしたプレイヤーがいることをブロードキャストする
                    myPV.RPC("InformNearClearPlayerRPC", PhotonTargets.All, id);
                }
            }

            // The team delta above was taken from this raw value, before the clamp to 0 below.
            mPointDataDic[id] = point;

            // ポイントが0以下になったら0にする
            if (mPointDataDic[id] < 0)
            {
                mPointDataDic[id] = 0;
            }

            mDataValueDic[id] = dataValue;
            mDeathCntDic[id]  = deathCnt;
        }


        /// <summary>
        /// 近クリアしたプレイヤーがいることをメッセージ表示する処理
        /// のRPC
        /// </summary>
        /// <param name="id">id.</param>
        [PunRPC]
        public void InformNearClearPlayerRPC(int id)
        {
            // Runs on every client because the RPC targets all; the message text gets WinPoint - 1
            // as its argument.
            LocalSystem<EventMessageManager>.Instance.AddNearClearMessage("btm_msg_nearClear_01", id, -1, (m_WinPoint - 1).ToString());

            //ここから、ナビボイスの再生
            CharacterCore core = LocalSystem<CharacterManager>.Instance.MainChrCore;
            if (core != null)
            {
                // Picks the voice by whether the near-clear id is this client's main character.
                if (id == core.UniqueId)
                {
                    //プレイヤーが近クリアした場合のナビボイス
                    LocalSystem<BattleNavVoiceManager>.Instance.ReqVoice(BattleNavVoice.PlayerReach);

                }
                else
                {
                    //NPCが近クリアした場合のナビボイス
                    LocalSystem<BattleNavVoiceManager>.Instance.ReqVoice(BattleNavVoice.EnemyReach);
                }
            }
        }



        /// <summary>
        /// チームポイントを獲得する
        /// (※チーム戦の場合のみ)
        /// </summary>
        /// <param name="id">キャラクターID.</param>
        /// <param name="getPoint">Get point.</param>
        private void UpdateTeamPoint(int id, int getPoint)
        {
            CharacterCore chr = LocalSystem<CharacterManager>.Instance.GetCharacter(id);

            // Uses Unity object truthiness, so a missing or destroyed character is skipped and the
            // team total is left as it was.
            if (chr)
            {
                if (mTeamPointDataDic.ContainsKey(chr.TeamId))
                {
                    mTeamPointDataDic[chr.TeamId] += getPoint;
                }
                else
                {
                    mTeamPointDataDic[chr.TeamId] = getPoint;
                }

                //チームポイントが０以下になったら０にする
                if (mTeamPointDataDic[chr.TeamId] < 0)
                {
                    mTeamPointDataDic[chr.TeamId] = 0;
                }

                Debug.Log("----teamId : " + chr.TeamId + "----point : " + mTeamPointDataDic[chr.TeamId] + "----");
            }
        }

        #region リザルト表示用データ送受信処理

        /// <summary>
        /// プレイヤーのリザルト表示用データを生成する
        /// </summary>
        public string CalcResultPoint()
        {
            // Returns an empty string when the main character's CharacterCore is not a Character;
            // otherwise the string format comes from its score controller.
            Character main = LocalSystem<CharacterManager>.Instance.MainCharacter.GetComponent<CharacterCore>() as Character;
            if (null != main)
            {
                return main.scoreCtrl.CalcResultPoint();
            }

            return string.Empty;
        }

        /// <summary>
        /// プレイヤーのリザルトデータをマスタへ送信する
        /// </summary>
        public void SendResultPointToMaster(int id, string data)
        {
            if (PUNUtil.IsOnline())
            {
                myPV.RPC("SendResultPointRPC", PhotonTargets.MasterClient, id, data);
            }
            else
            {
                SendResultPointRPC(id, data);
            }
        }

        /// <summary>
        /// プレイヤーのリザルトデータ送信のRPC処理
        /// ※マスタークライアントにて実行する
        /// </summary>
        [PunRPC]
        public void SendResultPointRPC(int id, string data)
        {
            // Overwrites any earlier entry for the same id.
            mResultDataDic[id] = data;
        }

        /// <summary>
        /// 収集したリザルトデータを全プレイヤーへ送信する
        /// ※マスタークライアントが実行する
        /// </summary>
        public void SetResultPointToOthers()
        {
            // Offline nothing is sent, since the local dictionary already holds the data.
            if (PUNUtil.IsOnline())
            {
                myPV.RPC("SetResultPointRPC", PhotonTargets.Others, mResultDataDic);
            }
        }

        /// <summary>
        /// リザルトデータ送信のRPC処理
        /// ※マスター以外で実行する
        /// </summary>
        /// <param name="result">Result.</param>
        [PunRPC]
        public void SetResultPointRPC(Dictionary<int, string> result)
        {
            // Replaces the whole dictionary, then tells GameFlowManager that the data has arrived.
            mResultDataDic = result;

            //データの受け取りが完了したことをシステムへ通知する
            LocalSystem<GameFlowManager>.Instance.ReceivedResultData();
        }

        /// <summary>
        /// 収集したリザルトデータを自身で認識する
        /// ※マスタークライアント限定
        /// </summary>
        public void SetResultPoint(Dictionary<int, string> result)
        {
            mResultDataDic = result;
        }

        /// <summary>
        /// マスターが総てのキャラについてのリザルトデータを生成して送信する
        /// </summary>
        public void SendResultScore()
        {
            // Rebuilt from scratch out of the master's own dictionaries, one entry per character
            // in CharacterManager. Add throws on a duplicate unique id.
            mResultDataDic.Clear();

            for (int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; ++i)
            {
                CharacterCore core = LocalSystem<CharacterManager>.Instance.Characters[i];
                int id    = core.UniqueId;
                int point = GetDynamicPoint(id);
                int data = GetDataValue(id);
                int cnt  = GetDeathCnt(id);

                // Format is "point,data,death". Example: point 5, data 12 and death 2 give
                // "5,12,2".
                System.Text.StringBuilder rData = new System.Text.StringBuilder(point.ToString());
                rData.Append(",");
                rData.Append(data);
                rData.Append(",");
                rData.Append(cnt);

                mResultDataDic.Add(id, rData.ToString());
            }

            //全員に収集したデータを送信する
            SetResultPointToOthers();

            //自身が受け取ったことをゲームフローシステムへ通知する
            LocalSystem<GameFlowManager>.Instance.ReceivedResultData();
        }

        /// <summary>
        /// ランキングリスト取得
        /// </summary>
        /// <returns>The ranking list.</returns>
        public List<KeyValuePair<int, ResultScoreInfo>> GetRankingList()
        {
            List<KeyValuePair<int, ResultScoreInfo>> ranking = new List<KeyValuePair<int, ResultScoreInfo>>();

            int point, cdata, death;
            foreach (KeyValuePair<int, string> pair in mResultDataDic)
            {
                // Arguments bind by position, so the first field (point) lands in cdata and the
                // second (data value) in point. The constructor below then stores the first field
                // as resultScore and the second as chipData.
                ResultDataSplit(pair.Value, out cdata, out point, out death);

                //ポイント保障
                if (cdata <= 0)
                {
                    // Raises a zero or negative first field to 1, so every resultScore is at least
                    // 1.
                    cdata = 1;
                }

                ResultScoreInfo scoreInfo = new ResultScoreInfo(cdata, point, death);
                KeyValuePair<int, ResultScoreInfo> rank = new KeyValuePair<int, ResultScoreInfo>(pair.Key, scoreInfo);
                ranking.Add(rank);
            }

            //ランキングデータが無い場合は返す
            if (ranking.Count == 0)
            {
                // An empty list skips sorting and ranking and leaves m_MyRank unchanged.
                return ranking;
            }

            //順位でならす
            ranking.Sort(
                delegate(KeyValuePair<int, ResultScoreInfo> info1, KeyValuePair<int, ResultScoreInfo> info2)
                {
                    // Sorts by resultScore descending, then death count ascending, then chipData
                    // descending. The winner of each comparison gets the reason that decided it,
                    // so an entry's final reason comes from the last comparison that touched it.
                    int resultScore1 = info1.Value.resultScore;
                    int resultScore2 = info2.Value.resultScore;

                    int chipdata1 = info1.Value.chipData;
                    int chipdata2 = info2.Value.chipData;

                    int death1 = info1.Value.deahtCount;
                    int death2 = info2.Value.deahtCount;

                    //ポイントが高い方を先行する
                    if (resultScore1 < resultScore2)
                    {
                        info2.Value.reason = RankReason.Chip;
                        return 1;
                    }
                    else if (resultScore1 > resultScore2)
                    {
                        info1.Value.reason = RankReason.Chip;
                        return -1;
                    }
                    //ポイントが同じ場合は死亡回数が最も少ない方を先行する
                    else
                    {
                        if (death1 > death2)
                        {
                            info2.Value.reason = RankReason.Death;
                            return 1;
                        }
                        else if (death1 < death2)
                        {
                            info1.Value.reason = RankReason.Death;
                            return -1;
                        }
                        //死亡回数が同じ場合はチップ数が高い方を先行する
                        else
                        {
                            if (chipdata1 < chipdata2)
                            {
                                info2.Value.reason = RankReason.CData;
                                return 1;
                            }
                            else if (chipdata1 > chipdata2)
                            {
                                info1.Value.reason = RankReason.CData;
	                                return -1;
                            }
                        }
                    }

                    return 0;
                }
            );

            // 降順だと小さいほうが1位になるので逆転させて設定
            int rankMax = ranking.Count - 1;
            // Ranks are assigned from the back so each entry can compare itself with the one after
            // it. Example: sorted scores 5, 3, 3 with equal chip and death counts give ranks 0, 2,
            // 2.
            ranking[rankMax].Value.rank = rankMax;
            // Default for when the main character is the last entry, which the loop below never
            // checks.
            m_MyRank = rankMax;

            for(int i = rankMax - 1; i >= 0; --i)
            {
                bool isTie = false;
                // A tie needs resultScore, chipData and death count all equal; the tied entry then
                // copies both rank and reason from its successor.
                if (ranking[i].Value.resultScore == ranking[i + 1].Value.resultScore)
                {
                    if (ranking[i].Value.chipData == ranking[i + 1].Value.chipData)
                    {
                        if (ranking[i].Value.deahtCount == ranking[i + 1].Value.deahtCount)
                        {
                            ranking[i].Value.rank = ranking[i + 1].Value.rank;
                   		 	ranking[i].Value.reason = ranking[i + 1].Value.reason;
                            isTie = true;
                        }
                    }
                }
                if (!isTie)
                {
                    ranking[i].Value.rank = i;
                }

                // Reads MainChrCore without a null check, so a main character must exist when
                // rankings are built.
                if (ranking[i].Key == LocalSystem<CharacterManager>.Instance.MainChrCore.UniqueId)
                {
                    m_MyRank = ranking[i].Value.rank;
                }
            }

            return ranking;
        }

        /// <summary>
        /// リザルトデータを分解する
        /// </summary>
        public void ResultDataSplit(string data, out int point, out int cdata, out int death)
        {
            // Expects at least three comma-separated integers. int.Parse throws on non-numeric
            // text, and a shorter string throws on indexing.
            string[] buf = data.Split(new char[] { ',' });
            point = int.Parse(buf[0]);
            cdata = int.Parse(buf[1]);
            death = int.Parse(buf[2]);
        }

        #endregion

        /// <summary>
        /// バトル状態のプレイヤーの内、自身よりも討伐ポイントが高いランキング順位数を取得(自身が一位だったら0)
        /// 同時にポイントの高いプレイヤー情報も取得
        /// </summary>
        public ChrPt GetSelfRankAndTopInBattle(out int selfRank, int chip, int deathCnt, int cData)
        {
            // Counts characters that exactly match the current top since it was last replaced; any
            // remaining tie makes the method return null.
            int equalCnt = 0;
            m_TopChrPt.m_Chr = null;
            // Starts at the entry count and drops by one for each entry the caller's values beat
            // and for each id without a live character. The caller's own entry compares equal and
            // does not count. Example: four entries where the caller beats two give selfRank 2 and
            // m_MyRank 1.
            selfRank = mPointDataDic.Count;

            foreach (KeyValuePair<int, int> par in mPointDataDic)
            {
                CharacterCore chr = LocalSystem<CharacterManager>.Instance.GetCharacter(par.Key);

                if (null == chr)
                {
                    selfRank = selfRank - 1;
                    continue;
                }

                int get_point = GetDynamicPoint(chr.UniqueId);
                int get_death = GetDeathCnt(chr.UniqueId);
                int get_data = GetDataValue(chr.UniqueId);

                // Beating means more points, or equal points and fewer deaths, or equal points and
                // deaths and a higher data value.
                if (chip > get_point)
                {
                    selfRank = selfRank - 1;
                }
                else if(chip == get_point)
                {
                    if (deathCnt < get_death)
                    {
                        selfRank = selfRank - 1;
                    }
                    else if (deathCnt == get_death)
                    {
                        if (cData > get_data)
                        {
                            selfRank = selfRank - 1;
                        }
                    }
                }

                //トップ情報の生成
                if (m_TopChrPt.m_Chr == null)
                {
                    //設定されていなかったら一位のキャラとして設定する
                    SetTopChrInfo(chr);
                }
                else if (m_TopChrPt.m_Point < get_point)
                {
                    // The top uses the same order as the self rank: most points, then fewest
                    // deaths, then highest data value.
                    SetTopChrInfo(chr);
                    equalCnt = 0;
                }
                else if (m_TopChrPt.m_Point == get_point)
                {
                    if (m_TopChrPt.m_DeathCnt > get_death)
                    {
                        SetTopChrInfo(chr);
                        equalCnt = 0;
                    }
                    else if (m_TopChrPt.m_DeathCnt == get_death)
                    {
                        if (m_TopChrPt.m_DataValue < get_data)
                        {
                            SetTopChrInfo(chr);
                            equalCnt = 0;
                        }
                        else if (m_TopChrPt.m_DataValue == get_data)
                        {
                            equalCnt++;
                        }
                    }
                }
            }

            // Clamped to at least 1, so m_MyRank below is never negative.
            if (selfRank <= 0)
            {
                selfRank = 1;
            }

            m_MyRank = selfRank - 1;

            if (equalCnt > 0)
            {
                // A shared first place returns null instead of naming one leader.
                return null;
            }

            return m_TopChrPt;
        }

        /// <summary>
        /// 指定キャラクターのランキング順位を取得する
        /// </summary>
        public int GetCharaRank(int id)
        {
            // Gives a one-based rank among CharacterManager's characters. It starts at the list
            // count and drops for each character the target beats under the same three-key order,
            // and null entries are skipped without lowering it. Example: with three characters, a
            // target that beats the other two gets rank 1.
            int point = GetDynamicPoint(id);
            int dataValue = GetDataValue(id);
            int deathCnt  = GetDeathCnt(id);

            List<CharacterCore> list = LocalSystem<CharacterManager>.Instance.Characters;
            int rank = list.Count;

            for (int i = 0; i < list.Count; ++i)
            {
                CharacterCore chr = list[i];
                if (null == chr) { continue; }

                if (point > GetDynamicPoint(chr.UniqueId))
                {
                    rank--;
                    continue;
                }
                else if (point == GetDynamicPoint(chr.UniqueId))
                {
                    if (deathCnt < GetDeathCnt(chr.UniqueId))
                    {
                        rank--;
                        continue;
                    }
                    else if (deathCnt == GetDeathCnt(chr.UniqueId))
                    {
                        if (dataValue > GetDataValue(chr.UniqueId))
                        {
                            rank--;
                            continue;
                        }
                    }
                }
            }

            if (rank <= 0)
            {
                rank = 1;
            }

            return rank;
        }

        /// <summary>
        /// 動的ポイントのランキングを設定する
        /// </summary>
        private void SetTopChrInfo(CharacterCore chr)
        {
            // Copies the int values, so the snapshot stays fixed until the next call.
            m_TopChrPt.m_Chr        = chr;
            m_TopChrPt.m_Point      = GetDynamicPoint(chr.UniqueId);
            m_TopChrPt.m_DataValue  = GetDataValue(chr.UniqueId);
            m_TopChrPt.m_DeathCnt   = GetDeathCnt(chr.UniqueId);
        }

        /// <summary>
        /// 近クリアしているプレイヤーがいるかどうかの判定処理
        /// </summary>
        /// <returns>The near clear player.</returns>
        public bool IsNearClearPlayer()
        {
            // True when any character's stored point equals WinPoint - 1; with WinPoint 10, a
            // character at 9 qualifies. Ids without data read as 0, so they qualify only when
            // WinPoint is 1.
            bool result = false;
            for (int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; ++i)
            {
                CharacterCore core = LocalSystem<CharacterManager>.Instance.Characters[i];
                int current        = GetDynamicPoint(core.UniqueId);

                //勝利条件の一歩手前のポイントを獲得したプレイヤーが居る場合
                if (current == m_WinPoint - 1)
                {
                    result = true;
                    break;
                }
            }

            return result;

        }
    }
}
