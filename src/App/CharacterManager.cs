/*
 * Tracks the main character and every registered CharacterCore: it assigns their unique ids, names
 * and team ids, saves their models, and picks the camera target. Camera targeting is deferred.
 * SetCameraTargetChr only records a request, and Update resolves it once the character reports it
 * is initialized. Registered characters are held both in an id-keyed dictionary and in a list.
 * LateUpdate purges entries that compare equal to null, which for Unity objects includes destroyed
 * ones.
 */
using UnityEngine;

using System.Collections.Generic;

namespace App
{
	public class CharacterManager : LocalSystem<CharacterManager>
	{
		[HideInInspector]
		[SerializeField] private GameObject	m_MainCharacter = null;
		/// <summary>
		/// Cached CharacterCore of m_MainCharacter, kept in step by the MainCharacter setter.
		/// </summary>
		private CharacterCore m_MainChrCore = null;

		public GameObject MainCharacter
		{
			get { return m_MainCharacter; }
			set 
			{ 
				// Reassigning the same object returns early, so it raises no new camera request.
				if( m_MainCharacter == value ) return;
				m_MainCharacter = value;
				if( null == m_MainCharacter ) m_MainChrCore = null;
				else m_MainChrCore = m_MainCharacter.GetComponent<CharacterCore>();
				// When the main character is set to null, ResetCameraTargetChr returns early, so
				// the previous camera target stays.
				ResetCameraTargetChr();
			}
		}

		public CharacterCore MainChrCore
		{
			get { return m_MainChrCore; }
		}

		private bool m_IsInvalidInput = false;

		public bool IsInvalidInput
		{
			get { return m_IsInvalidInput; }
			set { m_IsInvalidInput = value; }
		}

