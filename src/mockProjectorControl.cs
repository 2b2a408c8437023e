/*
 * Keeps a set of child transforms resting on the ground below a root object. Whenever the root has
 * moved, each child casts a ray straight down near the root's height. It then eases its height,
 * and optionally its tilt, toward the ground hit, or back toward the root's height when nothing is
 * hit. Per-child flags in m_isGround decide whether a child snaps on first contact or moves by a
 * capped step. For a few frames after enabling, the update runs every frame regardless of
 * movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class mockProjectorControl : MonoBehaviour {
	public Transform m_rootObj;
	public List<Transform> m_RayCheckObjs;
	/// <summary>
	/// Parallel to m_RayCheckObjs and needs at least as many entries.
	/// </summary>
	public List<bool> m_isGround;

	public bool m_useRotate;

	public float m_CheckStartHeight = 3;
	public float m_CheckEndHeight = 15;

	public float m_HeightOffset = 0.35f;

	public float m_maxPosSpeed = 0.8f;
	public float m_maxRotSpeed = 0.2f;

	/// <summary>
	/// Root moves whose summed per-axis change is below this are ignored.
	/// </summary>
	private float m_CheckDifference = 0.1f;

	public float m_startTimer = 3;
	private Vector3 m_oldPos;


    public bool m_isBox;

    void OnEnable()
    {
        // Counted in frames: the full update runs for three frames after each enable.
        m_startTimer = 3;
    }
	
	void Start () {
		m_oldPos	= Vector3.zero;
	}
	
	void Update () {
		//一定時間過ぎるまで動き続けさせる
		if( 0 >= m_startTimer )
		{
			//変化検出
			if( m_oldPos == m_rootObj.position )
			{
				return;
			}
			
			// Manhattan distance; e.g. a move of (0.05, 0, 0.04) sums to 0.09 and is skipped.
			float	sa	= Mathf.Abs(m_oldPos.x - m_rootObj.position.x)
						+ Mathf.Abs(m_oldPos.y - m_rootObj.position.y)
						+ Mathf.Abs(m_oldPos.z - m_rootObj.position.z);
			
			if( sa < m_CheckDifference )
				return;			
		}
		else	m_startTimer--;
	
		m_oldPos	= new Vector3( m_rootObj.position.x, m_rootObj.position.y, m_rootObj.position.z );

        if (m_isBox == false)
        {
            m_rootObj.rotation = Quaternion.identity;
        }

		RaycastHit hit = new RaycastHit();
		// Only colliders on layer 8 are hit.
		int Mask = (1 << 8);

		for(int i = 0; i < m_RayCheckObjs.Count; ++i )
		{
			// The ray starts m_CheckStartHeight above the root, so with the defaults it finds
			// ground from 3 above to 12 below the root.
			Vector3 vec	= new Vector3( m_RayCheckObjs[i].position.x
					        		 , m_rootObj.position.y + m_CheckStartHeight
					        		 , m_RayCheckObjs[i].position.z );

			float	oldY	= m_RayCheckObjs[i].position.y;

			// 地形判定
			if( Physics.Raycast( vec, Vector3.down, out hit, m_CheckEndHeight, Mask ))
			{
				// First contact snaps to the ground and aligns to its normal, regardless of
				// m_useRotate.
				if( !m_isGround[i] )//地形情報なし
				{
					m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x
							                                , hit.point.y + m_HeightOffset
							                                , m_RayCheckObjs[i].position.z );

					m_RayCheckObjs[i].rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
					m_isGround[i] = true;
				}
				else
				{
					// 地面判定
					if( Mathf.Abs(oldY - ( hit.point.y + m_HeightOffset )) > m_maxPosSpeed )
					{
						if( oldY < hit.point.y + m_HeightOffset )
							m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x, oldY + m_maxPosSpeed
																	, m_RayCheckObjs[i].position.z );
						else
							m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x, oldY - m_maxPosSpeed
																	, m_RayCheckObjs[i].position.z );
					}
					else
					{
						m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x
						    												, hit.point.y + m_HeightOffset
						    												, m_RayCheckObjs[i].position.z );
					}
					

					if( m_useRotate )
					{
						// 回転処理
						Quaternion oldRot = m_RayCheckObjs[i].rotation;
						Quaternion realRot = Quaternion.FromToRotation(Vector3.up, hit.normal);

						float rx, ry, rz, rw;

						// Each quaternion component moves toward the ground-aligned rotation by at
						// most m_maxRotSpeed per update.
						if( Mathf.Abs(oldRot.x - realRot.x) > m_maxRotSpeed )
						{
							if( oldRot.x < realRot.x )
								rx = oldRot.x + m_maxRotSpeed;
							else
								rx = oldRot.x - m_maxRotSpeed;
						}else rx = realRot.x;

						if( Mathf.Abs(oldRot.y - realRot.y) > m_maxRotSpeed )
						{
							if( oldRot.y < realRot.y )
								ry = oldRot.y + m_maxRotSpeed;
							else
								ry = oldRot.y - m_maxRotSpeed;
						}else ry = realRot.y;

						if( Mathf.Abs(oldRot.z - realRot.z) > m_maxRotSpeed )
						{
							if( oldRot.z < realRot.z )
								rz = oldRot.z + m_maxRotSpeed;
							else
								rz = oldRot.z - m_maxRotSpeed;
						}else rz = realRot.z;

						if( Mathf.Abs(oldRot.w - realRot.w) > m_maxRotSpeed )
						{
							if( oldRot.w < realRot.w )
								rw = oldRot.w + m_maxRotSpeed;
							else
								rw = oldRot.w - m_maxRotSpeed;
						}else rw = realRot.w;

						m_RayCheckObjs[i].rotation = new Quaternion(rx, ry, rz, rw);

                        // Boxes keep only the root's yaw, replacing the tilt computed above.
                        if (m_isBox == true)
                        {
                            m_RayCheckObjs[i].rotation = Quaternion.AngleAxis(m_rootObj.rotation.eulerAngles.y, Vector3.up);
                        }
					}
					
				}
			}
			else // 何も見つからない時はターゲットから引いてくるよ
			{
				// 地面判定
				if( Mathf.Abs(oldY - m_rootObj.position.y) > m_maxPosSpeed * 3 )
				{
					if( oldY > m_rootObj.position.y )
						m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x, oldY - m_maxPosSpeed*3
																, m_RayCheckObjs[i].position.z );
					else
						m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x, oldY + m_maxPosSpeed*3
																, m_RayCheckObjs[i].position.z );
				}
				else
				{
					m_RayCheckObjs[i].position = new Vector3( m_RayCheckObjs[i].position.x
					    												, m_rootObj.position.y
					    												, m_RayCheckObjs[i].position.z );
				}

				if( m_useRotate )
				{
					m_RayCheckObjs[i].rotation = Quaternion.identity;
				}
				m_isGround[i] = false;
			}
		}
	}
}
