/*
 * Keeps track of networked drop items and stage-placed field items, plus a set of four quarter
 * cards. Drop items are created only through the master client. ReqCreateDropItem routes a request
 * there, the master trims the list to DROP_MAX, and a buffered RPC has every client instantiate
 * the same item under a shared Photon view id. Field items are built locally from FieldItemParam
 * rows on Init, each with a randomly chosen content id and pop times, while m_PopCountDic counts
 * how often each pop position is used. Start must run before Init, because building field items
 * looks up item types through the battle item getter that Start creates.
 */
namespace App {
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;

public class ItemManager : LocalSystem<ItemManager> {

	[System.Serializable]
	public class ItemInfo {
		public string m_Id;
		public eItemType m_Type;
		public Vector3 m_Pos;
		public int m_Num;
		public bool m_bGet;
		public int m_DropChrId;
		public bool m_IsRelic;
	}

	public enum eItemType {
		NONE = -1,
		POWER_UP = 0,
		CARTRIDGE = 1,
		STATUS_AILMENT = 2,
		QUARTER_CARD = 3,
		FOOD = 100,
		BIM = 200,
	}

	public enum eTutorialType {
		ItemRecover,
		Synthesize,
	}

	public const float GET_RADIUS = 1.5f;
	public const float UI_DISP_RADIUS = 8f;

	//原点アイテムの格納場所
	GameObject mParent;
	GameObject mLaunchParent;
	LocalParamGetter<BattleItemParam> mResBattleItemParam;
	LocalParamGetter<FieldItemParam> m_ResFieldItemParam;
	/// <summary>
	/// Cap on live drop items; when the list reaches it, the master kills the oldest entry (index
	/// 0).
	/// </summary>
	public int DROP_MAX = 16;

	int mDropItemCounter;

	PhotonView myPV;

	/// <summary>
	/// Uses of each pop position id since the last Init; IsPopNumMax compares this with a param's
	/// popNumMax.
	/// </summary>
	private Dictionary<string, int> m_PopCountDic = new Dictionary<string, int>();

	public List<DropItem> DropItemList {
		get { return(mDropItemList); }
	}

	public List<FieldItem> FieldItemList {
		get { return(mFieldItemList); }
	}

	public List<FieldItem> QuarterCardList {
		get { return(mQuarterCardList); }
	}

	/// <summary>
	/// Drop items keyed by UniqueID for lookup, kept alongside mDropItemList, whose insertion order
	/// makes index 0 the oldest.
	/// </summary>
	Dictionary<int, DropItem> mDropItemDic = new Dictionary<int, DropItem>();

	List<DropItem> mDropItemList = new List<DropItem>();

	Dictionary<string, FieldItem> mFieldItemDic = new Dictionary<string, FieldItem>();

	public List<FieldItem> mFieldItemList = new List<FieldItem>();

	List<FieldItem> mQuarterCardList = new List<FieldItem>();

	void Start()
	{
		// Photon view of this manager, which carries the drop item RPCs.
		myPV = PhotonView.Get( this );

		// SetItemParent reparents registered items under this Item/Launch pair.
		mParent = new GameObject( "Item" );
		mLaunchParent = new GameObject( "Launch" );
		mLaunchParent.transform.parent = mParent.transform;
		mResBattleItemParam = new LocalParamGetter<BattleItemParam>();
	}

	public void Init () {
		// Drop items are cleared only on the master client; field items and pop counts are cleared
		// on every client.
		if ( PUNUtil.IsMaster() ) {
			foreach ( var item in mDropItemList ) {
				Destroy( item.gameObject );
			}
			mDropItemList.Clear();
			mDropItemDic.Clear();
		}

		foreach ( var fieldItem in mFieldItemList ) {
			Destroy( fieldItem.gameObject );
		}
		mFieldItemList.Clear();
		mFieldItemDic.Clear();
		m_PopCountDic.Clear();

		// Field item params are read through this getter, so it must be set before CreateFieldItem
		// runs.
		m_ResFieldItemParam = new LocalParamGetter<FieldItemParam>();
		if ( !LocalSystem<GameFlowManager>.Instance.IsTutorial() ) {
			CreateFieldItem();
		}
	}

	void Update()
	{
		if ( PUNUtil.IsMaster() )
		{
			// Runs on the master only and removes at most one drop item per frame.
			DropItemLimitUpdate();
		}
	}

	private void SetItemParent( GameObject child ) { child.transform.SetParent( mLaunchParent.transform ); }


