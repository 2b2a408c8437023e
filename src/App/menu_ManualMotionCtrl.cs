/*
 * Drives the Animators of the home-screen characters from parameters on this object's own
 * Animator. Each frame, Update reads MenuHome into BoolCharactor and MenuCharactor into BoolHome.
 * When MenuHome changes while either one is true, Update fires GoTurn on the main character. The
 * exception is the first change after the main Animator is found, which fires nothing. Character
 * Animators are looked up lazily under m_MainChrPos and m_NavChrPos. The other helpers swap the
 * home and base models, or play or cross-fade states on either character.
 */
namespace App
{
    using UnityEngine;


    using Zenlavan;

    /// <summary>
    /// ホームシーンの画面にて動かないモデルを操作する
    /// </summary>
    public class menu_ManualMotionCtrl : MonoBehaviour
    {
        public GameObject m_MainChrPos;
        public GameObject m_NavChrPos;

        Animator m_MainChrAnm;
        Animator m_NavChrAnm;

        Animator m_HomeAnm;

        bool m_TurnCheck = false;

        bool m_isFirst = false;

        public GameObject m_HomeModel; 

        public GameObject m_BaseModel;

        void Awake()
        {
            
            m_HomeAnm = gameObject.GetComponent<Animator>();

            m_isFirst = true;
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

            //ユニティちゃんの回転チェック


            if (m_HomeAnm == null)
            {
                return;
            }

            var BoolCharactor = m_HomeAnm.GetBool("MenuHome");

            var BoolHome = m_HomeAnm.GetBool("MenuCharactor");



            // With both flags false, m_TurnCheck is not updated, so a MenuHome change made while
            // both are off is compared later against the old value.
            if (BoolHome == false && BoolCharactor == false)
            {
                return;
            }


            // Example: m_TurnCheck starts false. When MenuHome turns true, the Animator is found,
            // and because m_isFirst is set, the flag is only cleared. When MenuHome later turns
            // false while MenuCharactor is true, GoTurn fires.
            if (m_TurnCheck != BoolCharactor)
            {

                if (m_MainChrAnm == null)
                {
                    GetMainAnm();

                }

                if (m_MainChrAnm != null)
                {


                    if (m_isFirst)
                    {
                        m_isFirst = false;
                        m_TurnCheck = true;
                    }

                    else
                    {
                        m_MainChrAnm.SetTrigger("GoTurn");
                    }
                }

            }



            // This runs even when no Animator was found, so a change seen in that frame never
            // triggers a turn later.
            m_TurnCheck = BoolCharactor;

            //ナビモードの挙動は別サイドから




        }


        /// <summary>
        /// Finds CharacterCreate on m_MainChrPos or its children; the Animator has to sit on that
        /// same object.
        /// </summary>
        [ContextMenu("GetMainAnm")]
        public void GetMainAnm()
        {

            if (m_MainChrPos == null)
            {
                return;
            }

            CharacterCreate scrpt = m_MainChrPos.GetComponentInChildren<CharacterCreate>();




            GameObject ChrObj = null;


            if (scrpt != null)
            {
                ChrObj = scrpt.gameObject;
            }

            else
            {
                return;
            }


            if (ChrObj != null)
            {
                m_MainChrAnm = ChrObj.GetComponent<Animator>();
            }


            AppDebug.Debug.Log("mainanim");


        }

        [ContextMenu("GetNavAnm")]
        void GetNavAnm()
        {
			// Looks for CharacterNav rather than CharacterCreate; without one, m_NavChrAnm stays
			// null and the Nav play helpers do nothing.
			var NavChr = m_NavChrPos.GetComponentInChildren<CharacterNav>() as CharacterNav;

			GameObject ChrObj = NavChr != null ? NavChr.gameObject : null;


            if (ChrObj != null)
            {
                m_NavChrAnm = ChrObj.GetComponent<Animator>();
            }

        }

        /// <summary>
        /// Shows m_HomeModel, hides m_BaseModel and resets the HomeCamera position if that system
        /// exists; ShowBaseModel does the reverse.
        /// </summary>
        void ShowHomeModel()
        {
            //HomeModel
            if (m_HomeModel.activeSelf == false)
            {
                m_HomeModel.SetActive(true);
            }

            if (m_BaseModel.activeSelf == true)
            {
                m_BaseModel.SetActive(false);
            }

            if (LocalSystem<HomeCamera>.Instance != null)
            {
                LocalSystem<HomeCamera>.Instance.ResetCamPosition();
            }

            
        }


