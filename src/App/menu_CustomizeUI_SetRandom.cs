/*
 * Randomizes a character on the customization root in stages: gender and body scales; face and
 * hair with their colors; top and bottom with colors; both accessories with colors; and a
 * character type. Each stage writes a random index or value into the root's fields and then calls
 * the root's matching apply method, so every field is set before its call. SetRandomParts runs the
 * stages in that order, gender first, because later stages pick from the male or female lists
 * according to m_isMale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// menu_CustomizeUI_SetRandom
	/// </summary>
    public class menu_CustomizeUI_SetRandom : MonoBehaviour
    {
        public menu_CustomizeUI_Root m_root;
        public int m_page;
        public Slider m_slider_base;
        public Slider m_slider_head;
        public Slider m_slider_arm;
        public Slider m_slider_hip;
        public Slider m_slider_waist;
        public Slider m_slider_leg;
        public Slider m_slider_breast;

        //表情　陰キャ陽キャ
        public menu_CustomizeUI_SelectUIChild m_faceType_00;
        public menu_CustomizeUI_SelectUIChild m_faceType_01;

        //頭装備
        public menu_CustomizeUI_SelectUIChild m_topType_00;
        public menu_CustomizeUI_SelectUIChild m_topType_01;
        //スラックス　短パン
        public menu_CustomizeUI_SelectUIChild m_bottomType_00;
        public menu_CustomizeUI_SelectUIChild m_bottomType_01;

        public void SetBaseParts()
        {
            int l_randomNo = 0;

            //性別の決定
            l_randomNo = Random.Range(0, 2);

            // The integer overload of Random.Range excludes the upper bound, so the result is 0 or
            // 1 with even chance; 0 means male.
            if(l_randomNo == 0 )  m_root.maleFemaleChange(true);
            else m_root.maleFemaleChange(false);


            // The float overload includes both ends, so each scale stays within the range its
            // slider has at the moment of the call.
            m_root.m_Scale_Base = Random.Range(m_slider_base.minValue,m_slider_base.maxValue);
            m_root.m_Scale_Head = Random.Range(m_slider_head.minValue, m_slider_head.maxValue);
            m_root.m_Scale_Arm = Random.Range(m_slider_arm.minValue, m_slider_arm.maxValue);
            m_root.m_Scale_Hip = Random.Range(m_slider_hip.minValue, m_slider_hip.maxValue);
            m_root.m_Scale_Waist = Random.Range(m_slider_waist.minValue, m_slider_waist.maxValue);
            m_root.m_Scale_Leg = Random.Range(m_slider_leg.minValue, m_slider_leg.maxValue);
            m_root.m_Scale_Breast =Random.Range(m_slider_breast.minValue, m_slider_breast.maxValue);
            // Called once, after all seven scale values are stored.
            m_root.ScaleAllSet();


        }



        public void SetFaceParts()
        {
            int l_randomNo = 0;

            //肌色
            l_randomNo = Random.Range(0, m_root.m_SkinColors.Count);
            // An integer Range over Count gives an index from 0 to Count-1; an empty list yields
            // 0.
            m_root.m_SkinColorID = l_randomNo;
            m_root.skinColorSet();

            //顔セレクト
            l_randomNo = Random.Range(0, 2);
            // Goes through the face button's own press path, so it resets that button group's
            // selection, fills the face slot on the model and rebuilds the parts.
            if(l_randomNo == 0)
            {
                m_faceType_00.isPress();
            }
            else
            {
                m_faceType_01.isPress();
            }
            
            
            //髪のIDを決める
            if(m_root.m_isMale == true)l_randomNo =  Random.Range(0, m_root.m_Hairs_M.Count);
            else  l_randomNo = Random.Range(0, m_root.m_Hairs_F.Count);
            // Picked from the list for the gender chosen in SetBaseParts, so this stage depends on
            // running after it.
            m_root.m_HairID = l_randomNo;

            //髪
            m_root.hairSet();
            m_root.hairGoChange();

            //髪の色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            // Hair and eye colors both index the shared m_CmnColors list, whatever the gender.
            m_root.m_HairColorID = l_randomNo;
            m_root.hairColorSet();

            //目の色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_EyeColorID = l_randomNo;
            m_root.eyeColorSet();
        }


        public void SetTopBottomParts()
        {
            int l_randomNo = 0;

            //TOPのIDを決める
            if (m_root.m_isMale == true)l_randomNo = Random.Range(0, m_root.m_Top_M.Count);
            else  l_randomNo = Random.Range(0, m_root.m_Top_F.Count);

            // Only the ID is written here; topGoChange on the root applies it, unlike the face,
            // which goes through a button press.
            m_root.m_topPartsID = l_randomNo;

            //TOP
            m_root.topGoChange();

            //TOPの色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_UpColorIDA = l_randomNo;
            m_root.upColorSetA();

            // The A and B colors are drawn separately, so they can match or differ.
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_UpColorIDB = l_randomNo;
            m_root.upColorSetB();

            //BOTTOMのIDを決める
            if (m_root.m_isMale == true) l_randomNo = Random.Range(0, m_root.m_Down_M.Count);
            else l_randomNo = Random.Range(0, m_root.m_Down_F.Count);

            m_root.m_bottomPartsID = l_randomNo;

            //BOTTOM
            m_root.bottomGoChange();

            //BOTTOMの色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_DownColorIDA = l_randomNo;
            m_root.downColorSetA();

            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_DownColorIDB = l_randomNo;
            m_root.downColorSetB();

            
        }


        public void SetAccParts()
        {
            int l_randomNo = 0;

            //ACC1のIDを決める
            if (m_root.m_isMale == true) l_randomNo = Random.Range(0, m_root.m_Accs_M.Count);
            else l_randomNo = Random.Range(0, m_root.m_Accs_F.Count);

            // The two accessory IDs are drawn from the same list independently, so both can land
            // on the same entry.
            m_root.m_acc1ID = l_randomNo;

            //ACC
            m_root.acc1GoChange();

            //ACC2のIDを決める
            if (m_root.m_isMale == true) l_randomNo = Random.Range(0, m_root.m_Accs_M.Count);
            else l_randomNo = Random.Range(0, m_root.m_Accs_F.Count);

            m_root.m_acc2ID = l_randomNo;

            //ACC2
            m_root.acc2GoChange();


            //ACC1の左右の色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_acc1IDA = l_randomNo;
            m_root.acc1ColorSetA();

            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_acc1IDB = l_randomNo;
            m_root.acc1ColorSetB();

            //ACC2の左右の色
            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_acc2IDA = l_randomNo;
            m_root.acc2ColorSetA();

            l_randomNo = Random.Range(0, m_root.m_CmnColors.Count);
            m_root.m_acc2IDB = l_randomNo;
            m_root.acc2ColorSetB();

            
        }


        public void SetTypeSelect()
        {
            int l_randomNo = 0;

            //CHRタイプ
            l_randomNo = Random.Range(0, m_root.m_chrtype.m_template.Count);
            // The type index is drawn from the type control's template count and then applied by
            // its typeSet.
            m_root.m_chrtype.m_typeID = l_randomNo;
            m_root.m_chrtype.typeSet();
        }

        public void SetRandomParts()
        {
            // Gender must come first because the later stages read m_isMale.
            SetBaseParts();
            SetFaceParts();
            SetTopBottomParts();
            SetAccParts();
            SetTypeSelect();
        }
    }
}
