using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;


namespace Zenlavan
{
	/// <summary>
	/// タスクマネージャー
	/// </summary>
	public class TaskManager
	{
		/// <summary>
		/// マネージャ用のロックオブジェクト.
		/// </summary>
		protected object	_lockObj	= new object ();
		
		/// <summary>
		/// タスクキュー.
		/// </summary>
		protected Queue < Task >	_taskQueue	= new Queue < Task >();
		
		/// <summary>
		/// タスククラス
		/// </summary>
		public class Task
		{
			/// <summary>
			/// コンプリートフラグ.
			/// </summary>
			volatile bool		_isCompleted;

			/// <summary>
			/// 完了通知コールバック.
			/// </summary>
			Action < Task >	_callBack;


			/// <summary>
			/// 処理完了のフラグ ( true = 完了 )
			/// </summary>
			public bool IsCompleted
			{
				get { return _isCompleted; }
				set { _isCompleted = value; }
			}


			/// <summary>
			/// 完了通知コールバック
			/// </summary>
			public Action < Task > CallBack
			{
				get { return _callBack; }
				protected set { _callBack = value; }
			}


			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public Task ( Action < Task > callback = null )
			{
				IsCompleted	= false;
				CallBack	= callback;
			}


			/// <summary>
			/// タスクの実処理 ( 継承して実装してください ).
			/// </summary>
			/// <returns>true = 完了 / false = リトライ</returns>
			public virtual bool Process ()
			{
				return true;
			}
		}


		/// <summary>
		/// タスクを実行し、完了ならフラグを立て、リトライならキューへ戻す.
		/// </summary>
		protected void callTaskProcess ( Task task )
		{
			bool		result	= true;

			try {
				// A thrown exception leaves result true, so the task is marked complete and never
				// retried; the callback is skipped in that case and the error is logged.
				result	= task.Process ();
				// The callback runs on every attempt, including ones that return false and are
				// queued again.
				if ( null != task.CallBack ) {
					task.CallBack ( task );
				}
			} catch ( Exception e ) {
				AppDebug.DebugLog.PrintErrorZenlavan( "Task {0} failed: {1}", task.GetType ().Name, e );
			}

			if ( result ) {
				Thread.Sleep ( 0 );
				task.IsCompleted	= true;
			} else {
				// リトライのためキューへ戻す
				lock ( _lockObj ) {
					_taskQueue.Enqueue ( task );
				}
			}
		}
		

		/// <summary>
		/// TaskManager の実行処理 ( 継承して実装してください ).
		/// タスクの処理は 1 個処理する.
		/// </summary>
		public virtual void TaskProcess ()
		{
			Task		task	= null;

			// キューの処理中チェック
			lock ( _lockObj ) {
				if ( 0 < _taskQueue.Count ) {
					task	= _taskQueue.Dequeue ();
				}
			}

			// 実行するタスクが無い場合
			if ( null == task ) {
				return;
			}

			// タスクの実行
			callTaskProcess ( task );
		}


		/// <summary>
		/// マネージャの実行結果待ち
		/// 重い処理をするタスクはメインスレッドを止めるので、
		/// 全ての使用場所で非同期に置き換えることが正しいので、
		/// この処理はバグ対策用なので一時的なものと認識しておく
		/// </summary>
		public bool WaitTaskCallback ( Action< Task > callback )
		{
			// The task completes even when the callback throws, so success is read from
			// whether the callback returned.
			bool		succeeded	= false;
			Task		task	= new Task ( t => { if ( null != callback ) { callback ( t ); } succeeded = true; } );
			if ( !AddTask ( task ) ) {
				return false;
			}
			// Spins until a worker runs the task; on the base TaskManager that needs another
			// thread calling TaskProcess, or this never returns.
			while ( !task.IsCompleted ) {
				Thread.Sleep ( 0 );
			}

			return succeeded;
		}


		/// <summary>
		/// 実行したいタスクをタスクキューに追加する.
		/// </summary>
		/// <param name="task">マネージャに登録するタスク.</param>
		public virtual bool AddTask ( Task task )
		{
			lock ( _lockObj ) {
				_taskQueue.Enqueue ( task );
			}

			return true;
		}
	}
	
	
	
	/// <summary>
	/// 複数の Task をキューに入れ、別スレで 1 個づつ処理をする.
	///  Task 1 - ┐
	///  Task 2 -  |-- Exec Thread
	///  Task 3 -  |
	///  Task 4 - ―
	/// </summary>
	public class ThreadManager : TaskManager
	{
		/// <summary>
		/// 実行スレッドのハンドラ.
		/// </summary>
		protected Thread				_thread;

		/// <summary>
		/// スレッドをクローズするフラグ.
		/// </summary>
		protected volatile bool			_quitThread;

