/*
 * Spawns an explosion at a hit point while a battle is running and applies its side effects.
 * Create picks the attack params from the BimParam and builds either a standard explosion or a
 * flame effect under the Launch object. It attaches attack and sound components, then shakes the
 * camera, adds radial blur, adds a wind field and pushes nearby map rigidbodies. The attack param
 * getters are created on the first Create call.
 */
namespace App {
using UnityEngine;
using Zenlavan;

/// <summary>
/// 爆発の生成クラス.
/// </summary>
public class LaunchExplosion : LocalSystem<LaunchExplosion> {

	private const string ExplPath = "Prefabs/Effect/";

	private const float BlastForce = 300f;	//爆発力
	private const float UpwardsModifier = 1f;	//上向きの方向
	private const float WindScale = 10f;
	private const float WindForce = 5f;	// 風力

	private const int HitBuff = 10;

	private const float CHECK_LEN = 0.01f;
	private const float COL_OFS = 0.01f;

	GameObject mParent;
	GameObject mLaunchParent;

	LocalParamGetter<AttackParam> mResAtkParam;
	LocalParamGetter<PerRAttackParam> mResRangeAtkParam;

	/// <summary>
	/// Reused buffer for overlap queries, so at most ten map colliders are pushed per explosion.
	/// </summary>
	private Collider[] m_Hits = new Collider[HitBuff];

	void Start()
	{
		mParent = new GameObject( "Explosion" );
		mLaunchParent = new GameObject( "Launch" );
		mLaunchParent.transform.parent = mParent.transform;
	}

	void Update()
	{
	}

	private void LoadResource()
	{
		// Each getter is created on first use and kept afterwards.
		if ( mResAtkParam == null ) {
			mResAtkParam = new LocalParamGetter<AttackParam>();
		}
		if ( mResRangeAtkParam == null ) {
			mResRangeAtkParam = new LocalParamGetter<PerRAttackParam>();
		}
	}

	public void Create( Vector3 pos, Vector3 normal, BimParam bimParam, CharacterCore ownerChr, Quaternion rot )
	{
		if ( null == LocalSystem<GameFlowManager>.Instance || !LocalSystem<GameFlowManager>.Instance.IsBattle() ) {
			return;
		}

		LoadResource();

		ParticleControl particleCntl = null;
		AttackParam attackParam = null;
		PerRAttackParam rangeAttackParam = null;
		// Without a BimParam, a fixed cracker attack id is used, and no range attack or sound is
		// set.
		if ( bimParam != null ) {
			attackParam = mResAtkParam.Get( bimParam.attackParam );
			if ( !string.IsNullOrEmpty( bimParam.perRangeAtkId ) ) {
				rangeAttackParam = mResRangeAtkParam.Get( bimParam.perRangeAtkId );
			}
		}
		else {
			attackParam = mResAtkParam.Get( "btm_cracker_atk_0001" );
		}
		float radius = 0f;

		// A null BimParam is treated as CRACKER, so the STRANGE branch always has a non-null
		// bimParam.
		switch ( bimParam != null ? bimParam.EBimType : BimDefine.eBimType.CRACKER ) {
			case BimDefine.eBimType.CRACKER:
			case BimDefine.eBimType.TIMER:
			case BimDefine.eBimType.HOMING:
			case BimDefine.eBimType.FIXING:
			default:

				particleCntl = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft( "eft_explosion_M", mLaunchParent.transform );

				// SetupPos nudges the effect off nearby map surfaces and turns its up axis to the
				// surface normal.
				SetupPos( particleCntl.gameObject, pos, normal );

				var attack = particleCntl.GetComponent< ShotCtrl >();
				if ( attack == null ) {
					// An existing component is reused; one is added only when missing.
					attack = particleCntl.gameObject.AddComponent< ShotCtrl >();
				}
				attack.AttackSet( attackParam, rangeAttackParam, ownerChr, bimParam );

				var se = particleCntl.GetComponent<SoundCtrl>();
				if ( se == null ) {
					se = particleCntl.gameObject.AddComponent<SoundCtrl>();
				}

				if ( bimParam != null ) {
					se.ReqSE( bimParam.reqSE );
				}
				// The attack radius scales the effect, e.g. radius 2 doubles its size; radii at or
				// below 0.0001 leave the scale unchanged.
				radius = attackParam.radius;

				if ( radius > 0.0001f ) {
					particleCntl.transform.localScale *= radius; 
				}
				break;
			case BimDefine.eBimType.STRANGE:
				switch ( bimParam.ESpType ) {
					case BimDefine.eSpType.FLAME:
					default:
						particleCntl = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft( "eft_Box_flame", mLaunchParent.transform );

						var transform = particleCntl.transform;
						transform.position = pos;
						// The flame uses the caller's rotation instead of the surface normal.
						transform.rotation = rot;

						var shotCtrl = particleCntl.GetComponent< ShotCtrl >();
						if ( shotCtrl == null ) {
							shotCtrl = particleCntl.gameObject.AddComponent< ShotCtrl >();
						}
						shotCtrl.AttackSet( attackParam, null, ownerChr, bimParam );

						var sound = particleCntl.GetComponent<SoundCtrl>();
						if ( sound == null ) {
							sound = particleCntl.gameObject.AddComponent<SoundCtrl>();
						}

						sound.ReqSE( bimParam.reqSE );
						sound.ReqSE( "FlameStart" );

						var flame = particleCntl.GetComponent<FlameExplosion>();
						if ( flame == null ) {
							flame = particleCntl.gameObject.AddComponent<FlameExplosion>();
						}
						flame.Init( attackParam, ownerChr, bimParam, shotCtrl );

						// Flame explosions use a fixed radius of 1 for wind and physics.
						radius = 1.0f;
						break;
				}
				break;
		}

		LocalSystem<CameraManager>.Instance.ReqCameraShake( CameraManager.eShake.BOM_NORMAL, pos, 0.1f );

		var blur = SingletonGO<PostEffectManager>.Instance.GetData<RadialBlur>();
		if ( blur != null ) {
			blur.ReqBlur( RadialBlur.eBlur.BOM_NORMAL, pos, 0f );
		}

		// The wind strength is WindForce, and its radius is ten times the blast radius, e.g.
		// radius 2 gives 20.
		LocalSystem<VectorFieldManager>.Instance.AddPointField( pos.x, pos.z, WindForce, radius * WindScale );

		//遠いオブジェクトもすべて探して爆発力をつける
		ApplyBlastMapObj( pos, radius );
	}
	private void ApplyBlastMapObj( Vector3 pos, float radius )
	{
		var count = Physics.OverlapSphereNonAlloc( pos, radius, m_Hits, ObjectLayerMask.MapObject );
		if ( count == 0 ) {
			return;
		}

		// Colliders with no rigidbody, or with a kinematic one, are skipped.
		for ( int index = 0 ; index < count && index < m_Hits.Length ; index++ ) {
			var rigidbody = m_Hits[ index ].attachedRigidbody;
			if ( rigidbody == null || rigidbody.isKinematic ) {
				continue;
			}

			// Force grows with radius: radius 2 gives 600, and the same radius sets the falloff.
			rigidbody.AddExplosionForce( BlastForce * radius, pos, radius, UpwardsModifier );
		}
	}

