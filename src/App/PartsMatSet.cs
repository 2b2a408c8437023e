/*
 * Sorts the materials of a loaded parts object into kinds and writes per-part colors into their
 * shader properties. Setup resolves the property IDs, empties the existing kind lists and files
 * each material of each child Renderer under a kind chosen from its name and from the part.
 * SetPartColor only stores colors in ColorData, which start as white; Apply then pushes each
 * stored color to the materials of its kind. Setup has to run before Apply, since the property IDs
 * and the material lists are only filled there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    //------------------------------------------------------------------------------------
    // パーツのマテリアル制御
    //------------------------------------------------------------------------------------
    public class PartsMatSet
    {
        public enum eMatKind
        {
            HAIR,
            SKIN,
            EYE,
            TOP,
            BOTTOM,
            ACCES,
        }

        /// <summary>
        /// For top, bottom and accessory, the _1 and _2 kinds go to the _colorA and _colorB shader
        /// properties; hair uses one color on _Color.
        /// </summary>
        public enum eColorKind
        {
            HAIR_1,
            SKIN_1,
            EYE_1,
            TOP_1,
            TOP_2,
            BOTTOM_1,
            BOTTOM_2,
            ACCES_1,
            ACCES_2,
        }

        public class Data
        {
            public List<Material>  mMaterials;
        }

        /// <summary>
        /// Shader property IDs, resolved on each Setup call and compared by value in CheckUseProp.
        /// </summary>
        int _colorA;
        int _colorB;
        int _Color;

        /// <summary>
        /// A key appears only once a material of that kind is seen, and Setup clears lists without
        /// removing keys.
        /// </summary>
        private Dictionary<eMatKind, Data> m_MatData = new Dictionary<eMatKind, Data>();
        private Dictionary<eColorKind, Color> m_ColorData = new Dictionary<eColorKind, Color>()
        {
            { eColorKind.HAIR_1, Color.white },
            { eColorKind.SKIN_1, Color.white },
            { eColorKind.EYE_1, Color.white },
            { eColorKind.TOP_1, Color.white },
            { eColorKind.TOP_2, Color.white },
            { eColorKind.BOTTOM_1, Color.white },
            { eColorKind.BOTTOM_2, Color.white },
            { eColorKind.ACCES_1, Color.white },
            { eColorKind.ACCES_2, Color.white },
        };

        public Dictionary<eMatKind, Data> MatData
        {
            get { return m_MatData; }
        }
        public Dictionary<eColorKind, Color> ColorData
        {
            get { return m_ColorData; }
        }

        public PartsMatSet()
        {
        }

        public void Setup (GameObject partsGo, ChrDefine.ePart part)
        {
            if (null == partsGo)
            {
                return;
            }

            _colorA = Shader.PropertyToID("_colorA");
            _colorB = Shader.PropertyToID("_colorB");
            _Color = Shader.PropertyToID("_Color");

            // 初期化
            foreach (var data in m_MatData)
            {
                if (data.Value == null)
                {
                    continue;
                }
                if (data.Value.mMaterials == null) continue;
                // Clearing instead of removing means a kind missing from the new object keeps its
                // key with zero materials, so SetMaterialColor then changes nothing for it.
                data.Value.mMaterials.Clear();
            }

            // ParsでマテリアルをMatKindごとに分類
            Renderer[] parsComponents = partsGo.GetComponentsInChildren<Renderer>();
            foreach (var parsMatData in parsComponents)
            {
                if (parsMatData.materials == null)
                {
                    continue;
                }

                for (int j = 0; j < parsMatData.materials.Length; j++)
                {
                    // Renderer.materials hands back this renderer's own material instances, so
                    // colors set later change only this object and not the shared asset.
                    Material mat = parsMatData.materials[j];
                    SetMaterialDatabase(mat, part);
                }
            }
        }

        /// <summary>
        /// カテゴリを分けてマテリアルを挿入
        /// </summary>
        private void SetMaterialDatabase(Material mat, ChrDefine.ePart part)
        {
            // Checks run in order and the first match wins: a name with "_hair_" goes to HAIR even
            // on an accessory part, every other accessory material goes to ACCES, and a "_cloth_"
            // material whose name has neither "TOP" nor "BTM" is not filed at all.
            if (mat.name.Contains("_hair_"))
            {
                AddMaterialData(eMatKind.HAIR, mat);
            }
            else if (part == ChrDefine.ePart.ACC)
            {
                AddMaterialData(eMatKind.ACCES, mat);
            }
            else if (mat.name.Contains("_skin_"))
            {
                AddMaterialData(eMatKind.SKIN, mat);
            }
            else if (mat.name.Contains("_eye_"))
            {
                AddMaterialData(eMatKind.EYE, mat);
            }
            else if (mat.name.Contains("_cloth_"))
            {
                if (mat.name.Contains("TOP"))
                {
                    AddMaterialData(eMatKind.TOP, mat);
                }
                else if (mat.name.Contains("BTM"))
                {
                    AddMaterialData(eMatKind.BOTTOM, mat);
                }
            }
        }

        /// <summary>
        /// マテリアルデータをカテゴリデータに挿入
        /// </summary>
        private void AddMaterialData(eMatKind kind, Material mat)
        {
            if (m_MatData.ContainsKey(kind))
            {
                m_MatData[kind].mMaterials.Add(mat);
            }
            else
            {
                // The first material of a kind creates the entry with a one-item list; later ones
                // are appended above.
                m_MatData[kind] = new Data() { mMaterials = new List<Material>() { mat } };
            }
        }

        /// <summary>
        /// 色を適用
        /// </summary>
        public void Apply()
        {
            // SKIN and EYE reach ApplyColorByMaterial, but its switch has no case for them,
            // so they are stored and never applied.
            ApplyColorByMaterial(eColorKind.HAIR_1, m_ColorData[eColorKind.HAIR_1]);
            ApplyColorByMaterial(eColorKind.SKIN_1, m_ColorData[eColorKind.SKIN_1]);
            ApplyColorByMaterial(eColorKind.EYE_1, m_ColorData[eColorKind.EYE_1]);
            ApplyColorByMaterial(eColorKind.TOP_1, m_ColorData[eColorKind.TOP_1]);
            ApplyColorByMaterial(eColorKind.TOP_2, m_ColorData[eColorKind.TOP_2]);
            ApplyColorByMaterial(eColorKind.BOTTOM_1, m_ColorData[eColorKind.BOTTOM_1]);
            ApplyColorByMaterial(eColorKind.BOTTOM_2, m_ColorData[eColorKind.BOTTOM_2]);
            ApplyColorByMaterial(eColorKind.ACCES_1, m_ColorData[eColorKind.ACCES_1]);
            ApplyColorByMaterial(eColorKind.ACCES_2, m_ColorData[eColorKind.ACCES_2]);
        }

        /// <summary>
        /// Maps a color kind to a material kind and a property; a kind with no case does nothing.
        /// </summary>
        private void ApplyColorByMaterial(eColorKind colorKind, Color color)
        {
            switch (colorKind)
            {
                case eColorKind.HAIR_1:
                    // 髪色
                    SetMaterialColor(eMatKind.HAIR, color, _Color);
                    break;
                case eColorKind.TOP_1:
                    // 全色1
                    SetMaterialColor(eMatKind.TOP, color, _colorA);
                    break;
                case eColorKind.TOP_2:
                    // 全色2
                    SetMaterialColor(eMatKind.TOP, color, _colorB);

                    break;
                case eColorKind.BOTTOM_1:
                    // ボトム色1
                    SetMaterialColor(eMatKind.BOTTOM, color, _colorA);
                    break;
                case eColorKind.BOTTOM_2:
                    // ボトム色2
                    SetMaterialColor(eMatKind.BOTTOM, color, _colorB);
                    break;
                case eColorKind.ACCES_1:
                    // 全色1
                    SetMaterialColor(eMatKind.ACCES, color, _colorA);
                    break;
                case eColorKind.ACCES_2:
                    // 全色2
                    SetMaterialColor(eMatKind.ACCES, color, _colorB);
                    break;
            }
        }

        private void SetMaterialColor(eMatKind kind, Color color, int propNameId)
        {
            if (!m_MatData.ContainsKey(kind))
            {
                return;
            }

            for (int i = 0; i < m_MatData[kind].mMaterials.Count; i++)
            {
                Material mat = m_MatData[kind].mMaterials[i];

                // A name with "_NA_" never takes _colorA and one with "_NB_" never takes _colorB;
                // e.g. "x_NA_top" skips TOP_1 and receives only TOP_2.
                if (!CheckUseProp(mat, propNameId))
                {
                    continue;
                }

                // A material without the requested property gets the color on _Color instead; a
                // plain TOP material thus receives TOP_1 and then TOP_2 on _Color, and TOP_2 wins
                // because Apply writes it last.
                if (mat.HasProperty(propNameId))
                {
                    mat.SetColor(propNameId, color);
                }
                else
                {
                    mat.SetColor(_Color, color);
                }
            }
        }

        private bool CheckUseProp(Material mat, int propNameId)
        {
            // マテリアルの種類によって塗り分けを変更する処理
            // トップなどで使用される
            if (mat.name.Contains("_NA_"))
            {
                if (propNameId == _colorA)
                {
                    return false;
                }
            }
            else if (mat.name.Contains("_NB_"))
            {
                if (propNameId == _colorB)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 部位の色を設定
        /// </summary>
        public void SetPartColor(ChrDefine.ePart part, Color color)
        {
            // The second color defaults to white, so for TOP, BTM and ACC this resets the _2 kind
            // to white, while for HAR it is ignored.
            SetPartColor(part, color, Color.white);
        }

        /// <summary>
        /// 部位の色を設定
        /// </summary>
        public void SetPartColor(ChrDefine.ePart part, Color color1, Color color2)
        {
            // Parts other than these four leave ColorData unchanged, and nothing reaches the
            // materials until Apply is called.
            switch (part)
            {
                case ChrDefine.ePart.HAR:
                    m_ColorData[eColorKind.HAIR_1] = color1;
                    break;

                case ChrDefine.ePart.TOP:
                    m_ColorData[eColorKind.TOP_1] = color1;
                    m_ColorData[eColorKind.TOP_2] = color2;
                    break;

                case ChrDefine.ePart.BTM:
                    m_ColorData[eColorKind.BOTTOM_1] = color1;
                    m_ColorData[eColorKind.BOTTOM_2] = color2;
                    break;

                case ChrDefine.ePart.ACC:
                    m_ColorData[eColorKind.ACCES_1] = color1;
                    m_ColorData[eColorKind.ACCES_2] = color2;
                    break;
            }
        }
    }
}