	void CreateFieldItem()
	{
		StageParam stageParam = PUNUtil.GetPUN().StageParam;
		if ( stageParam != null ) {
			string prefix = "FieldItem_";
			List<int> listFieldItemId = stageParam.GetFieldItemInfoList( LocalSystem<GameFlowManager>.Instance.IsStageUseLarge );
			for ( int i = 0; i < listFieldItemId.Count; i++ ) {
				// Stage item numbers become param ids with a four-digit zero pad, e.g. 7 gives
				// "FieldItem_0007". Numbers with no param are skipped.
				string id = prefix + string.Format( "{0:D4}", listFieldItemId[ i ] );
				var param = GetFieldItemParam( id );
				if ( param == null ) {
					continue;
				}

				FieldItemCreateAndSetInfo( param );
			}
		}
	}

	public void CreateTutorialFieldItem( eTutorialType type )
	{
		string prefix = "FieldItem_T";
		int from = 0;
		int to = 0;
		// ItemRecover loads ids T01 to T03 and Synthesize loads T04 to T08; e.g. i = 4 formats as
		// "FieldItem_T04".
		switch ( type ) {
			case eTutorialType.ItemRecover:
				from = 1;
				to = 3;
				break;
			case eTutorialType.Synthesize:
				from = 4;
				to = 8;
				break;
		}

		for ( int i = from; i <= to; i++ ) {
			string id = prefix + string.Format( "{0:D2}", i );
			var param = GetFieldItemParam( id );
			if ( param == null ) {
				continue;
			}

			FieldItemCreateAndSetInfo( param );
		}
	}

	public void ShowAndHideTutorialFieldItem( bool isShow )
	{
		if ( !LocalSystem<GameFlowManager>.Instance.IsTutorial() ) {
			return;
		}

		// Every field item is affected, but only while a tutorial is running.
		for ( int i = 0; i < mFieldItemList.Count; i++ ) {
			FieldItem fItem = mFieldItemList[ i ];
			fItem.IsHidden = !isShow;
		}
	}

	public void FieldItemCreateAndSetInfo( FieldItemParam param )
	{
		// Each helper below looks the param up again by param.index, so index must be the key the
		// getter holds it under. Items without a pop position are neither created nor counted.
		string posId = GetFieldItemPopPosId( param.index );
		if ( string.IsNullOrEmpty( posId ) ) {
			return;
		}
		// The count goes up as soon as a position is known, before the item object exists.
		AddPopCount( posId );

		Vector3 posPoint = GetFieldItemPos( posId );
		string id = GetFieldItemContent( param.index );
		int num = param.num;
		float popTime = GetFieldItemIntPopTime( param.index );
		float rePopTime = GetFieldItemRePopTime( param.index );
		int type = (int)GetItemTypeFromId( id );
		bool isHidden = param.isHidden;

		// The object is taken from the pool at the origin; SetInfo receives posPoint as the real
		// position.
		GameObject obj = LocalSystem<PoolManager>.Instance.InstantiateFromPool( "FieldItem_01", Vector3.zero, Quaternion.identity, null );
		FieldItem fItem = obj.GetComponent< FieldItem >();
		fItem.SetInfo( param.index, posId, id, type, num, popTime, rePopTime, posPoint, isHidden );
	}

	public FieldItemParam GetFieldItemParam( string id )
	{
		return( m_ResFieldItemParam.Get( id ) );
	}

	public string GetFieldItemPopPosId( string id )
	{
		FieldItemParam param = GetFieldItemParam( id );
		string posId = string.Empty;
		if ( param != null ) {
			posId = param.popPosId;
		}
		return( posId );
	}

	public string GetFieldItemContent( string id )
	{
		FieldItemParam param = GetFieldItemParam( id );
		string resultId = string.Empty;
		if ( param != null ) {
			// contentId is a comma list, and one entry is chosen uniformly. Random.Range with ints
			// excludes the upper bound, so "a,b,c" yields index 0, 1 or 2. A missing param gives
			// an empty id.
			string[] itemIdArr = param.contentId.Split( new char[] { ',' } );
			if ( itemIdArr.Length > 0 ) {
				resultId = itemIdArr[Random.Range( 0, itemIdArr.Length )];
			}
		}

		return( resultId );
	}

	public float GetFieldItemIntPopTime( string id )
	{
		FieldItemParam param = GetFieldItemParam( id );
		// 999 is returned when the param is missing.
		float popTime = 999f;
		if ( param != null ) {
			string[] popTimeArr = param.initPopTime.Split( new char[] { ',' } );
			if ( popTimeArr.Length > 0 ) {
				string resultTime = popTimeArr[Random.Range( 0, popTimeArr.Length )];
				// Picks from the comma list the same way as the content id, e.g. "5,10" gives 5 or
				// 10. float.Parse throws on an entry that is not a number.
				popTime = float.Parse( resultTime );
			}
		}

		return( popTime );
	}