        void ShowBaseModel()
        {
            //HomeModel
            if (m_HomeModel.activeSelf == true)
            {
                m_HomeModel.SetActive(false);
            }

            if (m_BaseModel.activeSelf == false)
            {
                m_BaseModel.SetActive(true);
            }

            if (LocalSystem<HomeCamera>.Instance != null)
            {
                LocalSystem<HomeCamera>.Instance.ResetCamPosition();
            }
        }

        public bool IsShowHomeModel()
        {
            // A model that is not assigned reports as not shown instead of throwing.
            if(null == m_HomeModel)
            {
                return false;
            }

            return m_HomeModel.activeSelf;
        }

        public bool IsShowBaseModel()
        {
            if(null == m_BaseModel)
            {
                return false;
            }

            return m_BaseModel.activeSelf;
        }

        void MainPlayAnimation(string Name)
        {
            if (m_MainChrAnm == null)
            {
                GetMainAnm();
            }

            if (m_MainChrAnm != null)
            {
                // Layer 0 with normalized time 0 restarts the state from its beginning on the base
                // layer.
                m_MainChrAnm.Play(Name, 0, 0);
            }
        }

		void MainPlayAnimationBlend1(string Name)
		{
			if (m_MainChrAnm == null)
			{
				GetMainAnm();
			}

			if (m_MainChrAnm != null)
			{
				// The second argument is a normalized duration, so 0.1 blends over a tenth of the
				// target state's length; Blend2 and Blend3 use 0.2 and 0.3.
				m_MainChrAnm.CrossFade (Name, 0.1f);
			}
		}

		void MainPlayAnimationBlend2(string Name)
		{
			if (m_MainChrAnm == null)
			{
				GetMainAnm();
			}

			if (m_MainChrAnm != null)
			{
				m_MainChrAnm.CrossFade (Name, 0.2f);
			}
		}

		void MainPlayAnimationBlend3(string Name)
		{
			if (m_MainChrAnm == null)
			{
				GetMainAnm();
			}

			if (m_MainChrAnm != null)
			{
				m_MainChrAnm.CrossFade (Name, 0.3f);
			}
		}








		void NavPlayAnimation(string Name)
		{
			if (m_NavChrAnm == null)
			{
				GetNavAnm();
			}

			// If the navigator's NowSales bool is true, the request is dropped; each Nav helper
			// makes the same check.
			var NavState = m_NavChrAnm != null && m_NavChrAnm.GetBool ("NowSales");
			if (NavState) 
			{
				return;
			}

			if (m_NavChrAnm != null)
			{
				m_NavChrAnm.Play(Name, 0, 0);
			}
		}

		void NavPlayAnimationBlend1(string Name)
		{
			if (m_NavChrAnm == null)
			{
				GetNavAnm();
			}

			var NavState = m_NavChrAnm != null && m_NavChrAnm.GetBool ("NowSales");
			if (NavState) 
			{
				return;
			}

			if (m_NavChrAnm != null)
			{
				m_NavChrAnm.CrossFade (Name, 0.1f);
			}
		}

		void NavPlayAnimationBlend2(string Name)
		{
			if (m_NavChrAnm == null)
			{
				GetNavAnm();
			}

			var NavState = m_NavChrAnm != null && m_NavChrAnm.GetBool ("NowSales");
			if (NavState) 
			{
				return;
			}

			if (m_NavChrAnm != null)
			{
				m_NavChrAnm.CrossFade (Name, 0.2f);
			}
		}

		void NavPlayAnimationBlend3(string Name)
		{
			if (m_NavChrAnm == null)
			{
				GetNavAnm();
			}

			var NavState = m_NavChrAnm != null && m_NavChrAnm.GetBool ("NowSales");
			if (NavState) 
			{
				return;
			}

			if (m_NavChrAnm != null)
			{
				m_NavChrAnm.CrossFade (Name, 0.3f);
			}
		}

    }
}