		/// <summary>
		/// Returns true only after saving under "_Main". It returns false when there is no main
		/// character, no Character component, or the model is already saved.
		/// </summary>
		public bool SaveMainModel()
		{
			GameObject chr = m_MainCharacter;
			if( null != chr )
			{
				Character character = chr.GetComponent<Character>();
				if( null != character && !character.GetModelCtrl.IsSaved )
				{
					character.GetModelCtrl.SaveModel("_Main");
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The main character is saved under "_Main" and the camera target is cleared. Any other
		/// character is keyed by its id string, e.g. UniqueId 3 saves as "3".
		/// </summary>
		public void SaveResultModel(Character chr)
		{
			if( chr != null && !chr.GetModelCtrl.IsSaved )
			{
				if( IsMainChr( chr.gameObject ) )
				{
					chr.GetModelCtrl.SaveModel("_Main");
					EmptyCameraTarget();
				}else{
					chr.GetModelCtrl.SaveModel(chr.UniqueId.ToString());
				}
			}
		}

		public void SaveMainModelFromResult(CharacterResult chr)
		{
            // Turns off updateWhenOffscreen on every skinned renderer in the hierarchy before
            // saving. Unlike the other save methods, this one has no IsSaved check.
            var rendererList = chr.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var r in rendererList){
                r.updateWhenOffscreen = false;
            }
            chr.GetModelCtrl.SaveModel("_Main");
		}

		private CharacterCore m_CameraTargetChr = null;
		/// <summary>
		/// Pending-request flag; it stays true until UpdateCameraTarget succeeds.
		/// </summary>
		private bool m_ReqCameraTarget = false;
		private Transform m_CameraTarget = null;

		public void SetCameraTargetChr( CharacterCore chr )
		{
			// A null chr is ignored and leaves any earlier request pending.
			if( chr == null ) return;
			m_CameraTargetChr = chr;
			m_ReqCameraTarget = true;
		}

		private void UpdateCameraTarget()
		{
			if( !m_ReqCameraTarget ) return;

			if( null == m_CameraTargetChr ) return;

			// An uninitialized character keeps the request pending, so it is retried every frame.
			if( !m_CameraTargetChr.IsInitialized ) return;

			// Prefers a "model/CamTarget" child and falls back to the character's own transform.
			Transform targetTrans = m_CameraTargetChr.transform.Find("model/CamTarget");

			if( null != targetTrans )
			{
				m_CameraTarget = targetTrans;
			}else{
				m_CameraTarget = m_CameraTargetChr.transform;
			}

			if( null != CameraManager.Instance ) CameraManager.Instance.ResetCamera();

			m_ReqCameraTarget = false;
		}

		[ContextMenu("ResetCameraTargetChr")]
		public void ResetCameraTargetChr()
		{
			if( m_MainCharacter == null ) return;

			SetCameraTargetChr( m_MainCharacter.GetComponent<CharacterCore>() );
		}

		[ContextMenu("EmptyCameraTarget")]
		public void EmptyCameraTarget()
		{
			// m_ReqCameraTarget is left as is; a pending request then waits at the null check
			// until SetCameraTargetChr is called again.
			m_CameraTargetChr = null;
			m_CameraTarget = null;
		}

		public Transform CameraTarget
		{
			get { return m_CameraTarget; }
		}


		public CharacterCore CameraTargetChr
		{
			get { return m_CameraTargetChr; }
		}

		private Dictionary<int,CharacterCore> mCharactersDic = new Dictionary<int, CharacterCore>();
		private List<CharacterCore> mCharactersList = new List<CharacterCore>();
		/// <summary>
		/// Scratch buffer for UpdateCharaList, reused each frame.
		/// </summary>
		private List<int> mDeleteIdList = new List<int>();

		public List<CharacterCore> Characters
		{
			// Returns the live list, so callers see later additions and purges.
			get { return mCharactersList; }
		}

		private ChrTemplate m_ChrTemplate = null;

		public ChrTemplateData GetChrTemplate( string name)
		{
			// m_ChrTemplate is loaded in Start; before that, or if the load fails, the method logs
			// and returns null.
			if( null == m_ChrTemplate )
			{
				AppDebug.Debug.LogError( "m_ChrTemplate not found" );
				return null;
			}
			return m_ChrTemplate.Get( name );
		}

		public CharacterCore GetCharacter( int id )
		{
			if( id < 0 ) return null;
			if( !mCharactersDic.ContainsKey((int)id) ) return null;
			return mCharactersDic[(int)id];
		}

		public CharacterCore GetCharacter( GameObject go )
		{
			if( null == go ) return null;

			// Linear scan over all registered characters.
			for( int i=0; i<mCharactersList.Count;++i )
			{
				if( mCharactersList[i].gameObject == go ) return mCharactersList[i];
			}

			return null;
		}

		public bool IsMainChr( GameObject go )
		{
			return m_MainCharacter == go;
		}

		void Start()
		{
			if( m_MainCharacter != null )
			{
				SetCameraTargetChr( m_MainCharacter.GetComponent<CharacterCore>() );
			}

			m_ChrTemplate = Resources.Load<ChrTemplate>("chara/ChrTemplate");
		}

		void Update()
		{
			WaitResourceSetup();

			UpdateCameraTarget();
		}

		void LateUpdate()
		{
			UpdateCharaList();
		}

		private void WaitResourceSetup()
		{
			if( m_IsSetup ) return;
			if( !ResourceManager.Instance.IsInitialized ) return;

			m_IsSetup = true;
		}


		private bool m_IsSetup = false;

		private void UpdateCharaList()
		{
			mDeleteIdList.Clear();

			// Keys are collected first because removing from a Dictionary while enumerating it
			// throws InvalidOperationException.
			foreach ( KeyValuePair<int, CharacterCore> pair in mCharactersDic ) 
			{
				if( pair.Value == null )
				{
					mDeleteIdList.Add(pair.Key);
				}
			}

			for( int i=0; i<mDeleteIdList.Count; ++i )
			{
				mCharactersDic.Remove(mDeleteIdList[i]);
			}

			// The index advances only when nothing is removed, since RemoveAt shifts later
			// elements down.
			for( int i=0; i<mCharactersList.Count; )
			{
				if( mCharactersList[i] == null )
				{
					mCharactersList.RemoveAt(i);
				}else
				{
					i++;
				}
			}
		}

		public void AddCharacter( CharacterCore chr, int id=-1 )
		{
			// Runs before the duplicate check, so a rejected character still has its id, name and
			// team changed and the counter advanced. chr must not be null.
			AllocId(chr, id);

			if( mCharactersDic.ContainsKey( chr.UniqueId ) )
			{
				AppDebug.Debug.LogError( "Contains UniqueId : " + chr.UniqueId );
				return;
			}

			mCharactersDic[chr.UniqueId] = chr;
			mCharactersList.Add( chr );
		}

		private int m_CharaCounter = 0;

		/// <summary>
		/// With a null chr, it only hands out the counter (counter 5 returns 5 and leaves 6).
		/// Otherwise the id comes from an explicit id &gt;= 0, then the online NetPlayer.ID, then
		/// the counter, and the counter advances in every case.
		/// </summary>
		public int AllocId(CharacterCore chr=null, int id=-1)
		{
			if( null == chr ) return m_CharaCounter++;

            if (id >= 0)
            {
                chr.UniqueId = id;
            } else if (PUNUtil.IsOnline()) {
                chr.UniqueId = chr.NetPlayer.ID;
            } else {
                chr.UniqueId = m_CharaCounter;
            }
			m_CharaCounter++;

			// Online, the network nickname is used. Offline with no NetPlayer, the id is appended,
			// e.g. "Enemy" with id 2 becomes "Enemy:2". Otherwise the name is left unchanged
			// unless the character is the main one.
			if( PUNUtil.IsOnline() ) {
				chr.ChrName = chr.NetPlayer.NickName;
			}else if (chr.NetPlayer == null) {
				//Local演出用ダミー
				chr.ChrName = chr.ChrName + ":" + chr.UniqueId;
			}else if( IsMainChr(chr.gameObject) ) {
				chr.ChrName = chr.NetPlayer.NickName;
			}

			// In an online team match, the team comes from the player's "TeamID" custom property.
			// Otherwise only a negative TeamId is replaced by UniqueId, so id 4 becomes team 4.
			if (PUNUtil.IsOnline() && PUNUtil.IsTeamMach()) {
				chr.TeamId = (int)chr.NetPlayer.CustomProperties["TeamID"];
			}else if (chr.TeamId < 0)
			{
				chr.TeamId = chr.UniqueId;
			}
			return chr.UniqueId;
		}
	}
}
