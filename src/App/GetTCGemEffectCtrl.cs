/*
 * Spawns a burst of pickup effects at a point and flies each one to a header UI icon. CreateEffect
 * (or the CheckPlay context menu) stores the position, type and count, then goGenerate creates one
 * start effect and m_CrateCount flying objects under this object, each driven by its own MovePoint
 * coroutine. Each coroutine scatters its object with decaying velocity, homes it onto the icon
 * that getMoveTarget finds, then shows the end effect there and destroys the object. Every
 * coroutine reads the shared m_getType and m_MoveTarget, so changing the type while objects are in
 * flight changes which ancestor they destroy.
 */
namespace App
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class GetTCGemEffectCtrl : MonoBehaviour
    {
        public enum GetEftType
        {
            TC, 
            Gem
        }

        public GetEftType m_getType;
        
        public GameObject m_StartEft;
        public GameObject m_GemEft;
        public GameObject m_TCEft;
        public GameObject m_EndEft;

        public Transform m_MoveTarget;

        public float m_movePow;
        public float m_movePowAdd;

        public float m_delTimer;

        /// <summary>
        /// Each flying object draws its starting X and Z velocity from this range and its starting
        /// upward Y velocity from m_Yrange.
        /// </summary>
        public Vector2 m_XZrange = new Vector2( -2.0f, 2.0f );
        public Vector2 m_Yrange = new Vector2( 2.0f, 5.0f );

        /// <summary>
        /// Each frame Xpow and Zpow are multiplied by this, so the sideways drift dies out, e.g.
        /// 2.0 → 1.6 → 1.28.
        /// </summary>
        public float m_AttenuationRate = 0.8f;
        /// <summary>
        /// Ypow loses this amount each frame while rising and falling, then gains half of it back
        /// each frame after the turn.
        /// </summary>
        public float m_AttenuationY = 0.95f;

        /// <summary>
        /// When Ypow drops below this value, the object switches from free scatter to steering
        /// toward the icon.
        /// </summary>
        public float m_returnY = -0.5f;

        public float m_rotPow = 0.5f;
        public float m_rotPowAdd = 5.0f;

        /// <summary>
        /// Default count, used when CheckCreate runs from the context menu.
        /// </summary>
        public int m_CrateCount = 10; 

        private SoundCtrl m_SoundCtrl = null;

        private void Awake()
        {
           // ReqSound depends on this component and returns a default value if it is absent.
           m_SoundCtrl = gameObject.AddComponent<SoundCtrl>();
        }

        [ContextMenu( "CheckPlay" )]
        public void CheckCreate()
        {
            CreateEffect( this.transform.position, m_getType, m_CrateCount);
        }

        public void CreateEffect( Vector3 pos , GetEftType type, int createCnt )
        {
            AppDebug.Debug.Log( "CreateEffect" );
            this.transform.position = pos;
            m_getType = type;
            m_CrateCount = createCnt;
            goGenerate();
        }

        public void goGenerate()
        {
            Vector3 startPos = Vector3.zero;
            // Effects start 2 units along negative z from this object.
            startPos = new Vector3(this.transform.position.x , this.transform.position.y ,this.transform.position.z - 2.0f );
            AppDebug.Debug.Log( startPos );
            GameObject StartInstance = null;
            if (m_getType == GetEftType.TC)
            {
                GameObject obj = Instantiate(m_StartEft, startPos, Quaternion.identity) as GameObject;
                StartInstance = obj;
            }
            else
            {
                GameObject obj = Instantiate(m_StartEft, startPos, Quaternion.identity) as GameObject;
                StartInstance = obj;
            }
            StartInstance.SetActive( true );
            StartInstance.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            // The start effect removes itself after one second, whatever happens to the flying
            // objects.
            Destroy( StartInstance, 1.0f );

            Transform moveTarget = null;
            for (int i = 0; i < m_CrateCount; ++i)
            {
                GameObject instance = null;
                if ( m_getType == GetEftType.TC )
                {
                    GameObject obj = Instantiate(m_TCEft, startPos, Quaternion.identity) as GameObject;
                    instance = obj;
                    // The moved transform is the "scale" child for TC but the "scale/model"
                    // grandchild for Gem. That depth is why MovePoint destroys trans.parent or
                    // trans.parent.parent to remove the whole spawned object.
                    moveTarget = instance.transform.Find("scale").gameObject.transform;
                }
                else
                {
                    GameObject obj = Instantiate(m_GemEft, startPos, Quaternion.identity) as GameObject;
                    instance = obj;
                    moveTarget = instance.transform.Find("scale/model").gameObject.transform;
                }

                moveTarget.rotation = new Quaternion(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360) );

                // parentを変更.
                instance.transform.parent = this.gameObject.transform;
                instance.SetActive(true );
                // Each object gets its own coroutine, started by name with the moved transform as
                // its only argument.
                StartCoroutine( "MovePoint", moveTarget );
            }
        }

        private void getMoveTarget()
        {
            if( m_getType == GetEftType.TC )
            {
                // The target is looked up again by hierarchy path each time a coroutine starts,
                // choosing the gold icon or the item icon by m_getType.
                m_MoveTarget = GameObject.Find("UI_Canvas_Header").gameObject.transform.Find("UI_Parts_Header/Window/Gold/Icon");
            }
            else
            {
                m_MoveTarget = GameObject.Find("UI_Canvas_Header").gameObject.transform.Find("UI_Parts_Header/Window/Item/BBallIcon");
            }
        }

        private IEnumerator MovePoint( Transform trans )
        {
            getMoveTarget();
            // With no icon found, only the passed transform's object is destroyed, and no end
            // effect is shown.
            if( m_MoveTarget == null )
            {
                Destroy( trans.gameObject );
                yield break;
            }

            // These are per-object copies, so each flight decays and speeds up on its own.
            // delTimer is the total time budget for both loops.
            float delTimer = m_delTimer;
            float rotPow = m_rotPow;
            float movePow = m_movePow;

            float Xpow = Random.Range( m_XZrange.x, m_XZrange.y );
            float Ypow = Random.Range( m_Yrange.x, m_Yrange.y );
            float Zpow = Random.Range( m_XZrange.x, m_XZrange.y );
            bool change = false;
            // The first loop stops when time runs out, when Ypow climbs back above zero after the
            // turn, or when the object comes within 0.3 of the icon.
            while( trans != null )
            {
                if( delTimer < 0.0f )
                {
                    break;
                }

                Xpow = Xpow * m_AttenuationRate;
                if( change == false )
                {
                    // Example with Ypow 3.0, step 0.95 and m_returnY -0.5: 3.0 → 2.05 → 1.1 → 0.15
                    // → -0.8, which turns on the fourth frame. It then gains 0.475 per frame,
                    // -0.325 and then 0.15, so the loop ends two frames later.
                    Ypow = Ypow - m_AttenuationY;
                    if( Ypow < m_returnY )
                    {
                        change = true;
                    }
                }
                else 
                {
                    Ypow = Ypow + ( m_AttenuationY * 0.5f );
                    if( Ypow > 0.0f )
                    {
                        break;
                    }
                }
                Zpow = Zpow * m_AttenuationRate;

                if( change )
                {
                    Quaternion q = Quaternion.LookRotation(m_MoveTarget.position - trans.position);
                    trans.rotation = Quaternion.Slerp(trans.rotation, q, Time.deltaTime * rotPow);
                    // In this loop movePow grows geometrically with no cap.
                    movePow = movePow * m_movePowAdd;
                    trans.Translate(Vector3.forward * Time.deltaTime * movePow);
                    // The leftover scatter velocity is added on top of the forward motion, so the
                    // object curves in rather than flying straight.
                    trans.position += new Vector3( Xpow * Time.deltaTime, Ypow * Time.deltaTime, Zpow * Time.deltaTime );
                    float dis = Vector3.Distance(trans.position, m_MoveTarget.position);
                    if( dis < 0.3f )
                    {
                        break;
                    }
                }
                else 
                {
                    trans.position += new Vector3( Xpow * Time.deltaTime, Ypow * Time.deltaTime, Zpow * Time.deltaTime );
                }
                
                delTimer -= Time.deltaTime;
                yield return 0;
            }

            // Pure homing: turning gets sharper as rotPow grows, and speed only keeps growing
            // while it is below 10. If the budget already ran out, the object moves for one frame
            // and then exits.
            while( trans != null )
            {
                // If the icon is destroyed mid-flight, the spawned object is removed with no end
                // effect.
                if( m_MoveTarget == null )
                {
                    if( m_getType == GetEftType.TC )
                    {
                        Destroy( trans.parent.gameObject );
                    }
                    else
                    {
                        Destroy( trans.parent.transform.parent.gameObject );
                    }
                    yield break;
                }  

                Quaternion q = Quaternion.LookRotation(m_MoveTarget.position - trans.position);
                trans.rotation = Quaternion.Slerp(trans.rotation, q, Time.deltaTime * rotPow);
                trans.Translate(Vector3.forward * Time.deltaTime * movePow);
                float dis = Vector3.Distance(trans.position, m_MoveTarget.position);
                if (dis < 0.15f || delTimer < 0.0f )
                {
                    break;
                }

                rotPow += m_rotPowAdd * Time.deltaTime;
                if (movePow < 10.0f)
                {
                    movePow = movePow * m_movePowAdd;
                }
                delTimer -= Time.deltaTime;

                yield return 0;
            }

            GameObject destroy = null;
            if (m_getType == GetEftType.TC)
            {
                // The end effect is created here and then moved to the icon, not left at this
                // object.
                GameObject obj = Instantiate(m_EndEft, this.transform.position, Quaternion.identity) as GameObject;
                destroy = obj;
            }
            else
            {
                GameObject obj = Instantiate(m_EndEft, this.transform.position, Quaternion.identity) as GameObject;
                destroy = obj;
            }

            // 到着したら消えるエフェクトを出す.
            destroy.transform.position = m_MoveTarget.transform.position;
            // Uses unit scale, unlike the start effect's 2.5.
            destroy.transform.localScale = Vector3.one;
            destroy.SetActive( true );

            if( m_getType == GetEftType.TC )
            {
                // Removes the whole spawned object by climbing one level for TC and two for Gem.
                Destroy( trans.parent.gameObject );
            }
            else
            {
                Destroy( trans.parent.transform.parent.gameObject );
            }

            // The end effect lasts one second.
            Destroy( destroy, 1.0f );
            yield break;
        } 

        /// <summary>
        /// Returns default(SoundPlayBack) when no SoundCtrl exists or the key is empty, logging a
        /// warning only for the empty key. Otherwise it passes the key to ReqSE.
        /// </summary>
        public SoundPlayBack ReqSound(string index)
        {
            if (null == m_SoundCtrl)  
            {
                return default(SoundPlayBack);  
            }  
            if (string.IsNullOrEmpty( index ))
            {
               AppDebug.Debug.LogWarning("ReqSound index is null");
               return default(SoundPlayBack);
            }
            return m_SoundCtrl.ReqSE(index);
        }
    }
}
