/*
 * Switches between variant child objects of a bim object. Awake indexes each direct child whose
 * name ends in Type followed by digits. Disp then activates only the children with the requested
 * number and deactivates the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace App {
  /// <summary>
  /// BIMオブジェクトのパーツ表示切り替え。
  /// </summary>
  public class BimParts : MonoBehaviour {
    private List<Parts> m_Parts = new List<Parts>();

    private static readonly Regex PARTS_REGEX = new Regex(@"Type([0-9]+)$");

    //-------------------------------------------------------------------------
    private void Awake() {
      foreach (Transform child in transform) {
        if (null == child) {
          continue;
        }
        if (child == transform) {
          continue;
        }
        var match = PARTS_REGEX.Match(child.name);
        // A child named "Body_Type02" is indexed as 2. Names without that ending are skipped and
        // never touched by Disp.
        if (null != match && match.Groups.Count > 1) {
          int index;
          if (int.TryParse(match.Groups[1].Value, out index)) {
            m_Parts.Add(new Parts() { m_Go = child.gameObject, m_No = index });
          }
        }
      }
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// 指定番号のパーツだけ活性化状態にする。
    /// </summary>
    /// <param name="no"></param>
    public void Disp(int no) {
      // Several children may share a number, and all of them are shown. A number with no match
      // hides every indexed child.
      for (int i = 0; i < m_Parts.Count; ++i) {
        var parts = m_Parts[i];
        if (parts.m_No == no) {
          if (!parts.m_Go.activeSelf) {
            parts.m_Go.SetActive(true);
          }
        } else {
          if (parts.m_Go.activeSelf) {
            parts.m_Go.SetActive(false);
          }
        }
      }
    }
    //=========================================================================
    private class Parts {
      public int m_No;
      public GameObject m_Go;
    }
    //=========================================================================
  }
}