	public float GetFieldItemRePopTime( string id )
	{
		FieldItemParam param = GetFieldItemParam( id );
		// Same as GetFieldItemIntPopTime, but drawn from rePopTime with the same 999 fallback.
		float popTime = 999f;
		if ( param != null ) {
			string[] popTimeArr = param.rePopTime.Split( new char[] { ',' } );
			if ( popTimeArr.Length > 0 ) {
				string resultTime = popTimeArr[Random.Range( 0, popTimeArr.Length )];
				popTime = float.Parse( resultTime );
			}
		}

		return( popTime );
	}

	public Vector3 GetFieldItemPos( string posId )
	{
		Vector3 pos = Vector3.zero;
		string area = string.Empty;
		string index = string.Empty;
		// posId must be "area,index", with the second part parsing as an int; otherwise the array
		// indexing or int.Parse throws. Zero is returned when the stage manager or the point is
		// missing.
		string[] arr = posId.Split( new char[] { ',' } );
		area = arr[0];
		index = arr[1];

		if ( null != LocalSystem<StageObjectManager>.Instance ) {
			var posPoint = LocalSystem<StageObjectManager>.Instance.GetAreamPopItemPoint( area, int.Parse( index ) );
			if ( posPoint != null ) {
				pos = posPoint.Position;
			}
		}

		return( pos );
	}

	public void AddPopCount( string posId )
	{
		// The first use stores 1 and later uses add one, so three calls leave the count at 3.
		if ( !m_PopCountDic.ContainsKey( posId ) ) {
			m_PopCountDic[posId] = 1;
			return;
		}

		m_PopCountDic[posId]++;
	}

	public void CreateDropItem( ItemInfo info )
	{
		// This order must match the casts in CreateDropItemRPC: id, count, dropping character id,
		// relic flag.
		object[] data = new object[] { info.m_Id, info.m_Num, info.m_DropChrId, info.m_IsRelic };
		// The view id is allocated once here and sent to every client, so all copies of the item
		// share one PhotonView id.
		int viewId = PhotonNetwork.AllocateSceneViewID();
		if ( PUNUtil.IsOnline() ) {
			// AllBuffered also replays the creation to clients that join later. Offline, the RPC
			// body runs directly.
			myPV.RPC( "CreateDropItemRPC", PhotonTargets.AllBuffered, new object[] { data, info.m_Pos, viewId } );
		}
		else {
			CreateDropItemRPC( data, info.m_Pos, viewId );
		}
	}

	[PunRPC]
	void CreateDropItemRPC( object[] data, Vector3 pos, int viewId )
	{
		GameObject obj = LocalSystem<PoolManager>.Instance.InstantiateFromPool( "Item_01", pos, Quaternion.identity, null );
		DropItem item = obj.GetComponent<DropItem>();
		item.SetInfo( viewId, (string)data[0], (int)data[1], (int)data[2], (bool)data[3] );
		PhotonView pv = obj.GetComponent<PhotonView>();
		// Assigning viewID ties this object's PhotonView to the shared id.
		pv.viewID = viewId;
	}

	public void ReqCreateDropItem( string id, int num, Vector3 pos, int dropChrId, bool isRelic )
	{
		if ( PUNUtil.IsOnline() ) {
			// Online, the master client handles creation; offline, the request body runs locally.
			myPV.RPC( "ReqCreateDropItemRPC", PhotonTargets.MasterClient, new object[] { id, num, pos, dropChrId, isRelic } );
		}
		else{
			ReqCreateDropItemRPC( id, num, pos, dropChrId, isRelic );
		}
	}

	[PunRPC]
	public void ReqCreateDropItemRPC( string id, int num, Vector3 pos, int dropChrId, bool isRelic )
	{
		// At the cap, the oldest drop item is killed before the new one is requested.
		if ( mDropItemList.Count >= DROP_MAX ) {
			mDropItemList[ 0 ].DropItemKill( false );
		}

		ItemInfo info = new ItemInfo();
		info.m_Id = id;
		info.m_Type = GetItemTypeFromId( id );
		info.m_Num = num;
		info.m_Pos = pos;
		info.m_bGet = false;
		info.m_DropChrId = dropChrId;
		info.m_IsRelic = isRelic;
		CreateDropItem( info );
	}

	public bool GetItem( int itemId, CharacterCore chr )
	{
		bool getItem = false;
		return( getItem );
	}

	public void CheckGetItem( CharacterCore chr )
	{
		// Only a local, living character collects items, so each client checks only its own
		// characters.
		if ( chr == null ) {
			return;
		}

		if ( !chr.IsMine() ) {
			return;
		}

		if ( chr.IsDead() ) {
			return;
		}

		// Every drop item whose IsGetItemOK passes is collected, and so is every field item in
		// range, so one call can pick up several.
		for ( int i = 0; i < mDropItemList.Count; i++ ) {
			if ( mDropItemList[i].IsGetItemOK( chr ) ) {
				mDropItemList[i].GetItem( chr );
			}
		}

		for ( int j = 0; j < mFieldItemList.Count; j++ ) {
			if ( mFieldItemList[j].JudgeGetItemRange( chr ) ) {
				mFieldItemList[j].GetItem( chr );
			}
		}
	}

