/*
 * Base for scene components that each register one instance per concrete type T in a static slot.
 * Awake registers the first component, and later duplicates remove themselves. OnDestroy empties
 * the slot so a later instance can take it. Instance stays null until some instance's Awake has
 * run.
 */
using UnityEngine;


namespace App
{
    public abstract class LocalSystem<T>
        : MonoBehaviour
        where T : LocalSystem<T>
    {
        /// <summary>
        /// Static fields are per closed generic type, so every T has its own slot.
        /// </summary>
        private static T instance = null;

        protected LocalSystem() {}

        public static T Instance
        {
            get{ return ( instance ); }
        }

        /// <summary>
        /// Subclasses that override Awake must call this base method, or the component is never
        /// registered.
        /// </summary>
        protected virtual void Awake()
        {
            this.CheckInstance();
        }

        /// <summary>
        /// Returns true when this component is, or has just become, the registered instance.
        /// Otherwise it destroys only this component, not its GameObject, and returns false.
        /// </summary>
        protected bool CheckInstance()
        {
            if( null == LocalSystem<T>.instance )
            {
                LocalSystem<T>.instance = (T)this;
                return ( true );
            }
            else
            if( LocalSystem<T>.Instance == this )
            {
                return ( true );
            }

            GameObject.Destroy( this );
            return ( false );
        }

        protected virtual void OnDestroy()
        {
            // Clears the slot only when this component holds it, so a destroyed duplicate leaves
            // the live instance's reference intact.
            if( LocalSystem<T>.instance == this )
            {
                LocalSystem<T>.instance = null;
            }
        }
    }
}
