/*
 * Queues point, item, damage and recovery notices and hands them to ShowPointCtrl at a limited
 * rate. Nothing is shown until ResourceManager reports initialization. After that, each frame
 * dequeues up to five entries, formats each with its EventMessageParam text according to the
 * message type, and passes it on. Entries queued before setup, or while ShowPointCtrl is absent,
 * wait in the queue.
 */
using System.Collections;
using System.Collections.Generic;
using AppDebug;

namespace App
{
    /// <summary>
    /// ポイントメッセージマネージャー
    /// </summary>
    public class PointMessageManager : LocalSystem<PointMessageManager>
    {

        /// <summary>
        /// マッセージワーククラス
        /// </summary>
        public class MessageWork
        {
            /// <summary>
            /// Key for the EventMessageParam lookup; m_ItemName and m_Point are the format
            /// arguments.
            /// </summary>
            public string m_Index;
            public int m_Point;
            public ShowPointCtrl.MsgType m_MsgType;
            public string m_ItemName;
        }

        //１フレームごとの処理上限
        private const int MaxQueuePerFrame = 5;

        //リソース格納変数
        private LocalParamGetter<EventMessageParam> m_Resource;
        // WaitResourceSetUp が完了したか.
        private bool m_IsSetup = false;

        //メッセージのキュー管理
        private Queue<MessageWork> m_Message = new Queue<MessageWork>();
        #region Area> システム主要処理

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {

        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // Polled every frame until setup succeeds once; messages keep queueing meanwhile.
            WaitResourceSetup ();
            if (m_IsSetup)
            {
                UpdateMessage ();
            }
        }

        /// <summary>
        /// リソースの準備完了を待つ
        /// </summary>
        void WaitResourceSetup()
        {
            // Returns early once setup is done, so the param getter is created only once.
            if ( m_IsSetup || !LocalSystem<ResourceManager>.Instance.IsInitialized )
                return;

            // システムの初期化が完了していれば リソースデータの取得ができるようになっている.
            m_Resource = new LocalParamGetter<EventMessageParam> ();
            m_IsSetup = true;
        }

        #endregion

        /// <summary>
        /// メッセージ生成
        /// </summary>
        /// <param name="work">Work.</param>
        private string CreateMessage(MessageWork work)
        {
            // A null result makes SendMessageCtrl skip the entry, which is already dequeued and so
            // is dropped.
            if (m_Resource == null) {
                return null;
            }

            //パラメータを取得
            EventMessageParam param = m_Resource.Get (work.m_Index);

            if (param == null) {
                Debug.LogError ("Message Error : " + work.m_Index + ", not found");
                return null;
            }

            if (string.IsNullOrEmpty (param.message)) {
                Debug.LogError ("Message Error : " + work.m_Index + ", empty");
                return null;
            }

            // Placeholders depend on the type: GetItem and AddDamage use {0} for the name and {1}
            // for the number, BimPowerUp uses only {0} for the name, and StatusRecover uses only
            // {0} for the number. Other types show the text unformatted.
            switch (work.m_MsgType) {
            case ShowPointCtrl.MsgType.GetItem:
            case ShowPointCtrl.MsgType.AddDamage:
                return string.Format (param.message, work.m_ItemName, work.m_Point);
            case ShowPointCtrl.MsgType.BimPowerUp:
                return string.Format (param.message, work.m_ItemName);
            case ShowPointCtrl.MsgType.StatusRecover:
                return string.Format (param.message, work.m_Point);
            default:
                return param.message;
            }
        }


        /// <summary>
        /// ポイントメッセージを追加する
        /// </summary>
        public void AddMassage(string index, int point, bool isChip)
        {
            // isChip true maps to MsgType.None and false to LostPoint; both fall to the
            // unformatted branch of CreateMessage.
            AddMessage (m_Message, index, null, point, isChip ? ShowPointCtrl.MsgType.None : ShowPointCtrl.MsgType.LostPoint);
        }


        /// <summary>
        /// 獲得アイテムメッセージ
        /// </summary>
        public void AddMassageItem(string index, string itemName, int num)
        {
            AddMessage(m_Message, index, itemName, num, ShowPointCtrl.MsgType.GetItem);
        }

        public void AddMassageStatusRecover(string index, int num)
        {
            // Passes an empty name because the StatusRecover format only uses the number.
            AddMessage(m_Message, index, string.Empty, num, ShowPointCtrl.MsgType.StatusRecover);
        }

        /// <summary>
        /// 通知メッセージ
        /// </summary>
        public void AddMassageBimPowerUp(string index, string bimName)
        {
            // Passes 0 as the number because BimPowerUp text only uses the name.
            AddMessage(m_Message, index, bimName, 0, ShowPointCtrl.MsgType.BimPowerUp);
        }

        /// <summary>
        /// ダメージメッセージ
        /// </summary>
        public void AddMassageAddDamage(string index, string enemyName, int damage)
        {
            AddMessage(m_Message, index, enemyName, damage, ShowPointCtrl.MsgType.AddDamage);
        }

        /// <summary>
        /// 下メッセージを追加する
        /// </summary>
        private void AddMessage(Queue<MessageWork> massageQueue,string index, string itemName ,int point, ShowPointCtrl.MsgType msgType)
        {
            massageQueue.Enqueue (
                new MessageWork () {
                    m_Index = index,
                    m_Point = point,
                    m_ItemName  = itemName,
                    m_MsgType = msgType
                }
            );
        }
        
        #region Area> メッセージ表示処理
        /// <summary>
        /// メッセージ更新
        /// </summary>
        private void UpdateMessage()
        {
            //表示処理を持っているインスタンスの取得
            ShowPointCtrl showPointCtrl = LocalSystem<ShowPointCtrl>.Instance;
            // Returning here keeps the queue intact until a ShowPointCtrl instance exists.
            if (showPointCtrl == null) {
                return;
            }

            SendMessageCtrl(m_Message, showPointCtrl);
        }

        /// <summary>
        ///１フレームごとにメッセージを取り出して、そのメッセージを表示させる
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="showPointCtrl"></param>
        private void SendMessageCtrl(Queue<MessageWork> queue, ShowPointCtrl showPointCtrl)
        {
            // At most five entries leave the queue per frame, including ones dropped for missing
            // text. Twelve queued entries clear over three frames: 5, 5, then 2.
            for (int i = 0; i < MaxQueuePerFrame; i++) {
                if (queue.Count <= 0) {
                    break;
                }

                //キューの一番先頭の情報を格納
                MessageWork work = queue.Dequeue ();

                //表示するメッセージを作る
                string message = CreateMessage(work);
                if (message == null) {
                    continue;
                }

                //メッセージを表示する
                showPointCtrl.ShowPointMessage(message, work.m_Point, work.m_MsgType);
            }
        }

        #endregion
    }
}
