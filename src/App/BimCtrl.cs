/*
 * Manages a character's pouch of Bim items and the Bim objects it throws, as a Unity component
 * synced over Photon. A list of BimInfo slots holds an id, a type and a count for each slot.
 * AddBim, ConsumeBim, CastPouch and the setters change that list and refresh mCurrentBimIndex, the
 * selected slot's id, which OnPhotonSerializeView streams to other clients. Init must run before
 * most methods do anything, and SetResBimParam and SetOwner must supply the parameter source and
 * owner that lookups, throws and Update use. Throws spawn pooled objects either locally or through
 * a buffered RPC, and each frame Update resizes the pouch, prunes destroyed throws and runs each
 * slot's CheckIllegal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App{
	/// <summary>
	/// ｸﾞﾚﾈｰﾄﾞ操作.
	/// </summary>
	public class BimCtrl : MonoBehaviour,IPunObservable{
		/// <summary>
		/// Upper bound on slot count: Init defaults to it and Resize rejects anything above it.
		/// </summary>
		public const int POUCH_MAX = 4;
		/// <summary>
		/// Cap on the count one slot can hold. AddBim spills any excess into empty slots, and
		/// SetDefaultPouch adds exactly this many.
		/// </summary>
		private static readonly int BIM_MAX = 8;
		/// <summary>
		/// Cap on live thrown objects per type kept by AddCreateList; the oldest is removed once a
		/// new one would exceed it.
		/// </summary>
		private static readonly int BIM_CREATE_MAX = 4;
		private LocalParamGetter<BimParam> mResBimParam;
		/// <summary>
		/// Set only by Init; until then most public methods return early with null, 0 or false.
		/// </summary>
		private bool m_IsInit = false;

		private PhotonView myPV;
		/// <summary>
		/// Id of the selected slot, refreshed after pouch changes and sent by the owner to remote
		/// copies through OnPhotonSerializeView.
		/// </summary>
		public string mCurrentBimIndex;//ﾍﾞｱ用

		public void SetResBimParam(LocalParamGetter<BimParam> res){
			mResBimParam = res;
		}

		/// <summary>
		/// Per-type lists of this controller's thrown objects, oldest first; destroyed entries are
		/// dropped in Update.
		/// </summary>
		Dictionary<BimDefine.eBimType,List<Bim>> m_CreateList = new Dictionary<BimDefine.eBimType,List<Bim>>();
		public Dictionary<BimDefine.eBimType,List<Bim>> CreateList{get{return m_CreateList;}}

		List<BimInfo> m_BimList = new List<BimInfo>();
		public int BimPouchCount { get { return m_BimList.Count; } }
		/// <summary>
		/// BIMﾎﾟｰﾁ情報の取得.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public BimInfo GetBimPouch(int index){
			// An index at or past the end yields null instead of throwing.
			if (m_BimList.Count <= index )
			{
				return null;
			}
			return m_BimList [index];
		}
		/// <summary>
		/// 選択中BIMの情報の取得.
		/// </summary>
		/// <returns></returns>
		public BimInfo GetCurrentBimInfo(){
			if (m_BimList.Count <= mCurrentPouchId )
			{
				AppDebug.Debug.LogWarning("GetCurrentBimInfo : index over flow : index("+mCurrentPouchId+"), size("+m_BimList.Count+")" );
				return null;
			}
			return m_BimList [mCurrentPouchId];
		}

		int mCurrentPouchId;
		public int CurrentPouchId{get{return mCurrentPouchId;}}

		private Character m_Owner;
		public void SetOwner(Character chr){
			m_Owner = chr;
		}

		void Awake(){
			myPV = PhotonView.Get (this);
		}

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
			// Pouch size follows the owner's current PouchMax every frame; Resize ignores the call
			// before Init, when the size is unchanged, or when it is outside 1..POUCH_MAX.
			if (null != m_Owner)
			{
				Resize(m_Owner.ParamCurrent.PouchMax);
			}
			UpdateCreateList ();
			UpdateCheckIllegal ();
		}

		/// <summary>
		/// ﾈｯﾄ先にｼﾘｱﾗｲｽされる情報.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="info"></param>
		public void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info){
			// The owning client writes the selected id and every other client overwrites its copy
			// with the received value, so remote copies read the owner's selection.
			if (stream.isWriting) {
				stream.SendNext (mCurrentBimIndex);
			}else{
				mCurrentBimIndex = (string)stream.ReceiveNext ();
			}
		}

		/// <summary>
		/// Builds pouchSize empty slots (id empty, type -1, count 0, no param) and selects slot 0;
		/// calling it again discards all contents.
		/// </summary>
		public void Init(int pouchSize = POUCH_MAX){

			m_BimList.Clear ();
			for(int i=0; i<pouchSize; i++){
				BimInfo work = new BimInfo (string.Empty, -1, 0, null);
				m_BimList.Add (work);
			}


			mCurrentPouchId = 0;
			m_IsInit = true;
		}

		public void Resize(int size){
			if (!m_IsInit) {
				return;
			}

			// A size outside 1..POUCH_MAX is ignored, not clamped.
			if( size < 1 || size > POUCH_MAX){
				return;
			}
			if (m_BimList.Count == size)
			{
				return;
			}

			// Shrinking drops slots from the end, contents included, and pulls the selection back
			// into range: going from 4 to 2 with slot 3 selected leaves slot 1 selected. Growing
			// appends empty slots.
			if (m_BimList.Count > size)
			{
				while (m_BimList.Count > size){
					m_BimList.RemoveAt (m_BimList.Count - 1);
				}
				if (mCurrentPouchId > size - 1) {
					mCurrentPouchId = size - 1;	
				}
			}else{
				for (int i = size - m_BimList.Count; i > 0; --i) {
					BimInfo point = new BimInfo (string.Empty, -1, 0, null);
					m_BimList.Add (point);
				}
			}
		}

		public void SetDefaultPouch(){
			AddDefaultPouch (BIM_MAX);
		}
		public void AddDefaultPouch(int num){
			// The tutorial always uses the built-in default id. Otherwise the stage's defaultBimId
			// is used when stage params exist, and a non-empty id from the owner's skill
			// controller overrides both.
			string id = BimDefine.DEFAULT_CRACKER_ID;
			if (LocalSystem<GameFlowManager>.Instance.IsTutorial ()) {
				AddBim (id, num);
				return;
			}
			var param = PUNUtil.GetPUN().StageParam;
			if (param != null)
			{
				id = param.defaultBimId;
			}

			var replace = m_Owner.GetBimSkillCtrl.GetCreateBimId(id);
			if (!string.IsNullOrEmpty(replace))
			{
				id = replace;
			}

			AddBim (id, num);
		}
		/// <summary>
		/// Evicts from the front until there is room: with 4 objects of a type, the oldest is
		/// removed (Remove(true) if still present) and the new one is appended, keeping 4.
		/// </summary>
		private void AddCreateList(BimDefine.eBimType type,Bim bim){
			if (m_CreateList.ContainsKey(type)) {
				var list = m_CreateList [type];
				if (list.Count >= BIM_CREATE_MAX) {
					while(list.Count >= BIM_CREATE_MAX){
						if (list [0] != null) {
							list [0].Remove(true);
						}
						list.RemoveAt (0);
					}
				}
				m_CreateList [type].Add (bim);
			} else {
				m_CreateList [type] = new List<Bim> () { bim };
			}
		}
		private void UpdateCreateList(){
			foreach (KeyValuePair<BimDefine.eBimType, List<Bim>> pair in m_CreateList) {
				// The index advances only when nothing was removed, so consecutive null entries
				// are all caught.
				for(int i=0; i<pair.Value.Count; ){
					// Unity components compare equal to null once destroyed, so this also drops
					// thrown objects that have been destroyed.
					if (null == pair.Value [i]) {
						pair.Value.RemoveAt (i);
					}else{
						++i;
					}
				}
			}
		}
		private void UpdateCheckIllegal(){
			for(int i=0; i<m_BimList.Count; i++){
				BimInfo info = m_BimList[i];
				info.CheckIllegal ();
			}
		}

		/// <summary>
		/// Takes a display model from the "_dummy" pool, attaches it to the owner's given bone at a
		/// local offset, sets its rotation from Euler degrees, and multiplies its scale by
		/// modelScaleRate.
		/// </summary>
		public GameObject CreateDummy(HumanBodyBones bone,Vector3 offset,Vector3 ofsRot,BimParam info){
			ObjectPool pool = this.GetGranadePool (info.modelName,true);
			var ins = pool.Instantiate (null);

			m_Owner.AttachToBone (bone, ins);
			ins.GetComponent<BimParts> ().Disp (info.partsNo);
			ins.transform.localPosition = offset;
			ins.transform.localRotation = Quaternion.Euler (ofsRot);
			ins.transform.localScale *= info.modelScaleRate;

			return ins;
		}

		/// <summary>
		/// Spawns and launches the object on this client only, with no RPC. It is always added to
		/// the create list, and it is registered with BimManager under the owner's team and id when
		/// that manager exists.
		/// </summary>
		public void CreateAndThrow(Vector3 position,Vector3 throwForce,string index,int selfId,int targetId,float lifeOption = -1){
			BimParam info = this.GetBimParam (index);
			if (null == info) {
				AppDebug.Debug.LogError ("Not Found Bim Param : " + index);
				return;
			}
			ObjectPool pool = GetGranadePool (info.modelName,false);
			var ins = pool.Instantiate (null);
			ins.GetComponent<BimParts> ().Disp (info.partsNo);
			ins.transform.position = position;
			ins.transform.localScale *= info.modelScaleRate;
			Bim bim = ins.GetComponent<Bim> ();
			bim.ResourceIndex = index;
			bim.OwnerChrId = selfId;
			bim.ThrowForce = throwForce;
			bim.NavTarget.SetTarget (targetId);
			bim.SendFirstRot = m_Owner.transform.rotation;
			bim.LifeOption = lifeOption;

			AddCreateList (info.EBimType, bim);

			if (null != LocalSystem<BimManager>.Instance) {
				LocalSystem<BimManager>.Instance.AddTeamBim (bim, m_Owner.TeamId);
				LocalSystem<BimManager>.Instance.AddPlayerBim (bim, m_Owner.UniqueId);
			}
		}
		public void CreateAndThrowOnNet(Vector3 position,Vector3 throwForce,string index,int selfId,int targetId,float lifeOption = -1){
			BimParam info = this.GetBimParam (index);
			if (null == info) {
				AppDebug.Debug.LogError ("Not Found Bim Param : " + index);
				return;
			}
			// The packed order must match the casts in CreateBimRPC: id string, owner id int,
			// target id int, life float.
			object[] data = new object[] { index,selfId,targetId, lifeOption };
			// The caller allocates the view id, so every client gives the spawned object the same
			// PhotonView id.
			int viewId = PhotonNetwork.AllocateViewID ();

			// AllBuffered runs CreateBimRPC on every client, this one and later joiners included,
			// so on this path spawning happens only inside the RPC.
			myPV.RPC ("CreateBimRPC", PhotonTargets.AllBuffered, throwForce,position,data,myPV.owner,viewId,m_Owner.transform.rotation);
		}
		//ﾊﾞｲﾑの発射時に併せてBimﾊﾟﾗﾒｰﾀのﾊﾟｰﾂ表示変更が必要です
		[PunRPC]
		public void CreateBimRPC(Vector3 throwForce,Vector3 pos,object[] data,PhotonPlayer player,int id,Quaternion firstRot){
			BimParam info = this.GetBimParam ((string)data [0]);
			if (info == null) {
				AppDebug.Debug.LogError ("CreateBimRPC Not Found Bim Param : " + (string)data [0]);
				return;
			}
			ObjectPool pool = GetGranadePool (info.modelName,false);
			var ins = pool.Instantiate (null);
			ins.GetComponent<BimParts> ().Disp (info.partsNo);
			ins.transform.position = pos;
			ins.transform.localScale *= info.modelScaleRate;
			Bim bim = ins.GetComponent<Bim> ();
			bim.ResourceIndex = (string)data [0];
			bim.OwnerChrId = (int)data [1];
			bim.ThrowForce = throwForce;
			bim.NavTarget.SetTarget ((int)data [2]);
			bim.MyPV.viewID = id;
			bim.SendFirstRot = firstRot;
			bim.LifeOption = (float)data [3];
			// Only the owning client tracks the object in its create list, so the per-type cap is
			// applied once, on the owner's side.
			if (player == myPV.owner) {
				AddCreateList (info.EBimType, bim);
			}

			if (null != LocalSystem<BimManager>.Instance) {
				LocalSystem<BimManager>.Instance.AddTeamBim (bim, m_Owner.TeamId);
				LocalSystem<BimManager>.Instance.AddPlayerBim (bim, m_Owner.UniqueId);
			}
		}

		private ObjectPool GetGranadePool(string modelName,bool isDummy){
			// The pool key is the model name, with "_dummy" appended for display copies.
			return LocalSystem<PoolManager>.Instance.GetPool(modelName+(isDummy?"_dummy":string.Empty));
		}

		/// <summary>
		/// Overwrites a slot directly, with no BIM_MAX cap or merging, and does not refresh
		/// mCurrentBimIndex.
		/// </summary>
		public void SetBim(int index, string type, int num) {
			if(!m_IsInit)
			{
				return;
			}
			if (m_BimList.Count <= index)
			{
				return;
			}
			m_BimList[index].m_Id = type;
			m_BimList[index].m_Type = (int)BimDefine.GetBimTypeFromName(type);
			m_BimList[index].m_Num = num;
			m_BimList[index].m_Param = mResBimParam.Get(type);
		}
		/// <summary>
		/// 指定BIMﾊﾟﾗﾒｰﾀの回収後残存.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="num"></param>
		/// <returns></returns>
		public int CalcRemainBim(string id,int num){
			if(!m_IsInit)
			{
				return 0;
			}
			// Runs the same steps as AddBim without changing any slot and returns how many of num
			// would not fit. Example: one slot holds 6 of id, another slot is empty, and num is 5;
			// the first loop leaves 3 over the cap of 8, the empty slot absorbs them, and the
			// result is 0. With no empty slot the result is 3.
			int work = num;
			for (int i = 0; i < m_BimList.Count; ++i)
			{
				if (m_BimList[i].m_Id == id)
				{
					int rem = m_BimList[i].m_Num;
					rem += work;
					work = 0;
					if(rem > BIM_MAX)
					{
						work = rem - BIM_MAX;
					}
				}
			}
			for (int i = 0; i < m_BimList.Count; ++i)
			{
				if (work > 0 && m_BimList[i].m_Num <= 0)
				{
					int rem = work;
					work = 0;
					if(rem > BIM_MAX)
					{
						work = rem - BIM_MAX;
					}
				}
			}
			return work;
		}

		/// <summary>
		/// Online, sends the add only to the owning client, which applies it and shows the pickup
		/// message; offline, adds directly without the message.
		/// </summary>
		public void AddBimCalledFromMasterClient(string id,int num){
			if (PUNUtil.IsOnline ()) {
				myPV.RPC ("AddBimRPC", myPV.owner, id, num);
			} else {
				AddBim (id, num);
			}
		}
		[PunRPC]
		public void AddBimRPC(string id,int num){
			// Other clients' copies ignore the call, so the count changes only on the owner.
			if (!myPV.isMine) {
				return;
			}
			var param = GetBimParam (id);
			if (null != param) {
				LocalSystem<PointMessageManager>.Instance.AddMassageItem ("pnt_msg_bim_get", param.bimName,num);
			}
			AddBim (id, num);
		}
		/// <summary>
		/// 指定BIMﾊﾟﾗﾒｰﾀの追加.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="num"></param>
		/// <returns></returns>
		public int AddBim(string id,int num){
			if(!m_IsInit)
			{
				return 0;
			}
			// First tops up slots already holding id, then places the rest in empty slots, each
			// capped at BIM_MAX, and returns what did not fit. Example: a slot holds 7 and num is
			// 4; that slot becomes 8 and 3 go to the first empty slot, or 3 is returned if no slot
			// is empty.
			int work = num;
			//添え字なしから検索
			for (int i = 0; i < m_BimList.Count; ++i)
			{
				if (m_BimList[i].m_Id == id)
				{
					m_BimList[i].m_Num += work;
					work = 0;
					if(m_BimList[i].m_Num > BIM_MAX)
					{
						work = m_BimList[i].m_Num - BIM_MAX;
						m_BimList[i].m_Num = BIM_MAX;
					}
				}
			}
			//添え字ありから検索
			for (int i = 0; i < m_BimList.Count; ++i)
			{
				if (work > 0 && m_BimList[i].m_Num <= 0)
				{
					m_BimList[i].m_Id = id;
					m_BimList[i].m_Param = mResBimParam.Get(id);
					// Here the type comes from the looked-up param, while SetBim and
					// SetSynthesizedBim derive it from the id.
					m_BimList[i].m_Type = (int)m_BimList[i].m_Param.EBimType;
					m_BimList[i].m_Num = work;
					work = 0;
					if(m_BimList[i].m_Num > BIM_MAX)
					{
						work = m_BimList[i].m_Num - BIM_MAX;
						m_BimList[i].m_Num = BIM_MAX;
					}
				}
			}
			mCurrentBimIndex = this.GetCurrentBimParamIndex ();
			return work;
		}
		/// <summary>
		/// 指定BIMﾊﾟﾗﾒｰﾀの減算.
		/// </summary>
		/// <returns></returns>
		public BimParam ConsumeBim(){
			if(!m_IsInit)
			{
				return null;
			}
			if (m_BimList.Count > mCurrentPouchId)
			{
				// The param is read before the decrement, so the last item still returns it. When
				// the count reaches 0 the slot is cleared, and mCurrentBimIndex becomes the empty
				// string.
				BimInfo info = m_BimList [mCurrentPouchId];
				BimParam ret = info.m_Param;
				info.m_Num--;
				if(info.m_Num <= 0)
				{
					info.Clear ();
					mCurrentBimIndex = this.GetCurrentBimParamIndex ();
				}
				return ret;
			}
			return null;
		}
		/// <summary>
		/// BIMの初期化.
		/// </summary>
		public void ClearBim(){
			if(!m_IsInit)
			{
				return;
			}
			for (int i = 0; i < m_BimList.Count; ++i)
			{
				m_BimList[i].Clear();
			}
			// Resets the selection to the first slot after every slot is emptied.
			mCurrentPouchId = 0;
			mCurrentBimIndex = this.GetCurrentBimParamIndex ();
		}
		/// <summary>
		/// 要求された情報.
		/// </summary>
		/// <returns></returns>
		public BimParam GetCurrentBimParam(){
			if(!m_IsInit)
			{
				return null;
			}
			BimParam ret = null;
			// Returns null when the selected slot's count is 0 or below, whatever its id.
			if (m_BimList.Count > mCurrentPouchId && m_BimList[mCurrentPouchId].m_Num > 0) {
				ret = m_BimList[mCurrentPouchId].m_Param;
			}
			return ret;
		}

		/// <summary>
		/// ベア用の選択中IDﾊﾟﾗﾒｰﾀの取得.
		/// </summary>
		/// <returns></returns>
		public BimParam GetCurrentBimParamFromCurrentIndex(){
			if(!m_IsInit)
			{
				return null;
			}
			// Uses the synced id instead of the slot list, so on a remote copy it reflects the
			// owner's selection as last received.
			if( mCurrentBimIndex == null )
			{
				return null;
			}
			var res = this.GetBimParam (mCurrentBimIndex);
			return res;
		}

		/// <summary>
		/// 要求された情報.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentBimParamIndex(){
			if(!m_IsInit)
			{
				return null;
			}
			string ret = null;
			// Returns the slot id even when its count is 0; an emptied slot gives the empty
			// string.
			if (m_BimList.Count > mCurrentPouchId) {
				ret = m_BimList[mCurrentPouchId].m_Id;
			}
			return ret;
		}
		/// <summary>
		/// BIMﾊﾟﾗﾒｰﾀの取得.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public BimParam GetBimParam(string index){
			var res = mResBimParam.Get (index);
			return res;
		}
		/// <summary>
		/// 選択中BIMの個数の取得.
		/// </summary>
		/// <returns></returns>
		public int GetCurrentBimNum(){
			if(!m_IsInit)
			{
				return 0;
			}
			int ret = 0;
			if (m_BimList.Count > mCurrentPouchId) {
				ret = m_BimList[mCurrentPouchId].m_Num;
			}
			return ret;
		}
		/// <summary>
		/// 全BIMの個数の取得.
		/// </summary>
		/// <returns></returns>
		public int GetTotalBimNum(){
			if(!m_IsInit)
			{
				return 0;
			}
			int ret = 0;
			for (int i = 0; i < m_BimList.Count; ++i) {
				ret += m_BimList[i].m_Num;
			}
			return ret;
		}
		/// <summary>
		/// 選択中BIMIDを設定.
		/// </summary>
		/// <param name="id"></param>
		public void SetCurrentPouchId(int id){
			if(!m_IsInit)
			{
				return;
			}
			// An index at or past the end is ignored and the selection stays unchanged.
			if (m_BimList.Count > id) {
				mCurrentPouchId = id;
				mCurrentBimIndex = this.GetCurrentBimParamIndex ();
			}
		}
		/// <summary>
		/// ﾎﾟｰﾁの放出.
		/// ｱｲﾃﾑの生成をﾏｽﾀだけが行うように変更したので.
		/// このﾒｿｯﾄﾞもRPCを返すようになりました(;.;)
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isRelic"></param>
		public void CastPouch(int id,bool isRelic = false){
			if(!m_IsInit)
			{
				return;
			}
			// Only an active slot is dropped. Its id and whole count go to ItemManager as a drop
			// 0.5 above this object, then the slot is emptied.
			if( IsActivePouch(id) ) {
				Vector3 pos = this.transform.position;
				pos.y += 0.5f;
				LocalSystem<ItemManager>.Instance.ReqCreateDropItem(m_BimList [id].m_Id, m_BimList [id].m_Num, pos, m_Owner.UniqueId, isRelic);
				m_BimList [id].m_Id = string.Empty;
				m_BimList [id].m_Type = -1;
				m_BimList [id].m_Num = 0;
				m_BimList [id].m_Param = null;
				mCurrentBimIndex = this.GetCurrentBimParamIndex ();
			}
		}
		/// <summary>
		/// 使用中ﾎﾟｰﾁ列の取得.
		/// </summary>
		/// <returns></returns>
		public List<int> GetActivePouchIdList(){
			if(!m_IsInit)
			{
				return null;
			}
			List<int> ans = new List<int>();
			for (int i = 0; i < m_BimList.Count; ++i) {
				if (this.IsActivePouch (i)) {
					ans.Add (i);
				}
			}
			return ans;
		}
		/// <summary>
		/// 合成先進化BIMIDを設定.
		/// </summary>
		/// <param name="pouchId"></param>
		/// <param name="synthesizedBimId"></param>
		public void SetSynthesizedBim(int pouchId, string synthesizedBimId){
			if(!m_IsInit)
			{
				return;
			}
			// Replaces the id, type and param in place but keeps the count, so the synthesized
			// item keeps the slot's quantity.
			if (m_BimList.Count > pouchId && pouchId>=0) {
				m_BimList [pouchId].m_Id = synthesizedBimId;
				m_BimList [pouchId].m_Type = (int)BimDefine.GetBimTypeFromName(synthesizedBimId);
				m_BimList [pouchId].m_Param = this.GetBimParam(synthesizedBimId);
				mCurrentBimIndex = this.GetCurrentBimParamIndex ();
			}
		}
		/// <summary>
		/// ﾎﾟｰﾁの使用中か判定.
		/// </summary>
		/// <param name="pouchId"></param>
		/// <returns></returns>
		public bool IsActivePouch(int pouchId) {
			if(!m_IsInit)
			{
				return false;
			}
			// A slot is active only when it has a non-empty id, a type other than -1 and a
			// positive count.
			return	m_BimList.Count > pouchId &&
				pouchId>=0 &&
				!string.IsNullOrEmpty(m_BimList[pouchId].m_Id) &&
				m_BimList[pouchId].m_Type != -1 &&
				m_BimList[pouchId].m_Num > 0;
		}

		[Serializable]
		public class BimInfo{
			private Utility.CryptInt m_TypeOrg = new Utility.CryptInt(-1);
			private Utility.CryptInt m_NumOrg = new Utility.CryptInt(0);

			public string m_Id;
			public int m_Type{
				get{ 
					return m_TypeOrg.Param;
				}
				set{ 
					m_TypeOrg.Param = value;
				}
			}
			public int m_Num{ 
				get{ 
					return m_NumOrg.Param;
				}
				set{ 
					m_NumOrg.Param = value;
				}
			}
			public BimParam m_Param;

			public BimInfo(){}

			public BimInfo(string id, int type, int num, BimParam param){
				m_Id = id;
				m_Type = type;
				m_Num = num;
				m_Param = param;
			}

			/// <summary>
			/// ORs the CheckIllegal results of both wrappers. UpdateCheckIllegal calls it on every
			/// slot each frame and does not use the result.
			/// </summary>
			public bool CheckIllegal(){
				bool ret = false;
				ret |= m_TypeOrg.CheckIllegal ();
				ret |= m_NumOrg.CheckIllegal ();
				return ret;
			}

			public void Clear(){
				m_Id = string.Empty;
				m_Num = 0;
				m_Type = -1;
				m_Param = null;
			}

		}
	}
}
