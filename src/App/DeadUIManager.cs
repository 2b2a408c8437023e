/*
 * Switches the control UI to a death screen and back. Update waits for ResourceManager, then SetUp
 * caches the hide/show controller from PUNUtil and the scene's DeadUICtrl once. The show methods
 * hide the controls, then open the killed or suicide panel, and HideDeadUI restores all UI. All
 * three use the cached controllers, so they depend on setup having run.
 */
using UnityEngine;

namespace App
{
    public class DeadUIManager : LocalSystem<DeadUIManager>
    {
	    private bool m_IsSetUp;
        private ControlUI_HideShowCtrl m_HideShowCtrl;
        private DeadUICtrl m_DeadUICtrl;

	    // Use this for initialization
	    void Start()
	    {
	    }

	    // Update is called once per frame
	    void Update()
	    {
		    if (!ResourceManager.Instance.IsInitialized) return;

		    SetUp();
	    }

	    private void SetUp() {
		    // Latches after the first run, so controllers created later are not picked up.
		    if( m_IsSetUp )return;
            m_HideShowCtrl = PUNUtil.GetPUN().HideShowCtrl;
            m_DeadUICtrl = GameObject.FindObjectOfType<DeadUICtrl>();
		    m_IsSetUp = true;
	    }

        private void HideControlUI()
        {
	        if (m_HideShowCtrl != null)
	        {
		        m_HideShowCtrl.ShowDeadUI();
	        }
        }

	    //ControlUIのすべてをDeadUIに変更(deadモード中にしか使ってはならない）
        public void ShowKilledUI(CharacterCore killer)
        {
            HideControlUI();
            m_DeadUICtrl.ShowKilledUI(killer);
        }

		//ControlUIのすべてをDeadUIに変更(deadモード中にしか使ってはならない）
        public void ShowSuicideUI()
        {
            HideControlUI();
            m_DeadUICtrl.ShowSelfDeadUI();
        }

        public void HideDeadUI()
        {
	        m_HideShowCtrl.ShowUIAll();
            m_DeadUICtrl.HideDeadUI();
        }
    }
}
