/*
 * Shows practice hints during a battle. Each frame it measures the main character's horizontal
 * distance to every practice area that has a keyword. It shows the area's PracticeMsgParam text
 * once on entering the area's range and hides the message on leaving. Each area's IsUse flag
 * records whether the character is currently inside.
 */
using UnityEngine;

namespace App {
    public class PracticeManager : LocalSystem<PracticeManager>
    {
        /// <summary>
        /// Passed to ShowMessage as its display duration argument.
        /// </summary>
        private const float MSG_TIME = 8.0f;

        private LocalParamGetter<PracticeMsgParam> m_PracticeMsgParamRes;

        private void Start()
        {
            m_PracticeMsgParamRes = new LocalParamGetter<PracticeMsgParam>();
        }

        private void Update()
        {
            if( ! IsBattle() )
                return;

            UpdateMsg();
        }

        private bool IsBattle()
        {
            // Returns false when GameFlowManager is absent, so no message work happens outside a
            // battle scene.
            if( LocalSystem<GameFlowManager>.Instance == null )
                return false;

            return LocalSystem<GameFlowManager>.Instance.IsBattle();
        }

        private void UpdateMsg()
        {
            if( null == LocalSystem<StageObjectManager>.Instance 
                || null == LocalSystem<CharacterManager>.Instance 
                || null == LocalSystem<ShowSimpleMessageCtrl>.Instance )
                return;

            GameObject main = LocalSystem<CharacterManager>.Instance.MainCharacter;
            if( null == main )
                return;
           
            var buf = LocalSystem<StageObjectManager>.Instance.GetAreaPracticeList();
            for( int i=0; i<buf.Count; ++i ){
                var area = buf[i];
                if( null == area.m_PosPoint )
                    continue;

                if( string.IsNullOrEmpty( area.m_PosPoint.Keyword ) )
                    continue;
               
                Vector3 apos = area.m_PosPoint.Position;
                // Heights are zeroed so only ground distance counts. Example: an area at (10,5,0)
                // and a character at (7,0,4) give a flat offset (3,0,-4) of length 5, which is
                // inside any Range above 5.
                apos.y = 0f;
                Vector3 cpos = main.transform.position;
                cpos.y = 0f;
 
                Vector3 dist = apos - cpos;
                if( dist.magnitude < area.m_PosPoint.Range ){
                    if( ! area.m_PosPoint.IsUse ){
                        // Set before the lookup, so an area whose keyword has no param still
                        // counts as entered and is not retried until the character leaves.
                        area.m_PosPoint.IsUse = true;
                        PracticeMsgParam param = m_PracticeMsgParamRes.Get( area.m_PosPoint.Keyword );
                        if( null != param ) {
                            LocalSystem<ShowSimpleMessageCtrl>.Instance.ShowMessage( param.message, MSG_TIME );
                        }
                    }
                }else{
                    if( area.m_PosPoint.IsUse ){
                        // Leaving any entered area hides the single shared message.
                        LocalSystem<ShowSimpleMessageCtrl>.Instance.HideMessage();
                        area.m_PosPoint.IsUse = false; 
                    }
                }
            }

        }
    }
}