	private void SetupPos( GameObject obj, Vector3 pos, Vector3 normal ) {
		obj.transform.position = pos;
		// Each axis is probed in one direction and, only if that finds nothing, in the opposite
		// direction.
		if ( !CorrectHit( Vector3.down, obj.transform ) ) {
			 CorrectHit( Vector3.up, obj.transform );
		}

		if ( !CorrectHit( Vector3.left, obj.transform ) ) {
			 CorrectHit( Vector3.right, obj.transform );
		}
		if ( !CorrectHit( Vector3.forward, obj.transform ) ) {
			 CorrectHit( Vector3.back, obj.transform );
		}

		// Facing comes from this manager's own yaw, projected onto the surface plane. The effect's
		// up axis therefore matches the normal while its forward lies along the surface.
		Vector3 lookAxis = Quaternion.AngleAxis( transform.eulerAngles.y, Vector3.up ) * Vector3.forward;
		Vector3 projAxis = Vector3.ProjectOnPlane( lookAxis, normal );
		obj.transform.LookAt( obj.transform.position + projAxis, normal );
	}
	/// <summary>
	/// octreeの隙間にハマったとことかの立ち位置調整.
	/// </summary>
	/// <returns><c>true</c>, if hit was corrected, <c>false</c> otherwise.</returns>
	/// <param name="dir">Dir.</param>
	/// <param name="trans">Transform.</param>
	private bool CorrectHit( Vector3 dir, Transform trans ) {
		RaycastHit hit;
		Vector3 pos = trans.position;
		// The ray starts COL_OFS behind the point and runs 2*COL_OFS, so it finds Map surfaces
		// within 0.01 on either side. A hit moves the object to 0.01 off the surface along the
		// surface normal.
		pos -= dir * COL_OFS;
		if( Physics.Raycast( pos, dir, out hit, COL_OFS * 2, ObjectLayerMask.Map ) )
		{
			trans.position = hit.point + hit.normal * COL_OFS;
			return true;
		}
		return false;
	}
	public void DestroyAllExplosion()
	{
		// Destroying the root also destroys the Launch child and every effect parented under it.
		Destroy( mParent );
	}
}

}
