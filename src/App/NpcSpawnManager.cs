/*
 * Runs fixed NPC spawn points during a battle. On Start, one Spawner is built per NpcParam that
 * has a unique, well-formed spawn position, together with its patrol route. In each battle frame,
 * every spawner with a point accumulates time while the main character is outside the point's
 * range and no pawn is alive, and it updates its level from the main character's data gauge. It
 * creates a pawn from the pool once spawnDelay (first spawn) or the shared respawn time has
 * passed. Destroyed pawns are then pruned from the pawn list.
 */
namespace App {
using UnityEngine;
using System;
using System.Collections.Generic;

public class NpcSpawnManager : LocalSystem<NpcSpawnManager> {

	public class Spawner {
		public int m_Id;
		public NpcParam m_Param;
		public PosPoint m_Point;
		public int m_Level;
		/// <summary>
		/// Seconds accumulated toward the next spawn; reset to zero when a pawn is created.
		/// </summary>
		public float m_Count;
		public NpcCharacter m_Pawn;
		public List<PosPoint> m_PatrolRoot = new List<PosPoint>();
		/// <summary>
		/// Selects spawnDelay for the first spawn and npcRespawnTime for later ones.
		/// </summary>
		public bool m_IsFirst = true;
	}

	private BattleAloneParam m_BtlAloneParamCmn;
	private LocalParamGetter<NpcParam> m_NpcParamRes;

	private Character m_MainChr;

	private List<Spawner> m_SpawnerList = new List<Spawner>();
	private List<NpcCharacter> m_PawnList = new List<NpcCharacter>();

	public List<Spawner> GetSpawnerList() { return m_SpawnerList; }
	public List<NpcCharacter> GetPawnList() { return m_PawnList; }

	private void Start() {
		var resParam = new LocalParamGetter<BattleAloneParam>();
		// The shared "cmn" row supplies npcRespawnTime for every spawner.
		m_BtlAloneParamCmn = resParam.Get( "cmn" );
		m_NpcParamRes = new LocalParamGetter<NpcParam>();

		CreateSpawner();
	}

	private void Update() {
		if ( !IsBattle() ) {
			return;
		}

		UpdateSpawner();
		UpdatePawnList();
	}

	private void CreateSpawner() {
		var dicRegister = new Dictionary<string, bool>();
		
		foreach ( var param in m_NpcParamRes ) {
			if ( string.IsNullOrEmpty( param.spawnPosId ) ) {
				Debug.LogError( "spawnPosId is null : {0}", param.index );
				continue;
			}
			// The id is registered before its format is checked, so a malformed id still causes
			// later duplicates to be rejected.
			if ( dicRegister.ContainsKey( param.spawnPosId ) ) {
				Debug.LogError( "same spawnPosId : {0},{1}", param.index, param.spawnPosId );
				continue;
			}
			dicRegister[param.spawnPosId] = true;

			var split_spawn = param.spawnPosId.Split( ',' );
			if ( split_spawn.Length < 2 ) {
				Debug.LogError( "spawnPosId is invalid : {0},{1}", param.index, param.spawnPosId );
				continue;
			}

			var spawner = new Spawner();
			spawner.m_Id = LocalSystem<CharacterManager>.Instance.AllocId( null );
			spawner.m_Param = param;
			// A null point is kept, and UpdateSpawner skips such spawners.
			spawner.m_Point = LocalSystem<StageObjectManager>.Instance.GetAreaNPCRespawnPoint( split_spawn[0], int.Parse( split_spawn[1] ) );
			//この時点で patrolPosId が空の場合はパトロールなし
			CreatePatrolRoot( spawner );
			m_SpawnerList.Add( spawner );
		}
	}

	private void CreatePatrolRoot( Spawner spawner ) {
		if ( string.IsNullOrEmpty( spawner.m_Param.patrolPosId ) ) {
			return;
		}
		spawner.m_PatrolRoot.Clear();

		// The route is a list of points joined by '-', each written "area,index"; "a,1-a,2" gives
		// two points. Malformed or unknown points are skipped, so the route can be shorter than
		// listed.
		var split_patrol = spawner.m_Param.patrolPosId.Split( '-' );
		for ( var index = 0 ; index < split_patrol.Length ; index++ ) {
			var split_id = split_patrol[ index ].Split( ',' );
			if ( split_id.Length < 2 ) {
				Debug.LogError( "patrolPosId is invalid : {0},{1}", spawner.m_Param.index, spawner.m_Param.patrolPosId );
				continue;
			}
			var point = LocalSystem<StageObjectManager>.Instance.GetAreaNPCRoutePoint( split_id[0], int.Parse( split_id[1] ) );
			if ( null == point ) {
				continue;
			}
			spawner.m_PatrolRoot.Add( point );
		}
	}

