/*
 * Owns one instance of each user-data type listed in UserData.DATA_TYPE.UserDataDic, stored under
 * that type's flag value, and tracks in a 32-bit mask which data types are still pending.
 * Initialize must run first to create the instances. GetData by type maps the type to its flag and
 * then the flag to the instance. GetDataSerializer walks the bits of a flag mask and lets each
 * selected instance that is pending, or forced, write itself into one CoroutineManager serializer.
 */
using System.Collections.Generic;
using System;

namespace App
{
    public partial class UserDataManager : Zenlavan.SingletonGO<UserDataManager>
    {
        /// <summary>
        /// Keyed by the uint flag from DATA_TYPE rather than by type; only Initialize fills it.
        /// </summary>
        Dictionary<uint, IUserDataBase> m_UserDataDic = new Dictionary<uint, IUserDataBase>();
        //  外部送信用.
        uint    m_NeedUpdateDataF = 0xFFFFFFFF;
        //  データ更新フラグ設定.
        public void SetNeedUpdateF(uint dataf){ Utility.orFLAG(ref m_NeedUpdateDataF, dataf); }
        //  データ更新フラグ取得.
        public bool IsNeedUpdateF(uint dataf){ return Utility.tstFLAG(m_NeedUpdateDataF, dataf); }
        //  更新処理をしたらフラグデータを下げる.
        public void ClrNeedUpdateF(uint dataf){ Utility.clrFLAG(ref m_NeedUpdateDataF, dataf); }


        public void Initialize()
        {
            m_UserDataDic.Clear();
            // Setting every bit marks every data type as pending again after reinitialization.
            m_NeedUpdateDataF = 0xFFFFFFFF;
            // Each type is created through its parameterless constructor. A flag already taken
            // earlier in the enumeration is logged and skipped, so the first type enumerated for a
            // flag keeps it. A type whose instance is not an IUserDataBase is logged and left out.
            foreach (KeyValuePair<System.Type, uint> kv in UserData.DATA_TYPE.UserDataDic)
            {
                if (m_UserDataDic.ContainsKey(kv.Value))
                {
                    AppDebug.Debug.LogError("DATA_TYPE is Contains : {0}", kv.Value);
                    continue;
                }

                IUserDataBase userData = Activator.CreateInstance(kv.Key) as IUserDataBase;
                if (userData == null)
                {
                    AppDebug.Debug.LogError("CreateInstance Error : {0}", kv.Key);
                    continue;
                }

                m_UserDataDic[kv.Value] = userData;
            }
        }
        //  TYPEを指定して登録したデータを取得する.
        public TData GetData<TData>()
            where TData : class, IUserDataBase
        {
            // Needs two lookups, type to flag and then flag to instance; the second misses when
            // Initialize has not run or skipped this type. The stored instance itself is returned,
            // so edits through it persist.
            if (!UserData.DATA_TYPE.UserDataDic.ContainsKey(typeof(TData)))
            {
                AppDebug.Debug.LogWarning("TData is not register : {0}", typeof(TData));
                return null;
            }

            uint dataf = UserData.DATA_TYPE.UserDataDic[typeof(TData)];
            if (!m_UserDataDic.ContainsKey(dataf))
            {
                AppDebug.Debug.LogWarning("TData flag is not register : {0}", typeof(TData));
                return null;
            }

            return m_UserDataDic[dataf] as TData;
        }
        //  flagを指定して登録したデータを取得する.
        IUserDataBase GetData(uint dataf)
        {
            // Needs an exact key match, so a flag value holding several bits finds nothing unless
            // that combined value is a registered key.
            if (!m_UserDataDic.ContainsKey(dataf))
            {
                AppDebug.Debug.LogWarning("flag is not register : {0}", dataf);
                return null;
            }
            
            return m_UserDataDic[dataf];
        }
        //  dataf を指定してデータごとに処理.
        public Zenlavan.CoroutineManager.Serializer GetDataSerializer(uint dataf = 0x01, bool isForceUpdate = false)
        {
            // The default dataf of 0x01 selects only the bit 0 data type.
            Zenlavan.CoroutineManager.Serializer ser = Zenlavan.CoroutineManager.BeginSerializer();
            // データタイプごとに処理.
            for (int ii = 0; ii < 32; ii++)
            {
                // Tests bits 0 to 31 one at a time. For example, dataf 0x05 selects ii=0 (dft
                // 0x01) and ii=2 (dft 0x04). At ii=31 the int shift is negative, and the uint cast
                // gives 0x80000000.
                uint dft = (uint)(0x01 << ii);
                if( !Utility.tstFLAG(dataf, dft) ){ continue; }

                //  送信フラグと受信フラグを取り出して.                
                uint dataUpDf = Utility.tstFLAG2(dataf, dft);
                // Lookup and the pending check both use the value from Utility.tstFLAG2, not dft
                // itself.
                IUserDataBase data = GetData(dataUpDf);
                if (data == null) { continue; }

                //  送信データ設定.
                if (IsNeedUpdateF(dataUpDf) || isForceUpdate){ data.AccessSerializer(ser); }
            }
            return ser;
        }
    }
}
