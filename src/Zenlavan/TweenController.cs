/*
 * Groups the UITweener components under this object by tweenGroup and starts, stops and queries
 * them. Awake collects and disables them all in longest-first order, so lookups by group hit the
 * tweener that ends last; StartTween attaches a finish callback to that one and replays the whole
 * group.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zenlavan
{
    public class TweenController : MonoBehaviour
    {
		protected List<UITweener> _listTween ;

		public bool StartTween(int groupNo, EventDelegate onFinished = null, bool force = false)
		{
			bool bSuccess = false ;
			if(null != onFinished)
			{
                UITweener tween = _listTween.Find((obj) => obj.tweenGroup == groupNo);
				if(null != tween)
				{
					// If that tweener is already running with the same callback, it is left
					// playing and counted as started unless force is set.
					if(!force && tween.enabled && null != tween.onFinished.Find((del) => del.Equals(onFinished)))
					{
                        return true;
					}
					tween.AddOnFinished(onFinished);
					bSuccess = true;
				}
			}
			else
			{
				bSuccess = true;
			}

			if(bSuccess)
			{
				// Reset so the return value says whether any tweener belonged to the group.
				bSuccess = false;
				_listTween.ForEach((obj) => {
                    if (obj.tweenGroup == groupNo)
                    {
                        obj.Play(true);
                        obj.ResetToBeginning();
                        bSuccess = true;
                    }
                    else
                    {
					    // Only tweeners in groups 0 to 2 are stopped when another group starts;
					    // other groups keep running.
					    switch(obj.tweenGroup)
					    {
					    case 0:
                        case 1:
                        case 2:
						    obj.enabled = false ;
						    break;
					    default :
						    break ;
					    }
                    }
				} ) ;
			}
			return bSuccess ;
		}

		public void StopTween()
		{
			_listTween.ForEach((obj) => {
				obj.enabled = false ;
			} ) ;
		}

        public T GetTweener<T>(string objName) where T : UITweener
        {
            T tween = _listTween.Find((obj) =>
            {
                if (obj is T && obj.name == objName)
                    return true;
                return false;
            }) as T;
            return tween;
        }
		void Awake()
		{
			_listTween = new List<UITweener>() ;
			_listTween.AddRange(gameObject.GetComponentsInChildren<UITweener>(true)) ;
			// Sorts by delay plus duration descending, e.g. 0.5+1.0 before 0.2+0.8.
			_listTween.Sort((a, b) => {
				if(a.delay + a.duration < b.delay + b.duration)
				{
					return 1 ;
				}
				else if(a.delay + a.duration > b.delay + b.duration)
				{
					return -1 ;
				}
				return 0 ;
			} ) ;
			_listTween.ForEach((obj) => {obj.enabled = false ;} ) ;
		}
		
		void Start ()
		{
		}
		
		void Update ()
		{
		}

		public bool CheckStartedTween(int groupNo)
		{
		    UITweener tween = _listTween.Find((obj) => obj.tweenGroup == groupNo);
			if(null == tween)
			{
				return false ;
			}
			return tween.enabled ;
		}
    }
}
