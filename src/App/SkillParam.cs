/*
 * Describes one skill record: up to six effect IDs, a cool time, type strings, icon and detail
 * text, and the bullet ID used when the skill throws. ESkillType and ECreateBimType parse
 * skillType and createBimType into enums through a Utility helper, each with its own cache field
 * and init flag.
 */
using UnityEngine;

namespace App {
    public class SkillParam : LocalParamBase {

        public int useCount = -1;               //スキルの使用可能回数
        public string eftId1;                   //スキルに含まれるエフェクト1
        public string eftId2;                   //スキルに含まれるエフェクト2
        public string eftId3;                   //スキルに含まれるエフェクト3
        public string eftId4;                   //スキルに含まれるエフェクト4
        public string eftId5;                   //スキルに含まれるエフェクト5
        public string eftId6;                   //スキルに含まれるエフェクト6
        public float coolTime;                  //クールタイム
        public string stCondId;                 //開始条件(未使用)
        public string edCondId;                 //終了条件(未使用)
        public string skillType;                //スキル種別
        /// <summary>
        /// createBimType defaults to the string NONE, so ECreateBimType parses NONE whenever the
        /// field is not assigned.
        /// </summary>
        public string createBimType = "NONE";           //弾種別
        public string UISpriteName;
        public bool isNoStack;                  //エフェクトの効果が重複しないかどうか
        public float totalDuration;
        public string createBimId;              //投擲の場合に参照するBimパラメータのID
        public string skillDetail;              //スキル説明
        /// <summary>
        /// m_SkillUnitIndex is public despite its m_ prefix and is a plain string with no parsing.
        /// </summary>
        public string m_SkillUnitIndex;
        private SkillDefine.SkillType m_ESkillType;
        private bool m_ESkillTypeInit = false;
        public SkillDefine.SkillType ESkillType
        {
            get
            {
                return Utility.GetEnumParse<SkillDefine.SkillType>(this.skillType, ref this.m_ESkillType, ref this.m_ESkillTypeInit);
            }
        }

        private BimDefine.eBimType m_ECreateBimType;
        private bool m_ECreateBimTypeInit = false;
        public BimDefine.eBimType ECreateBimType
        {
            get
            {
                return Utility.GetEnumParse(this.createBimType, ref this.m_ECreateBimType, ref this.m_ECreateBimTypeInit);
            }
        }
    }
}
