/*
 * Shows the BP gain on the result screen. StartCountUp stores the stage change and starts a
 * coroutine that writes the start and gained values, animates the total and, after two seconds,
 * shows a stage up or down message when the stage changed. OnSkip can cut that window short and
 * show the message as a button dialog instead. IsEnd turns true once the count and any message are
 * done, and Init must run first to find the texts, the NumberAnim and the parent used for the
 * voice request.
 */
using Zenlavan;
using AppDebug;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	// リザルトBP表示のメイン.
	public class ResultBPCtrl : MonoBehaviour
	{
		// 親オブジェクト.
		private BattleIndividualResult m_IndividualResult;
		// 数値アニメーション
		private NumberAnim m_NowBPAnim;
		// 数値記述
		private Text m_NumText;
		// 獲得数値記述
		private Text m_GetNumText;
		// ステージ変動情報
		private int m_BeforeStg;
		private int m_AfterStg;
		private bool m_IsFirstStgUp;
		// カウント開始フラグ
		private bool m_IsStart = false;
		// 終了フラグ
		private bool m_IsEnd = false;

		// BP終了
		public bool IsEnd{ get { return m_IsEnd; } }

		// 初期化
		public void Init( BattleIndividualResult parent )
		{
			m_IndividualResult = parent;

			// NumberAnimコンポーネント作成
			Transform tf = this.transform.FindChild("Num/Text_Point_Num");
			if ( tf )
			{
				m_NumText = tf.GetComponent<Text>();
				m_NowBPAnim = tf.gameObject.AddComponent<NumberAnim>();
			}

			// テキストオブジェクト取得
			tf =this.transform.FindChild("Get_Num/Text_Point_Num");
			if ( tf )
			{
				m_GetNumText = tf.GetComponent<Text>();
			}
		}

		// カウントアップスタート.
		public void StartCountUp( int st, int getNum, int beforeStg, int afterStg, bool isFirstStgUp )
		{
			m_BeforeStg = beforeStg;
			m_AfterStg = afterStg;
			m_IsFirstStgUp = isFirstStgUp;
			StartCoroutine(_StartCountUp( st, getNum ) );
		}

		// カウントアップスタートコルーチン
		private IEnumerator _StartCountUp( int st, int getNum )
		{
			int ed = st + getNum;

			m_NumText.text = st.ToString();
			// The custom format always shows a sign: 25 gives "+25", -10 gives "-10" and 0 gives
			// "+0".
			m_GetNumText.text = getNum.ToString("+#;-#;+0");
			m_NowBPAnim.StartAnim(st, ed, 0.5f, 0.5f, "{0}");
			m_IsStart = true;

			// m_IsStart is true only during this two-second wait, which is the only time OnSkip
			// acts.
			yield return new WaitForSeconds(2.0f);
			m_IsStart = false;

			// A before stage of 0, or an unchanged stage, shows no message; a rise also requests
			// the NH_0032 navigation voice.
			if ( m_BeforeStg != 0 && m_BeforeStg != m_AfterStg )
			{
				string massage = CreateStageChangeMsg();
				if ( m_BeforeStg < m_AfterStg )
				{
					m_IndividualResult.ReqNavVoice( "NH_0032" );
				}
				var cor = CmnDialogUtil.CreateMsgCoroutine( massage, ( dlg, cbType, cbprm ) =>
				{
					return null;
				});
				// The dialog coroutine is stepped here with its yields forwarded, so m_IsEnd is
				// set only after it finishes.
				while( cor.MoveNext() )
				{
					yield return cor.Current;
				}
			}
			m_IsEnd = true;
		}

		// オンスキップ
		public void OnSkip()
		{
			// Outside the count window a skip does nothing, so it cannot interrupt a message
			// dialog that is already running.
			if( ! m_IsStart ) return;
			m_IsStart = false;
			// コルーチン終了
			StopAllCoroutines();

			// 一気に表示
			if ( m_BeforeStg != 0 && m_BeforeStg != m_AfterStg )
			{
				string massage = CreateStageChangeMsg();
				if ( m_BeforeStg < m_AfterStg )
				{
					m_IndividualResult.ReqNavVoice( "NH_0032" );
				}
				// On this path, m_IsEnd waits for the dialog button's callback.
				CmnDialogUtil.CreateMsgButton( massage, ( dlg, cbType, cbprm ) =>
				{
					m_IsEnd = true;
					return null;
				}, true );
			}
			else
			{
				m_IsEnd = true;
			}
		}

		// ステージ変動メッセージ作成
		private string CreateStageChangeMsg()
		{
			string msg = string.Empty;
			string format;
			// A rise picks the first-time or the regular stage up text by m_IsFirstStgUp, and
			// anything else picks the stage down text; {0} receives the before stage and {1} the
			// after, for example 3 and 4, and a missing text yields an empty message.
			if ( m_BeforeStg < m_AfterStg )
			{
				// アップ
				if ( m_IsFirstStgUp )
				{
					format = Utility.GetText( 1600, "BattleResult_StageUpFirst" );
				}
				else
				{
					format = Utility.GetText( 1600, "BattleResult_StageUp" );
				}
			}
			else
			{
				// ダウン
				format = Utility.GetText( 1600, "BattleResult_StageDown" );
			}
			if ( string.IsNullOrEmpty( format ) == false )
			{
				msg = string.Format( format, m_BeforeStg, m_AfterStg );
			}
			return msg;
		}
	}
}
