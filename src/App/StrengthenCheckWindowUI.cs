/*
 * Backs the confirmation window for strengthening a bim or generating one from a cartridge.
 * m_isMaterial picks the mode. When false, the check is for upgrading the owned bim m_BimID with
 * material m_MaterialName; when true, it is for generating from cartridge m_CartridgeName. A null
 * result from either check means the action is not possible. SetIcons fills the before, cost and
 * result displays, GoSynthesis sends the request and starts the parent BimUICtrl's effect, and
 * Update greys out the OK button while the character's synthesis animation runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class StrengthenCheckWindowUI : MonoBehaviour
    {
        public Character m_MainChr;
        public int m_BimID = 0;
        public int m_Amount = 0;
        public string m_CartridgeName;

        // 必要素材情報
        public int m_MaterialID = 0;                //合成に使用する素材用ビムのID
        public string m_MaterialName;               //合成に使用する素材用ビムの名前

        public GameObject parentObj;        //親オブジェクト情報
        public Button m_okWindow;           // 強化するボタンの親
        public Text m_okText;               // 強化するボタンの親のテキスト

        public Image selectBimIcon;         //前の弾のアイコンを表示するImage
        public Text selectBimLv;            //対象の弾のレベルを表示するText
        public Text selectBimAmount;        //対象の弾の数量を表示するText
        public Image selectMaterialIcon;    //必要Powアイテムのアイコンを表示するImage
        public Text selectMaterialType;     //対象のカートリッジの数量を表示するText
        public Text useMatAmount;           //必要Powの数量を表示するText
        public Image createBimIcon;         //生成対象となる弾のアイコンを表示するImage
        public Text createBimLv;            //生成対象となる弾のレベルを表示するText
        public Text createBimAmount;        //生成対象となる弾の数量を表示するText
        public bool m_isMaterial;                               // true:カートリッジ false:ビム

        /// <summary>
        /// 強化実行
        /// </summary>
        public void GoSynthesis()
        {
            BimParam param = null;
            // Stays -1 in cartridge mode, and that value is what ReqSynthesize receives when no
            // owned bim is being upgraded.
            int bimId = -1;

            if (!m_isMaterial)
            {
                param = m_MainChr.GetSynthMatCtrl.IsSynthesizeOK(m_BimID, m_MaterialName, false);
                bimId = m_BimID;
            }
            else
            {
                param = m_MainChr.GetSynthMatCtrl.IsGenerateBimOK(m_CartridgeName, m_MaterialName, false);
            }

            // A failed check returns before anything is requested, so a click on a disallowed
            // action does nothing.
            if (null == param)
            {
                return;
            }

            // 成功した弾修正
            parentObj.GetComponent<BimUICtrl>().m_strengthenName = param.bimName;

            // 強化
            m_MainChr.GetSynthMatCtrl.ReqSynthesize(bimId, m_CartridgeName, m_MaterialName);

            // 強化演出
            parentObj.GetComponent<BimUICtrl>().GoSynthesis();
        }

        private void Update()
        {
            // メインキャラでない場合、処理しない
            if (!m_MainChr)
            {
                return;
            }

            // 合成演出中は、ボタンが押せない
            if (m_MainChr.Anmt.GetBool(ChrDefine.APROP.IsSynthesize))
            {
                // The button and its text are rewritten every frame from the Animator bool, so
                // they follow the synthesis animation without other calls.
                m_okWindow.interactable = false;
                m_okText.color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
            }
            else
            {
                m_okWindow.interactable = true;
                m_okText.color = new Color(0.9f, 0.9f, 0.9f, 0.9f);
            }
        }

        /// <summary>
        /// 消費アイテムのアイコンをセットする
        /// </summary>
        private void setPowUpIcon(int needPowUpItem)
        {
            // For a cartridge material, the icon becomes the cartridge sprite of the bim this
            // character would create for that type, or of the type's default bim when none is set.
            // Any other item keeps its own UI sprite.
            BattleItemParam item = LocalSystem<ItemManager>.Instance.GetItemParam(m_MaterialName);
            if (null != item)
            {
                string spriteName = item.UISpriteName;
                // カートリッジ
                if (item.EItemType == ItemManager.eItemType.CARTRIDGE)
                {
                    // 対応するビムパラを持ってくる
                    BimDefine.eBimType bimType = BimDefine.GetBimTypeFromCartridge(item.index);
                    string bimId = m_MainChr.GetBimSkillCtrl.GetCreateBimId(bimType);
                    if (string.IsNullOrEmpty(bimId))
                    {
                        bimId = BimDefine.GetDefaultBimIdFromType(bimType);
                    }
                    BimParam bim = m_MainChr.GetBimCtrl.GetBimParam(bimId);
                    if (null != bim)
                    {
                        spriteName = bim.cartridgeSpriteName;
                    }
                }
                // The icon is applied only when the item is found, but the count text below is
                // written either way.
                LocalSystem<InGameSpriteManager>.Instance.ReqApplyItemIcon(selectMaterialIcon, spriteName);
            }

            //消費するPOW
            useMatAmount.text = "<size=26>x</size>" + needPowUpItem;
        }

        public void SetIcons()
        {
            BimCtrl bim = this.m_MainChr.GetBimCtrl;

            BimParam param = null;

            if (!m_isMaterial)
            {
                // The same check as in GoSynthesis is repeated, so icons are drawn only when the
                // action is possible; a failed check leaves the previous displays untouched.
                param = m_MainChr.GetSynthMatCtrl.IsSynthesizeOK(m_BimID, m_MaterialName, false);
            }
            else
            {
                param = m_MainChr.GetSynthMatCtrl.IsGenerateBimOK(m_CartridgeName, m_MaterialName, false);
            }

            if (null == param)
            {
                return;
            }

            if (!m_isMaterial)
            {
                // Returns without drawing when the bim is not in the pouch.
                BimCtrl.BimInfo info = bim.GetBimPouch(m_BimID);
                if (info == null)
                {
                    return;
                }

                //強化対象となるビムのアイコンをセットする
                LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(selectBimIcon, info.m_Param.uiSpriteName);
                selectBimAmount.text = "<size=26>x</size>" + info.m_Num;

                //消費するアイテム
                setPowUpIcon(param.needCreateItemNum);

                //生成物
                LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(createBimIcon, param.uiSpriteName);
                // The result count shows the same owned count as the source, info.m_Num; for
                // example, 5 owned shows 5 on both sides.
                createBimAmount.text = "<size=26>x</size>" + info.m_Num;
            }
            else
            {
                BattleItemParam material = LocalSystem<ItemManager>.Instance.GetItemParam(m_CartridgeName);
                if (null != material)
                {
                    string spriteName = material.UISpriteName;
                    if (material.EItemType == ItemManager.eItemType.CARTRIDGE)
                    {
                        // 対応するビムパラを持ってくる
                        BimDefine.eBimType bimType = BimDefine.GetBimTypeFromCartridge(material.index);
                        string bimId = m_MainChr.GetBimSkillCtrl.GetCreateBimId(BimDefine.GetBimTypeFromCartridge(material.index));
                        if (string.IsNullOrEmpty(bimId))
                        {
                            bimId = BimDefine.GetDefaultBimIdFromType(bimType);
                        }
                        BimParam bimParam = m_MainChr.GetBimCtrl.GetBimParam(bimId);
                        if (null != bimParam)
                        {
                            spriteName = bimParam.cartridgeSpriteName;
                        }
                    }
                    // Uses the same cartridge-to-bim sprite lookup as setPowUpIcon, applied here
                    // to the source icon.
                    LocalSystem<InGameSpriteManager>.Instance.ReqApplyItemIcon(selectBimIcon, spriteName);
                }

                //強化対象となるビムのアイコンをセットする
                selectBimAmount.text = "<size=26>x</size>" + 1;

                //消費するアイテム
                setPowUpIcon(param.needCreateItemNum);

                //生成物
                LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon(createBimIcon, param.uiSpriteName);
                // Generation shows one cartridge as the source and the check's createNum as the
                // output.
                createBimAmount.text = "<size=26>x</size>" + ((param != null) ? param.createNum : 2);
            }
        }
    }
}
