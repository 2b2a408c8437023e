/*
 * Registers objects that implement ISecureBase through weak references and has worker threads call
 * UpdateSecurity on them when they fall due. Update adds up frame time and steps one pass at a
 * time. Each pass resizes the worker pool, walks a cursor that persists across passes, and deals
 * the due entries to the workers. It then waits a frame at a time until every worker task is done
 * and sends failures to SecurityErrorDelegate. Entries whose object has been collected, and
 * failures the delegate does not accept, are removed. Access to _list is locked because
 * registration can happen while a pass is running.
 */
using Zenlavan;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan
{
	public class SecurityManager : Singleton<SecurityManager>
	{

		/// <summary>
		/// The weak reference lets a registered object be collected. ExecTimeSec is the interval
		/// between checks, and CurrentTimeSec is the time accumulated since the last check.
		/// </summary>
		class SecureData
		{
			public SecureData( object secure, float execTimeSec, float currentTimeSec )
			{
				this.Reference = new WeakReference( secure );
				this.ExecTimeSec = execTimeSec;
				this.CurrentTimeSec = currentTimeSec;
			}
			public WeakReference Reference { get; protected set; }
			public float ExecTimeSec { get; protected set; }
			public float CurrentTimeSec { get; set; }
		}

		class CheckDataTask : TaskManager.Task
		{
			/// <summary>
			/// ErrorList is created once and cleared on each Setup, so one task object is reused on
			/// every pass.
			/// </summary>
			public CheckDataTask( Action<CheckDataTask> callback ) : base( task => { callback( (CheckDataTask)task ); } ) { ErrorList = new LinkedList<SecureData>(); }
			public LinkedList<CheckData> List { get; set; }
			public LinkedList<SecureData> ErrorList { get; set; }
			public void Setup( LinkedList<CheckData> list )
			{
				ErrorList.Clear();
				// An empty list marks the task complete, so SetupTask does not queue it and the
				// wait loop does not block on it.
				if ( 0 < list.Count )
				{
					IsCompleted = false;
					List = list;
				}
				else
				{
					IsCompleted = true;
				}
			}
		}

		class CheckData
		{
			public CheckData( SecureData secure, ISecureBase secureBase ) { this.SecureData = secure; this.SecureBase = secureBase; }
			public SecureData SecureData { get; protected set; }
			public ISecureBase SecureBase { get; protected set; }
		}

		class ThreadData
		{
			public ThreadData()
			{
				this.CheckList = new LinkedList<CheckData>();
				this.ThreadManager = new ThreadManager();
				this.ThreadManager.StartThread();

				// This runs on the worker thread and records each entry whose UpdateSecurity
				// returns false.
				this.CheckDataTask = new CheckDataTask( t =>
				{
					foreach ( var check in t.List )
					{
						var security = check.SecureBase;
						if ( security.UpdateSecurity() ) { continue; }
						t.ErrorList.AddLast( check.SecureData );
					}
				} );
			}
			public ThreadManager ThreadManager { get; private set; }
			public LinkedList<CheckData> CheckList { get; private set; }
			public CheckDataTask CheckDataTask { get; private set; }
			public bool IsTaskCompleted { get { return CheckDataTask.IsCompleted; } }
			public void EndThread()
			{
				ThreadManager.EndThread();
			}
			public void ClearList()
			{
				CheckList.Clear();
			}
			public void AddList( CheckData data )
			{
				CheckList.AddLast( data );
			}
			public void SetupTask()
			{
				CheckDataTask.Setup( CheckList );
				if ( !CheckDataTask.IsCompleted ) { ThreadManager.AddTask( CheckDataTask ); }
			}
		}

		LinkedList<SecureData> _list = new LinkedList<SecureData>();
		/// <summary>
		/// The cursor into _list persists between passes, so each pass resumes where the previous
		/// one stopped.
		/// </summary>
		LinkedListNode<SecureData> _node;

		EnhancedEnumerator _updateSecurityEnumerator;
		float _updateSecurityDeltaTime;

		List<ThreadData> _threadDataList = new List<ThreadData>();
		int _activeThreadSize;

		public delegate bool SecurityErrorDelegateType( object secure );
		public SecurityErrorDelegateType SecurityErrorDelegate { get; set; }

		protected float _securityRoundTimeSec = 1f;
		public float SecurityRoundTimeSec { get { return _securityRoundTimeSec; } set { _securityRoundTimeSec = value; } }
		int _threadSize = 2;
		public int ThreadSize { get { return _threadSize; } set { _threadSize = value; } }
		public int ActiveThreadSize { get { return _activeThreadSize; } }

		System.Random _random = new System.Random();

		public SecurityManager()
		{
		}

		public void ClearSecurity()
		{
			// Resetting the cursor makes the next pass start at the first entry.
			lock ( _list ) { _list.Clear(); }
			_node = null;
		}

		public void AddSecurity( ISecureBase secure, float execTimeSec = 2f )
		{
			if ( secure == null ) { return; }
			double random;
			lock ( _random ) { random = _random.NextDouble(); }
			// The random start staggers first checks; for example, execTimeSec 2 with random 0.25
			// starts at 0.5 and is due after 1.5 more seconds.
			lock ( _list ) { _list.AddLast( new SecureData( secure, execTimeSec, (float)( execTimeSec * random ) ) ); }
		}

		/// <summary>
		/// This is a forced pass: timers are ignored, and every entry from the cursor to the end of
		/// the list is sent for checking.
		/// </summary>
		public EnhancedEnumerator UpdateSecurity() { return UpdateSecurityIn( true, 0f ); }

		protected EnhancedEnumerator UpdateSecurityIn( bool force, float deltaTime ) { return _UpdateSecurityIn( force, deltaTime ).AsEnhanced(); }
		IEnumerator _UpdateSecurityIn( bool force, float deltaTime )
		{
			if ( _list.Count == 0 ) { yield break; }

			LinkedList<SecureData> deleteList = null;

			var threadSize = _threadSize;
			// A negative ThreadSize is treated as zero workers.
			if ( 0 > threadSize ) { threadSize = 0; }

			while ( _activeThreadSize < threadSize )
			{
				if ( _activeThreadSize >= _threadDataList.Count ) { _threadDataList.Add( new ThreadData() ); }
				else { _threadDataList[_activeThreadSize] = new ThreadData(); }
				_activeThreadSize++;
			}
			while ( _activeThreadSize > threadSize )
			{
				// Surplus workers have their thread ended, and their slot is nulled.
				_threadDataList[--_activeThreadSize].EndThread();
				_threadDataList[_activeThreadSize] = null;
			}

			for ( int i = 0; i < _activeThreadSize; i++ )
			{
				_threadDataList[i].ClearList();
			}

			if ( _activeThreadSize == 0 ) { yield break; }

			int count;
			// This is the number of entries to visit; for example, a 1 s round, 0.05 s delta and
			// 100 entries give 5 + 1 = 6. A forced pass, or a round time of zero or less, gives 0,
			// which walks until the list ends.
			lock ( _list ) { count = 0f < this.SecurityRoundTimeSec && !force ? (int)( this.SecurityRoundTimeSec * deltaTime * _list.Count ) + 1 : 0; }
			bool forceLoop = false;
			for ( int i = 0; i < count || ( count == 0 || forceLoop ); i++ )
			{
				forceLoop = false;
				lock ( _list )
				{
					if ( _node == null ) { _node = _list.First; }
					else { _node = _node.Next; }
				}
				// At the end of the list the cursor is null, so the next pass restarts from First.
				if ( _node == null ) { break; }

				SecureData sec = _node.Value;
				ISecureBase secure = sec.Reference.Target as ISecureBase;
				if ( secure == null )
				{
					if ( deleteList == null ) { deleteList = new LinkedList<SecureData>(); }
					deleteList.AddLast( sec );
					// A collected entry sets forceLoop, so the pass takes another step even after
					// reaching count.
					forceLoop = true;
					continue;
				}
				if ( !force )
				{
					sec.CurrentTimeSec += deltaTime;
					// In a timed pass, entries that are not yet due only accumulate time and are
					// skipped.
					if ( sec.CurrentTimeSec < sec.ExecTimeSec ) { continue; }
				}

				sec.CurrentTimeSec = 0f;
				// Entries are dealt round-robin; with 2 workers, steps 0, 2 and 4 go to the first
				// one.
				_threadDataList[i % _activeThreadSize].AddList( new CheckData( sec, secure ) );
				yield return new CriticalEnumerator();
			}

			for ( int i = 0; i < _activeThreadSize; i++ )
			{
				_threadDataList[i].SetupTask();
			}

			bool loop = true;
			while ( loop )
			{
				loop = false;
				for ( int i = 0; i < _activeThreadSize; i++ )
				{
					// A frame is yielded while any worker's task is still running.
					if ( _threadDataList[i].IsTaskCompleted ) { continue; }
					loop = true;
				}
				if ( loop ) { yield return null; }
			}

			for ( int i = 0; i < _activeThreadSize; i++ )
			{
				foreach ( var sec in _threadDataList[i].CheckDataTask.ErrorList )
				{
					// When the delegate returns true the entry is kept; otherwise it is queued for
					// removal.
					if ( SecurityErrorDelegate( sec.Reference.Target ) ) { continue; }

					if ( deleteList == null ) { deleteList = new LinkedList<SecureData>(); }
					deleteList.AddLast( sec );
				}
			}

			if ( deleteList != null )
			{
				lock ( _list )
				{
					foreach ( var secData in deleteList )
					{
						_list.Remove( secData );
					}
				}
			}
		}

		public override void Update()
		{
			base.Update();

			_updateSecurityDeltaTime += Time.deltaTime;
			// A new pass receives all time accumulated since the previous pass started, including
			// the frames spent running it.
			if ( _updateSecurityEnumerator == null ) { _updateSecurityEnumerator = UpdateSecurityIn( false, _updateSecurityDeltaTime ); _updateSecurityDeltaTime = 0f; }
			// The pass advances one step per frame and is dropped when it finishes.
			if ( _updateSecurityEnumerator.MoveNext() ) { return; }
			_updateSecurityEnumerator = null;
		}

	}
}
