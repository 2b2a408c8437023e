/*
 * Each frame looks through the character manager's list for a character in the killer state, then
 * shows that character's name on a UI label above its head. When there is no such character, the
 * label is hidden. The label is placed by projecting a world point to the screen with the main
 * camera, then into the local space of this object's rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class NameShowUIKiller : MonoBehaviour
    {
        public CharacterCore m_target		= null;
        public Camera m_TargetCamera		= null;
        public RectTransform m_Root			= null;
        public GameObject m_showRoot		= null;
        private Vector3 m_ChrPos			= Vector3.zero;
        private RectTransform m_RectTrans	= null;
        private Text m_Text					= null;

        // Use this for initialization
        void Start()
        {
            // Start must run before Update, because the text component is read from the show root
            // object.
            m_RectTrans = this.GetComponent<RectTransform>();
            m_Text = m_showRoot.GetComponent<Text>();
        }
        
        // Update is called once per frame
        void Update()
        {
            // Returning here leaves the label's visibility and position as they were in the last
            // frame.
            if( Camera.main == null ) { return; }
            if( LocalSystem<CharacterManager>.Instance == null ) { return; }

            bool isFindKiller = false;
            // The loop does not stop at the first match, so when several characters are killers,
            // the last one in list order becomes the target.
            for( int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; i++ )
            {
                CharacterCore chr = LocalSystem<CharacterManager>.Instance.Characters[i];
                if( null == chr ) { continue; }

                if( chr.GetKillerStateCtrl.IsKillerState == true )
                {
                    isFindKiller = true;
                    m_target = chr;
                }
            }

            if( isFindKiller == true )
            {
                if( m_showRoot.activeSelf == false )
                {
                    m_showRoot.SetActive( true );
                }

                // For example, a character at y = 1 with Height 1.6 gives an anchor at y = 3.0.
                m_ChrPos = new Vector3( m_target.transform.position.x,
                                        m_target.transform.position.y + m_target.Height + 0.4f,
                                        m_target.transform.position.z );

                m_Text.text = m_target.ChrName;

			    Vector3 scpos = Vector3.zero;
			    scpos = Camera.main.WorldToScreenPoint( m_ChrPos );
			    Vector2 lpos = Vector2.zero;
			    // The screen point becomes a point local to this rectangle, seen through the
			    // target camera, and only its x and y are used to place the root.
			    RectTransformUtility.ScreenPointToLocalPointInRectangle( m_RectTrans , scpos , m_TargetCamera , out lpos );
				m_Root.localPosition = new Vector3(lpos.x , lpos.y , 0.0f);
            }
            else
            {
                // The active-state check skips redundant SetActive calls on every frame.
                if( m_showRoot.activeSelf == true )
                {
                    m_showRoot.SetActive( false );
                }
            }
        }
    }
}
