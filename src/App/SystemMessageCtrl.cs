/*
 * Queues center-screen system messages and shows them one at a time, and keeps a scrolling log of
 * all messages and timer notices. goMessage appends to the queue and prepends to the log. Update
 * hands the oldest queued message to the SimpleVisible component only when the center Animator is
 * back in its default state, so each message waits for the previous one to finish. goMessageTime
 * bypasses the queue and writes straight to the timer text and the log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    /// <summary>
    /// One queued message, together with the sequence number goMessage assigns to it.
    /// </summary>
    [System.Serializable]
    public class SystemMessageList
    {
        public int m_ID;
        public string m_messages;
    }
    public class SystemMessageCtrl : LocalSystem<SystemMessageCtrl>
    {
        public Text m_Text;
        public Text m_TimerText;
        public Text m_TextLog;
        public RectTransform m_LogRect;              // 残り時間のログ
        private int m_localID;
        private Animator m_Animator;
        public Animator m_TimerAnimator;

        public List<SystemMessageList> m_messageList;

        /// <summary>
        /// Must be set before goMessageTime is called with -1 or -2, since those values show it.
        /// </summary>
        public string customMessage;
        /// <summary>
        /// Start empties the serialized list, so entries set in the Inspector are never shown, and
        /// it restarts the id counter at 0.
        /// </summary>
        void Start()
        {
            // リストを初期化
            m_messageList.Clear();

            // メッセージを空にする
            if (null != m_Text)
            {
                m_Text.text = string.Empty;
            }
            if (null != m_TextLog)
            {
                m_TextLog.text = string.Empty;
            }
            // ID初期化
            m_localID = 0;

            // アニメータ取ってくる
            m_Animator = this.gameObject.GetComponent<Animator>();
        }
        //---------------------------------------------------------------------------------
        /// <summary>
        /// メッセージ送信
        /// </summary>
        public void goMessage(string message)
        {
            SystemMessageList m_list = new SystemMessageList();
            m_list.m_messages = message;
            m_list.m_ID = m_localID;
            m_localID++;
            m_messageList.Add(m_list);

            if (null != m_TextLog)
            {
                // The newest message goes on top of the log.
                m_TextLog.text = (message + "\n" + m_TextLog.text);
                // The log rect is sized to the text's preferred height minus 150; for example, a
                // preferred height of 400 gives 250.
                m_LogRect.sizeDelta = new Vector2(m_LogRect.sizeDelta.x, m_TextLog.preferredHeight - 150);
            }
        }

        /// <summary>
        /// メッセージ送信　時間送信
        /// </summary>
        public void goMessageTime(int time)
        {
            SystemMessageList m_list = new SystemMessageList();

            // Only 30, 60, -1 and -2 choose a message and a timer animation.
            if (time == 30)
            {
                m_list.m_messages = "残り時間 あと30秒です";
                m_TimerAnimator.Play("TimerMessage_mot");
            }
            else if (time == 60)
            {
                m_list.m_messages = "残り時間 あと1分です";
                m_TimerAnimator.Play("TimerMessage_mot");
            }
            else if (time == -1)
            {
                // オーバータイム
                m_list.m_messages = customMessage;
                m_TimerAnimator.Play("TimerMessage2_mot");
            }
            else if (time == -2)
            {
                m_list.m_messages = customMessage;
                m_TimerAnimator.Play("TimerMessage3_mot");
            }

            if (null != m_TextLog && null != m_TimerText)
            {
                m_TimerText.text = m_list.m_messages;
                m_TextLog.text = (m_list.m_messages + "\n" + m_TextLog.text);
                m_LogRect.sizeDelta = new Vector2(m_LogRect.sizeDelta.x, m_TextLog.preferredHeight - 150);
            }
        }

        //---------------------------------------------------------------------------------
        // 更新
        void Update()
        {
            if (m_messageList.Count == 0)
            {
                return;
            }

            // アニメーション確認
            if (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("CenterMessage_Def_mot"))
            {
                return;
            }

            // The message is still removed from the queue when m_Text is unassigned.
            if (null != m_Text)
            {
                // メッセージ送る
                m_Text.text = m_messageList[0].m_messages;

                // A preferred height under 50 selects the plain animations, and taller text
                // selects the destroy variants. The short variants are picked when more than one
                // message is queued.
                if (m_Text.preferredHeight < 50f)
                {
                    if (m_messageList.Count == 1)
                    {
                        this.gameObject.GetComponent<SimpleVisible>().AnmName = "CenterMessage_mot";
                    }
                    else
                    {
                        this.gameObject.GetComponent<SimpleVisible>().AnmName = "CenterMessage_short_mot";
                    }
                }
                else
                {
                    if (m_messageList.Count == 1)
                    {
                        this.gameObject.GetComponent<SimpleVisible>().AnmName = "CenterMessage_destroy_mot";
                    }
                    else
                    {
                        this.gameObject.GetComponent<SimpleVisible>().AnmName = "CenterMessage_destroy_short_mot";
                    }
                }
            }

            // メッセージ送る
            this.gameObject.GetComponent<SimpleVisible>().VisibleChange();

            // リストから削除する
            m_messageList.RemoveAt(0);
        }
    }
}
