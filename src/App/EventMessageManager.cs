/*
 * Queues event messages in three MessageWork queues plus an award queue. Each Update drains up to
 * five items per queue into the on-screen message controllers and plays a sound for each message
 * shown. Texts are looked up by index in EventMessageParam, created once ResourceManager is
 * initialized. They are formatted with the names of the two characters given by id and an optional
 * string. A queue waits untouched while its controller instance is null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App;

namespace App
{
	public class EventMessageManager : LocalSystem<EventMessageManager>
	{
		/// <summary>
		/// Per-queue cap per frame; 12 queued messages take three frames (5, 5, 2).
		/// </summary>
		private const int MaxQueuePerFrame = 5;

		private LocalParamGetter<EventMessageParam> m_Resource;
		private bool m_IsSetup = false;

		void  Start ()
		{

		}
		
		void Update ()
		{
			WaitResourceSetup();
			UpdateMessage();
		}

		private void WaitResourceSetup()
		{
			if( m_IsSetup ) return;
			if( !ResourceManager.Instance.IsInitialized ) return;

			m_Resource = new LocalParamGetter<EventMessageParam>();
			m_IsSetup = true;
		}

		public class MessageWork
		{
			public string m_Index;
			/// <summary>
			/// -1 means no character; such ids are not looked up.
			/// </summary>
			public int m_ChrIdSelf = -1;
			public int m_ChrIdTarget = -1;
			public string m_Option;

		}

		private Queue<MessageWork> m_GlobalMessage = new Queue<MessageWork>();
		private Queue<MessageWork> m_ParsonalMessage = new Queue<MessageWork>();
		private Queue<MessageWork> m_NearClearMessage = new Queue<MessageWork>();
		private Queue<AwardInfo> m_AwardMessage = new Queue<AwardInfo>();

		/// <summary>
		/// The text's {0}, {1} and {2} receive the self name, target name and option. An unresolved
		/// one is null and formats as empty, while a {3} or higher placeholder makes string.Format
		/// throw FormatException.
		/// </summary>
		private string CreateMessage( MessageWork work )
		{
			// Before setup, this returns null, so items dequeued in that window are dropped.
			if( m_Resource == null ) return null;
			var message = m_Resource.Get( work.m_Index );
			
			if( message == null )
			{
				AppDebug.Debug.LogError( "Message Error : " + work.m_Index + ", not found");
				return null;
			}
			
			if( string.IsNullOrEmpty(message.message) )
			{
				AppDebug.Debug.LogError( "Message Error : " + work.m_Index + ", empty");
				return null;
			}
			
			string attacker = null;
			if( work.m_ChrIdSelf >= 0 )
			{
				var chr = CharacterManager.Instance.GetCharacter(work.m_ChrIdSelf);
				if( chr != null ) attacker = chr.ChrName;
			}
			
			string deffender = null;
			if( work.m_ChrIdTarget >= 0 )
			{
				var chr = CharacterManager.Instance.GetCharacter(work.m_ChrIdTarget);
				if( chr != null ) deffender = chr.ChrName;
			}
			
			string other = null;
			// An empty option becomes null, which formats the same as an empty string.
			if( !string.IsNullOrEmpty(work.m_Option) )
			{
				other = work.m_Option;
			}

			return string.Format(message.message,attacker,deffender,other);
		}

		public void AddGlobalMassage(string index, int selfId = -1, int targetId=-1, string option="")
		{
			AddMessage(m_GlobalMessage, index, selfId, targetId, option );
		}
		public void AddParsonalMessage(string index, int selfId = -1, int targetId=-1, string option="")
		{
			AddMessage(m_ParsonalMessage, index, selfId, targetId, option );
		}
		public void AddNearClearMessage(string index, int selfId = -1, int targetId=-1, string option="")
		{
			AddMessage(m_NearClearMessage, index, selfId, targetId, option );
		}

		public void AddAwardMessage(AwardInfo info)
		{
			m_AwardMessage.Enqueue( info );
		}
		
		//local-------------------------
		private void AddMessage(Queue<MessageWork> massageQueue, string index, int selfId, int targetId, string option)
		{
			massageQueue.Enqueue( new MessageWork(){
				m_Index = index,
				m_ChrIdSelf = selfId,
				m_ChrIdTarget = targetId,
				m_Option = option, 
			});
		}

		private void UpdateMessage()
		{
			var msgCtrl = SystemMessageCtrl.Instance;
			if( msgCtrl != null ){
				// Global and personal messages share one controller, and global ones are sent
				// first each frame.
				SendMessageCtrl( m_GlobalMessage, msgCtrl );
				SendMessageCtrl( m_ParsonalMessage, msgCtrl );
				SendAwardMessage( m_AwardMessage, msgCtrl );
			}

			var msgNearCtrl = NearClearMessageCtrl.Instance;
			if( msgNearCtrl != null ){
				SendNearClearMessage( m_NearClearMessage, msgNearCtrl );
			}
		}

		private void SendMessageCtrl(Queue<MessageWork> queue, SystemMessageCtrl msgCtrl)
		{
			// Items that fail to format still count toward the five-per-frame budget.
			for( int i=0; i<MaxQueuePerFrame && queue.Count>0; ++i )
			{
				var work = queue.Dequeue();
				var message = CreateMessage( work );
				if( message == null ) continue;
				msgCtrl.goMessage( message );
				SoundPlayer.SE( "SE_SYS_0013" );
			}
		}

		private void SendNearClearMessage(Queue<MessageWork> queue, NearClearMessageCtrl msgCtrl)
		{
			for( int i=0; i<MaxQueuePerFrame && queue.Count>0; ++i )
			{
				var work = queue.Dequeue();
				var message = CreateMessage( work );
				if( message == null ) continue;
				msgCtrl.SetMessage( message );
				// The near-clear controller gets its own sound effect, distinct from the one used
				// for system messages.
				SoundPlayer.SE( "SE_SYS_0014" );
			}
		}

		private void SendAwardMessage(Queue<AwardInfo> queue, SystemMessageCtrl msgCtrl)
		{
			for( int i=0; i<MaxQueuePerFrame && queue.Count>0; ++i )
			{
				var work = queue.Dequeue();
				// Award text is the AwardInfo name, used as-is without a lookup or formatting, and
				// a null name is skipped.
				var message = work.name;
				if( message == null ) continue;
				msgCtrl.goMessage( message );
				SoundPlayer.SE( "SE_SYS_0013" );
			}
		}
	}
}
