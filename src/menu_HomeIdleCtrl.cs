/*
 * Finds the Animator on a child named "Saved Chr", retrying each frame until it is found, then
 * starts a coroutine. The coroutine repeatedly waits a random time between m_WaitRnage.x and
 * m_WaitRnage.y seconds and then sets the IdleType integer. m_isChange stops Update from starting
 * a second loop while one is running.
 */
using UnityEngine;
using System.Collections;

public class menu_HomeIdleCtrl : MonoBehaviour
{
    private Animator m_ChrAnimator;

    public Vector2 m_WaitRnage;

    private bool m_isChange;

    private void GetAnimator()
    {
        if (transform.Find("Saved Chr") != null)
        {
            m_ChrAnimator = transform.Find("Saved Chr").gameObject.GetComponent<Animator>();
        }
    }

    private void OnEnable()
    {
        // Disabling the object stops its coroutines, so clearing the flag here lets the next
        // Update start the loop again.
        m_isChange = false;
    }

    private void Update()
    {
        if (m_ChrAnimator == null)
        {
            GetAnimator();
        }
        else if (!m_isChange)
        {
            StartCoroutine("IdleChanger");
        }
    }

    private IEnumerator IdleChanger()
    {
        m_isChange = true;

        while (true)
        {
            float waitTime = Random.Range(m_WaitRnage.x, m_WaitRnage.y);

            yield return new WaitForSeconds(waitTime);

            // Ends the loop once the animator has been destroyed, clearing m_isChange so Update
            // can look it up again and restart.
            if (m_ChrAnimator == null)
            {
                break;
            }

            int PlayType = Mathf.FloorToInt(Random.Range(0, 1));

            m_ChrAnimator.SetInteger("IdleType", PlayType);
        }

        m_isChange = false;
    }
}