	private void DropItemLimitUpdate()
	{
		// Uses > rather than the >= in ReqCreateDropItemRPC, so this only acts on a list already
		// beyond the cap.
		if ( mDropItemList.Count > DROP_MAX ) {
			mDropItemList[ 0 ].DropItemKill( false );
		}
	}

	public void AddDropItem( DropItem item ) {
		// A duplicate UniqueID is ignored, which keeps the dictionary and the list the same size.
		if ( mDropItemDic.ContainsKey( item.UniqueID ) ) {
			return;
		}

		mDropItemDic[ item.UniqueID ] = item;
		mDropItemList.Add( item );

		SetItemParent( item.gameObject );
	}

	public void AddFieldItem( FieldItem item ) {
		if ( mFieldItemDic.ContainsKey( item.UniqueId ) ) {
			return;
		}

		mFieldItemDic[ item.UniqueId] = item;
		mFieldItemList.Add( item );

		SetItemParent( item.gameObject );
	}

	public FieldItem GetFieldItem( string id ) {
		if ( !mFieldItemDic.ContainsKey( id ) ) {
			return null;
		}
		return( mFieldItemDic[id]  );
	}

	public DropItem GetDropItem( int id )
	{
		if ( !mDropItemDic.ContainsKey( id ) ) {
			return null;
		}
		return( mDropItemDic[id] );
	}

	public eItemType GetItemTypeFromId( string id ) {
		eItemType item_type = ItemManager.eItemType.NONE;
		if ( !string.IsNullOrEmpty( id ) ) {
			// Ids starting with "bim" or "food" are typed by prefix alone. Other ids, including
			// null or empty ones, go to the battle item params and fall back to NONE.
			if ( id.StartsWith( "bim" ) ) {
				return( ItemManager.eItemType.BIM );
			}
			else if ( id.StartsWith( "food" ) ) {
				return( ItemManager.eItemType.FOOD );
			}
		}

		BattleItemParam item_param = GetItemParam( id );
		if ( item_param != null ) {
			item_type = item_param.EItemType;
		}

		return( item_type );
	}

	public BattleItemParam GetItemParam( string id )
	{
		return( mResBattleItemParam.Get( id ) );
	}

	public void DropItemListRemove( int id )
	{
		DropItem item = GetDropItem( id );

		// An unknown id leaves item null, and then neither removal changes anything.
		mDropItemDic.Remove( id );
		mDropItemList.Remove( item );
	}

	public bool IsPopNumMax( string id )
	{
		var param = GetFieldItemParam( id );
		if ( param != null ) {
			// The count is kept per pop position, so params sharing a popPosId share one count.
			// For example, with popNumMax 3, three spawns at that position give true.
			if ( !m_PopCountDic.ContainsKey( param.popPosId ) ) {
				return false;
			}

			if ( m_PopCountDic[param.popPosId] >= param.popNumMax ) {
				return true;
			}
		}

		return false;
	}

	public void CreateQuarterCard()
	{
		List<StageObjectManager.PosPointInfo> posList = LocalSystem<StageObjectManager>.Instance.GetAreaPopItemList();

		// listに4つ入ってない場合は作らない
		if ( posList.Count < 4 ) {
			return;
		}

		List<int> indexList = new List<int>();
		for ( int i = 0; i < posList.Count; i++ ) {
			indexList.Add( i );
		}

		// Draws four distinct positions without replacement. With six points, drawing arrayIndex 2
		// uses point 2, and indexList becomes 0,1,3,4,5.
		for ( int j = 0; j < 4; j++ ) {
			int arrayIndex = Random.Range( 0, indexList.Count );
			int posIndex = indexList[arrayIndex];
			Vector3 posPoint = posList[posIndex].m_PosPoint.Position;

			GameObject obj = LocalSystem<PoolManager>.Instance.InstantiateFromPool( "FieldItem_01", Vector3.zero, Quaternion.identity, null );
			FieldItem fItem = obj.GetComponent< FieldItem >();
			// Cards are named quarter_0 to quarter_3.
			string id = string.Format( "quarter_{0}", j );
			fItem.SetInfoQuarterCard( id, eItemType.QUARTER_CARD, posPoint );
			mQuarterCardList.Add( fItem );

			indexList.RemoveAt( arrayIndex );
		}
	}

	public void DestroyQuarterCard()
	{
		for ( int i = 0; i < mQuarterCardList.Count; i++ ) {
			// Each card's GameObject is destroyed and the list emptied, so CreateQuarterCard can
			// build a fresh set.
			Destroy( mQuarterCardList[i].gameObject );
		}
		mQuarterCardList.Clear();
	}

}

}
