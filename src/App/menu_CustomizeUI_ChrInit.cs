/*
 * Each time this object is enabled, waits frame by frame until the root's customizable character
 * reports CharacterCreate.IsInit, then poses it in Jump_fall, resets its parent's rotation, and
 * sets this object's scale and position. After one more frame it calls the root's skin, hair, eye,
 * upper, lower and accessory setters in turn, then typeSet on m_chrtype.
 */
namespace App
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class menu_CustomizeUI_ChrInit : MonoBehaviour
    {
        public menu_CustomizeUI_Root m_root;
        
		protected void OnEnable()
        {
            // Started by name, so StopCoroutine("Init") can stop it; a fresh run begins on each
            // enable.
            this.StartCoroutine("Init"); 
        }

        private IEnumerator Init()
        {
            while( !m_root.m_CustomChr.GetComponent<CharacterCreate>().IsInit)
            {
                yield return 0;
            }

            m_root.m_CustomChr.GetComponent<Animator>().Play("Jump_fall");
            m_root.m_CustomChr.transform.parent.gameObject.transform.localRotation    = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(-0.29f, -0.07f, -0.359f);
            yield return 0;
            m_root.skinColorSet();
            m_root.hairSet();
            m_root.hairColorSet();
            m_root.eyeColorSet();
            m_root.upColorSetA();
            m_root.upColorSetB();
            m_root.downColorSetA();
            m_root.downColorSetB();
            m_root.acc1Set();
            m_root.acc2Set();
            m_root.acc1ColorSetA();
            m_root.acc1ColorSetB();
            m_root.acc2ColorSetA();
            m_root.acc2ColorSetB();

            m_root.m_chrtype.typeSet();  
        }
    }
}