		/// <summary>
		/// 実行スレッドがタスクキューの完了を検知して、いったん処理が終わったスレを止める用.
		/// </summary>
		protected ManualResetEvent		_event;



		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ThreadManager ()
		{
			_event = new ManualResetEvent ( false );
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		~ThreadManager ()
		{
			EndThread ();
		}


		/// <summary>
		/// この関数を呼び出したスレッドが、管理しているスレッドか判定する
		/// </summary>
		public bool IsCurrentWorkerThread ()
		{
			lock ( _lockObj ) {
				// スレッドが無いなら
				if ( null == _thread ) {
					return false;
				}
				return ( Thread.CurrentThread.ManagedThreadId == _thread.ManagedThreadId );
			}
		}
		
		
		/// <summary>
		/// 管理スレッドを起動する.
		/// </summary>
		public void StartThread ()
		{
			bool	startRequest	= false;
			lock ( _lockObj ) {
				if ( null == _thread ) {
					_quitThread = false;
					// The thread is created under the lock but started outside it, so
					// threadProcess can take the same lock right away.
					_thread		= new Thread ( new ThreadStart ( threadProcess ) );
					startRequest	= true;
				} else {
					startRequest	= false;
				}
			}
			
			// スレッドの起動
			if ( startRequest ) {
				_thread.Start ();
			}
		}
		
		/// <summary>
		/// 管理スレッドを終了する.
		/// </summary>
		public void EndThread ()
		{
			bool	quitRequest	= false;
			lock ( _lockObj ) {
				if ( null != _thread ) {
					_quitThread	= true;
					// Setting the event wakes a worker blocked in WaitOne so it can see
					// _quitThread and exit.
					_event.Set ();

					// スレッド終了要求の準備
					quitRequest	= true;
				} else {
					quitRequest	= false;
				}
			}

			// スレッドの終了を待つ
			if ( quitRequest ) {
				// Join runs outside the lock because the worker takes the same lock each loop;
				// joining under it would deadlock.
				_thread.Join ();
				_thread		= null;
			}
		}


        /// <summary>
        /// マネージャのスレッド処理
        /// </summary>
        protected void threadProcess ()
        {
            for (; ; ) {
				// スレッド終了指示があるか
				if ( _quitThread ) {
					break;
				}

				Thread.Sleep ( 0 );

				Task		task	= null;

				// キューの処理中チェック
				lock ( _lockObj ) {
					if ( 0 < _taskQueue.Count ) {
						task	= _taskQueue.Dequeue ();
					} else {
						// タスクが無い場合はスレッドを止める
						if ( !_quitThread ) {
							_event.Reset ();
						}
					}
				}

				if ( null == task ) {
					_event.WaitOne ();
					continue;
				}

				callTaskProcess ( task );
            }
        }


		/// <summary>
		/// 実行したいタスクをタスクキューに追加する.
		/// </summary>
		/// <param name="task">マネージャに登録するタスク.</param>
		public override bool AddTask ( Task task )
		{
			lock ( _lockObj ) {
				// スレッドが存在しない場合は何もしない
				if ( null == _thread ) {
					return false;
				}

				// リストの登録
				_taskQueue.Enqueue ( task );
				
				// リストが出来たらイベント発生
				_event.Set ();
			}
			
			return true;
		}


		/// <summary>
		/// マネージャが処理して良いキューサイズを取得
		/// </summary>
		public int GetTaskCount ()
		{
			lock ( _lockObj ) {
				return _taskQueue.Count;
			}
		}


		/// <summary>
		/// ウェブ処理用にビルトインのスレッドプールを使用したタスク処理
		/// </summary>
		public static bool AddThreadPoolTask ( Task task )
		{
			bool		result	= ThreadPool.QueueUserWorkItem ( delegate ( object argument ) {
					Task		poolTask	= ( Task )argument;
					for (; ; ) {
						// Retries on the pool thread until Process returns true; a task that never
						// does keeps that pool thread busy.
						if ( poolTask.Process () ) {
							break;
						}

						Thread.Sleep ( 0 );
					}

					if ( null != poolTask.CallBack ) {
						poolTask.CallBack ( poolTask );
					}

					Thread.Sleep ( 0 );
					
					// The callback runs before IsCompleted is set, so a waiter sees completion
					// only after the callback finishes.
					poolTask.IsCompleted = true;

					return;
				}
				, task );

			return result;
		}

		/// <summary>
		/// ウェブ処理用にビルトインのスレッドプールを使用した
		/// 複数個のタスク処理
		/// </summary>
		public static bool AddThreadPoolTask ( Task[] tasks )
		{
			bool		result	= true;

			// タスク分回す
			foreach ( Task task in tasks ) {

				// NULL はスキップ
				if ( null == task ) {
					continue;
				}

				// スレッドプールのタスクマネージャを実行
				if ( !AddThreadPoolTask ( task ) ) {
					result	= false;
				}
			}


			return result;
		}
	}



}