	private void UpdateSpawner() {
		if ( null == LocalSystem<CharacterManager>.Instance ) {
			return;
		}
		if ( null == LocalSystem<CharacterManager>.Instance.MainCharacter ) {
			return;
		}
		// m_MainChr is refreshed whenever the main character's GameObject changes.
		if ( null == m_MainChr ) {
			SetMainChr();
		}
		else if ( m_MainChr.gameObject != LocalSystem<CharacterManager>.Instance.MainCharacter ) {
			SetMainChr();
		}
		if ( null == m_MainChr ) {
			return;
		}

		for ( var index = 0 ; index < m_SpawnerList.Count ; index++ ) {
			var spawner = m_SpawnerList[index];

			if ( null == spawner.m_Point ) {
				continue;
			}

			UpdateCounter( spawner );
			UpdateLevel( spawner );
			if ( spawner.m_IsFirst ) {
				UpdateFirstSpawn( spawner );
			}
			else {
				UpdateSpawn( spawner );
			}
		}
	}

	private void UpdateCounter( Spawner spawner ) {
		var pos = m_MainChr.Position;
		// Distance is measured on the horizontal plane only.
		pos.y = 0.0f;
		var point = spawner.m_Point.Position;
		point.y = 0.0f;

		var dist = Vector3.Distance( point, pos );
		// Time accrues only while the player is outside Range and no pawn exists. Entering range
		// pauses the count without resetting it.
		if ( dist > spawner.m_Point.Range ) {
			if ( null == spawner.m_Pawn ) {
				spawner.m_Count += Time.deltaTime;
			}
		}
	}

	private void UpdateLevel( Spawner spawner ) {
		var threshold = m_MainChr.scoreCtrl.m_Info.DataGauge;
		if ( spawner.m_Param.upThreshold <= 0 ) {
			Debug.LogWarning( "upThreshold is 0" );
			return;
		}

		// Integer division: a gauge of 250 with an upThreshold of 100 gives level 2. A living pawn
		// is relevelled at once.
		var level = threshold / spawner.m_Param.upThreshold;

		if ( spawner.m_Level != level ) {
			Debug.Log( "ChangeLevel [{0}] : {1} -> {2}", spawner.m_Param.index, spawner.m_Level, level );

			spawner.m_Level = level;

			if ( null != spawner.m_Pawn ) {
				spawner.m_Pawn.SetNpcLevel( spawner.m_Level, spawner.m_Param );
			}
		}
	}

	private void CreateNewPawn( Spawner spawner ) {
		var obj = LocalSystem<PoolManager>.Instance.InstantiateFromPool( spawner.m_Param.model, spawner.m_Point.Position, spawner.m_Point.Rotation, null );
		// If the pool yields nothing, m_Pawn and the count are left unchanged.
		if ( null == obj ) {
			return;
		}

		spawner.m_Pawn = obj.GetComponent<NpcCharacter>();
		spawner.m_Pawn.SetupPawn( spawner, spawner.m_Param );
		spawner.m_Count = 0;
		m_PawnList.Add( spawner.m_Pawn );
	}

	private void UpdateFirstSpawn( Spawner spawner ) {
		// Waits until the accumulated count reaches spawnDelay.
		if ( spawner.m_Param.spawnDelay > spawner.m_Count ) {
			return;
		}
		if ( null != spawner.m_Pawn ) {
			Debug.LogError( "created pawn : {0},{1}", spawner.m_Param.index, spawner.m_Param.patrolPosId );
			return;
		}
		Debug.Log( "Create First Npc : {0}", spawner.m_Param.index );
		CreateNewPawn( spawner );
		spawner.m_IsFirst = false;
	}

	private void UpdateSpawn( Spawner spawner ) {
		if ( m_BtlAloneParamCmn.npcRespawnTime > spawner.m_Count ) {
			return;
		}
		// A new pawn is created only when the previous one is gone; a destroyed pawn compares
		// equal to null.
		if ( null != spawner.m_Pawn ) {
			return;
		}
		Debug.Log( "Create Npc : {0}", spawner.m_Param.index );
		CreateNewPawn( spawner );
	}

	private bool IsBattle() {
		if ( null == LocalSystem<GameFlowManager>.Instance ) {
			return false;
		}
		return LocalSystem<GameFlowManager>.Instance.IsBattle();
	}

	private void SetMainChr() {
		var obj = LocalSystem<CharacterManager>.Instance.MainCharacter;
		m_MainChr = obj.GetComponent<Character>();
	}

	private void UpdatePawnList() {
		var index = 0;
		while ( index < m_PawnList.Count ) {
			// Destroyed pawns compare equal to null. The index is not advanced after a removal
			// because the next pawn shifts into this slot.
			if ( null == m_PawnList[index] ) {
				m_PawnList.RemoveAt( index );
				continue;
			}
			index++;
		}
	}
}

}
