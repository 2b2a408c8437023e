/*
 * Plays random idle variations on the Animator of a CharacterCreate found under this object.
 * Update looks for that Animator and then starts IdleChanger once. IdleChanger waits ten seconds,
 * then loops: it waits a random time within m_WaitRnage, sets IdleType for half a second and
 * resets it to 0.
 */
namespace App
{
	using UnityEngine;
	using System.Collections;

    public class menu_HomeIdleCtrl : MonoBehaviour
    {


        Animator m_ChrAnimator;


        public Vector2 m_WaitRnage;

        bool m_isChange = false;

        int PlayType = 0;
        int OldType = 0;


        public float m_idleAmount = 2;

        public float m_firstWait = 10f;

        #region PrivateMethod
        void GetAnimator()
        {
            var scrpt = GetComponentInChildren<CharacterCreate>();

            if (scrpt != null)
            {
                m_ChrAnimator = scrpt.gameObject.GetComponent<Animator>();
            }
        }

		void Awake()
		{
			m_isChange = false;
		}

		void OnEnable()
		{
			m_isChange = false;
		}
        #endregion

        // Update is called once per frame
        void Update()
        {

            if (m_ChrAnimator == null)
            {
                GetAnimator();
            }
            else
            {
                if (!m_isChange)
                {

                    // The first delay is set back to 10 here, so any value set in the inspector is
                    // overwritten before the coroutine starts.
                    m_firstWait = 10f;
                    StartCoroutine("IdleChanger");
                }

            }

        }

        /// <summary>
        /// m_isChange is set before the first yield, so on the next frame Update does not start a
        /// second copy.
        /// </summary>
        IEnumerator IdleChanger()
        {
            //初回のみ　１０秒待つ
            m_isChange = true;

            while (m_firstWait > 0f)
            {
                yield return new WaitForSeconds(1f);

                m_firstWait--;
            }

            while (true)
            {
                var Mintim= m_WaitRnage.x;
                var Maxtim=m_WaitRnage.y;
                float waitTime = Random.Range(Mintim, Maxtim);

                yield return new WaitForSeconds(waitTime);


                // If the Animator is destroyed, the loop ends and m_isChange is cleared, so Update
                // can find a new Animator and start again.
                if (m_ChrAnimator == null)
                {
                    break;
                }

                
                while (true)
                {
                    // Example with m_idleAmount 2: Random.Range gives 0 up to 2, which is floored
                    // to 0 or 1. Zero is always accepted. A nonzero type equal to OldType is
                    // rolled again on the next frame, so type 1 never plays twice in a row.
                    PlayType = Mathf.FloorToInt(Random.Range(0f, m_idleAmount));

                    if (PlayType == 0)
                    {
                        break;
                    }


                    if (OldType != PlayType)
                    {
                        break;
                    }

                    yield return 0;
                }

                AppDebug.Debug.Log(PlayType);

                m_ChrAnimator.SetInteger("IdleType", PlayType);

                if (PlayType != 0)
                {
                    OldType = PlayType;
                }

                //　アニメ再生
                yield return new WaitForSeconds(0.5f);

                //アニメ終了
                m_ChrAnimator.SetInteger("IdleType", 0);
            }

            m_isChange = false;
        }

    }
}
