/*
 * Loads character-creation data and sorts it for lookup. Three LocalParamBase record types
 * describe a color choice, a set of body-shape limits per gender, and a face or hair part, each
 * parsing its string columns into enums or a Color on read; VoiceParam records are handled
 * alongside them. ChrCreateParamCtrl.Setup runs four Setup steps, each taking a record dictionary
 * or fetching one from the LocalParamManager singleton, and splits it into lists by kind and
 * gender. The Get methods look records up by index in the same dictionaries, loading a dictionary
 * on first use if Setup has not run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App {
    /// <summary>
    /// One selectable color: kind says which group it belongs to, and color holds the color as a
    /// string that the Color property converts.
    /// </summary>
    public class ChrCreateColorParam : LocalParamBase {

        public string kind;
        public string color;
        public string name;


        public ChrCreateDefine.eColor EKind
        {
            get
            {
                return Utility.GetEnumParse(this.kind, ref this.m_EKind, ref this.m_EKindInit);
            }
        }
        private ChrCreateDefine.eColor m_EKind;
        private bool m_EKindInit = false;

        public UnityEngine.Color Color
        {
            get
            {
                // The string goes through a Utility helper, with m_Color and m_ColorInit passed by
                // ref as its cache slot.
                return Utility.GetColorFromStr(this.color, ref this.m_Color, ref this.m_ColorInit);
            }
        }
        private Color m_Color;
        private bool m_ColorInit = false;
    }
    /// <summary>
    /// Body-shape limits for one gender: each Min/Max pair gives a lower and upper bound, and the
    /// heightRate and weightRate fields are per-part coefficients.
    /// </summary>
    public class ChrCreateParam : LocalParamBase {

        public string gender;
        public float heightMin;     //身長下限値
        public float heightMax;     //身長上限値
        public float weightMin;     //体重下限値
        public float weightMax;     //体重上限値
        public float breastMin;     //ウエスト下限値
        public float breastMax;     //ウエスト上限値
        public float headMin;       //頭サイズ
        public float headMax;
        public float armMin;        //手足の太さ下限値
        public float armMax;        //手足の太さ上限値
        public float waistMin;      //太もも下限値
        public float waistMax;      //太もも上限値
        public float legMin;        //足首下限値
        public float legMax;        //足首上限値
        public float headScaleRate;     //頭のサイズのレート値
        public float heightRateArm;     //足の太さに加算される身長の係数
        public float heightRateHip;     //お尻の太さに加算される身長の係数
        public float heightRateWaist;   //腰の太さに加算される身長の係数
        public float heightRateLeg;     //脚の太さに加算される身長の係数
        public float weightRateArm;     //足の太さに加算される体重の係数
        public float weightRateHip;     //お尻の太さに加算される体重の係数
        public float weightRateWaist;   //腰の太さに加算される体重の係数
        public float weightRateLeg;     //脚の太さに加算される体重の係数


        public ChrDefine.eGender EGender
        {
            get
            {
                // SetupChrCreateParam compares this only with MALE and FEMALE, so a record whose
                // gender parses to anything else is never chosen.
                return Utility.GetEnumParse(this.gender, ref this.m_EGender, ref this.m_EGenderInit);
            }
        }
        private ChrDefine.eGender m_EGender;
        private bool m_EGenderInit = false;
    }
    /// <summary>
    /// One face or hair choice for a gender; kind is parsed to ChrDefine.ePart and gender to
    /// eGender, and partsName starts as an empty string rather than null.
    /// </summary>
    public class ChrCreatePartsParam : LocalParamBase {

        public string kind;
        public string gender;
        public string name;
        public string partsName = string.Empty;         //パーツ名


        public ChrDefine.ePart EKind
        {
            get
            {
                return Utility.GetEnumParse(this.kind, ref this.m_EKind, ref this.m_EKindInit);
            }
        }
        private ChrDefine.ePart m_EKind;
        private bool m_EKindInit = false;

        public ChrDefine.eGender EGender
        {
            get
            {
                return Utility.GetEnumParse(this.gender, ref this.m_EGender, ref this.m_EGenderInit);
            }
        }
        private ChrDefine.eGender m_EGender;
        private bool m_EGenderInit = false;
    }
    /// <summary>
    /// Holds the character-creation lists and their four source dictionaries. The public properties
    /// hand out the live lists, so callers see later additions and can change the lists too. Every
    /// list starts empty and both ChrCreateParam fields start as blank instances, so no getter
    /// returns null even when nothing was loaded.
    /// </summary>
    public class ChrCreateParamCtrl {

        public List<ChrCreatePartsParam> MaleFaceList { get { return this.m_MaleFaceList; } }
        public List<ChrCreatePartsParam> FemaleFaceList { get { return this.m_FemaleFaceList; } }
        public List<ChrCreatePartsParam> MaleHairList { get { return this.m_MaleHairList; } }
        public List<ChrCreatePartsParam> FemaleHairList { get { return this.m_FemaleHairList; } }
        public List<ChrCreateColorParam> CmnColorList { get { return this.m_CmnColorList; } }
        public List<ChrCreateColorParam> SkinColorList { get { return this.m_SkinColorList; } }
        public ChrCreateParam MaleParam { get { return this.m_MaleParam; } }
        public ChrCreateParam FemaleParam { get { return this.m_FemaleParam; } }
        public List<VoiceParam> MaleVoiceList { get { return this.m_MaleVoiceList; } }
        public List<VoiceParam> FemaleVoiceList { get { return this.m_FemaleVoiceList; } }


        private List<ChrCreatePartsParam> m_MaleFaceList = new List<ChrCreatePartsParam>();
        private List<ChrCreatePartsParam> m_FemaleFaceList = new List<ChrCreatePartsParam>();
        private List<ChrCreatePartsParam> m_MaleHairList = new List<ChrCreatePartsParam>();
        private List<ChrCreatePartsParam> m_FemaleHairList = new List<ChrCreatePartsParam>();
        private List<ChrCreateColorParam> m_CmnColorList = new List<ChrCreateColorParam>();
        private List<ChrCreateColorParam> m_SkinColorList = new List<ChrCreateColorParam>();
        private ChrCreateParam m_MaleParam = new ChrCreateParam();
        private ChrCreateParam m_FemaleParam = new ChrCreateParam();
        private List<VoiceParam> m_MaleVoiceList = new List<VoiceParam>();
        private List<VoiceParam> m_FemaleVoiceList = new List<VoiceParam>();
        /// <summary>
        /// Each dictionary is keyed by the record index used in the Get methods, and is passed to a
        /// Setup method, fetched from LocalParamManager, or left null until the first Get call
        /// loads it.
        /// </summary>
        private Dictionary<string, LocalParamBase> m_PartsDic;
        private Dictionary<string, LocalParamBase> m_ColorDic;
        private Dictionary<string, LocalParamBase> m_ParamDic;
        private Dictionary<string, LocalParamBase> m_VoiceDic;

        /// Setup
        public void Setup()
        {
            // The four steps are independent: each warns and returns on its own when its data is
            // missing, and the rest still run.
            this.SetupPartsParam();
            this.SetupColorParam();
            this.SetupChrCreateParam();
            this.SetupVoiceParam();
        }
        /// <summary>
        /// dic lets a caller pass records in directly; it must hold only ChrCreatePartsParam
        /// values, because the loop casts every value to that type and throws InvalidCastException
        /// on any other.
        /// </summary>
        public void SetupPartsParam(Dictionary<string, LocalParamBase> dic = null)
        {
            if (dic == null)
            {
                this.m_PartsDic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreatePartsParam>();
            }
            else
            {
                this.m_PartsDic = dic;
            }

            if (this.m_PartsDic == null)
            {
                AppDebug.Debug.LogWarning("ChrCreatePartsParam not found");
                return;
            }

            // The lists are only appended to and never cleared, so a second call adds every face
            // and hair record again.
            foreach (ChrCreatePartsParam param in this.m_PartsDic.Values)
            {
                // Only FAC and HAR records are sorted; other part kinds, and records whose gender
                // is neither MALE nor FEMALE, stay in the dictionary but go into no list. For
                // example, a FAC record with gender FEMALE ends up in FemaleFaceList and nowhere
                // else.
                switch (param.EKind)
                {
                    case ChrDefine.ePart.FAC:
                        if (param.EGender == ChrDefine.eGender.MALE)
                        {
                            this.m_MaleFaceList.Add(param);
                        }
                        else if (param.EGender == ChrDefine.eGender.FEMALE)
                        {
                            this.m_FemaleFaceList.Add(param);
                        }
                        break;
                    case ChrDefine.ePart.HAR:
                        if (param.EGender == ChrDefine.eGender.MALE)
                        {
                            this.m_MaleHairList.Add(param);
                        }
                        else if (param.EGender == ChrDefine.eGender.FEMALE)
                        {
                            this.m_FemaleHairList.Add(param);
                        }
                        break;
                }
            }
        }
        public void SetupColorParam(Dictionary<string, LocalParamBase> dic = null)
        {
            if (dic == null)
            {
                this.m_ColorDic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreateColorParam>();
            }
            else
            {
                this.m_ColorDic = dic;
            }

            if (this.m_ColorDic == null)
            {
                AppDebug.Debug.LogWarning("ChrCreateColorParam not found");
                return;
            }

            foreach (ChrCreateColorParam param in this.m_ColorDic.Values)
            {
                // CMN and SKIN are the only kinds that go into lists; any other color kind can be
                // reached only through GetColorParam.
                switch (param.EKind)
                {
                    case ChrCreateDefine.eColor.CMN:
                        this.m_CmnColorList.Add(param);
                        break;
                    case ChrCreateDefine.eColor.SKIN:
                        this.m_SkinColorList.Add(param);
                        break;
                }
            }
        }
        public void SetupChrCreateParam(Dictionary<string, LocalParamBase> dic = null)
        {
            if (dic == null)
            {
                this.m_ParamDic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreateParam>();
            }
            else
            {
                this.m_ParamDic = dic;
            }

            if (this.m_ParamDic == null)
            {
                AppDebug.Debug.LogWarning("ChrCreateParam not found");
                return;
            }

            // Each matching record overwrites the one before, so with several MALE records the
            // last in dictionary enumeration order becomes MaleParam; if none match, the blank
            // default instance stays.
            foreach (ChrCreateParam param in this.m_ParamDic.Values)
            {
                if (param.EGender == ChrDefine.eGender.MALE)
                {
                    this.m_MaleParam = param;
                }
                else if (param.EGender == ChrDefine.eGender.FEMALE)
                {
                    this.m_FemaleParam = param;
                }
            }
        }
        public void SetupVoiceParam(Dictionary<string, LocalParamBase> dic = null)
        {
            if (dic == null)
            {
                this.m_VoiceDic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<VoiceParam>();
            }
            else
            {
                this.m_VoiceDic = dic;
            }

            if (this.m_VoiceDic == null)
            {
                AppDebug.Debug.LogWarning("VoiceParam not found");
                return;
            }

            // Voices are split by gender only, with no kind check, and like the other lists these
            // are appended to on every call.
            foreach (VoiceParam param in this.m_VoiceDic.Values)
            {
                if (param.EGender == ChrDefine.eGender.MALE)
                {
                    this.m_MaleVoiceList.Add(param);
                }
                else if (param.EGender == ChrDefine.eGender.FEMALE)
                {
                    this.m_FemaleVoiceList.Add(param);
                }
            }
        }
        /// <summary>
        /// Looks a part up by index. If no dictionary is stored yet, this fetches one from
        /// LocalParamManager and keeps it, but it stores only the dictionary and does not fill the
        /// face and hair lists.
        /// </summary>
        public ChrCreatePartsParam GetPartsParam(string index)
        {
            if (this.m_PartsDic == null)
            {
                var dic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreatePartsParam>();
                if (dic != null)
                {
                    this.m_PartsDic = dic;
                }
                else
                {
                    AppDebug.Debug.LogWarning("ChrCreatePartsParam not found");
                    return null;
                }
            }

            // A missing key logs a warning and returns null, while a null index makes the
            // Dictionary lookup throw ArgumentNullException.
            if (!this.m_PartsDic.ContainsKey(index))
            {
                AppDebug.Debug.LogWarning("GetPartsParam not found : {0}", index);
                return null;
            }

            // The as cast returns null instead of throwing when the stored value has another type.
            return this.m_PartsDic[index] as ChrCreatePartsParam;
        }
        /// <summary>
        /// Follows the same lazy-load, missing-key and cast rules as GetPartsParam, applied to the
        /// color dictionary.
        /// </summary>
        public ChrCreateColorParam GetColorParam(string index)
        {
            if (this.m_ColorDic == null)
            {
                var dic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreateColorParam>();
                if (dic != null)
                {
                    this.m_ColorDic = dic;
                }
                else
                {
                    AppDebug.Debug.LogWarning("ChrCreateColorParam not found");
                    return null;
                }
            }

            if (!this.m_ColorDic.ContainsKey(index))
            {
                AppDebug.Debug.LogWarning("GetColorParam not found : {0}", index);
                return null;
            }

            return this.m_ColorDic[index] as ChrCreateColorParam;
        }

        /// <summary>
        /// Lookup by index reaches any record, even when several share a gender and MaleParam or
        /// FemaleParam holds only one of them.
        /// </summary>
        public ChrCreateParam GetChrCreateParam(string index)
        {
            if (this.m_ParamDic == null)
            {
                var dic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<ChrCreateParam>();
                if (dic != null)
                {
                    this.m_ParamDic = dic;
                }
                else
                {
                    AppDebug.Debug.LogWarning("ChrCreateParam not found");
                    return null;
                }
            }

            if (!this.m_ParamDic.ContainsKey(index))
            {
                AppDebug.Debug.LogWarning("GetChrCreateParam not found : {0}", index);
                return null;
            }

            return this.m_ParamDic[index] as ChrCreateParam;
        }

        public VoiceParam GetVoiceParam(string index)
        {
            if (this.m_VoiceDic == null)
            {
                var dic = Zenlavan.SingletonGO<LocalParamManager>.Instance.GetData<VoiceParam>();
                if (dic != null)
                {
                    this.m_VoiceDic = dic;
                }
                else
                {
                    AppDebug.Debug.LogWarning("VoiceParam not found");
                    return null;
                }
            }

            if (!this.m_VoiceDic.ContainsKey(index))
            {
                AppDebug.Debug.LogWarning("GetVoiceParam not found : {0}", index);
                return null;
            }

            return this.m_VoiceDic[index] as VoiceParam;
        }
    }
}
