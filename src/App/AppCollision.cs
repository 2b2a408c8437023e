/*
 * Keeps sphere and capsule collision shapes and runs pairwise overlap tests on them. Each shape is
 * set by offsets local to a joint Transform or to its parent object. A HIT_SPHERE or HIT_CAPSULE
 * holds the serializable setup, which a GeomSphere or GeomCapsule copies through setData. The
 * geom's Update turns those offsets into cached world positions. The static Check methods read
 * only those cached positions, so every geom must be updated before it is tested. A hit fills a
 * HIT_RESULT with a contact point, a push direction and the overlap depth.
 */
using UnityEngine;
using System.Collections.Generic;
namespace App {
public class AppCollision {
	/// <summary>
	/// Serializable sphere setup. ofs is a point in the joint's local space, and radius is used as
	/// is, without the joint's scale.
	/// </summary>
	[System.Serializable]
	public class HIT_SPHERE {
		public Transform joint = null;
		public bool isActive = true;
		public Vector3 ofs = Vector3.zero;
		public float radius = 1f;

		public HIT_SPHERE() {
		}
		public HIT_SPHERE(Vector3 setOfs, float setRadius, Transform setJoint) {
			this.ofs = setOfs;
			this.radius = setRadius;
			this.joint = setJoint;
		}
	}
	[System.Serializable]
	public class HIT_CAPSULE {
		public Transform jointS = null;
		public Transform jointE = null;
		public bool isActive = true;
		public Vector3 ofsS = Vector3.zero;
		public Vector3 ofsE = Vector3.zero;
		public float radius = 1f;

		public HIT_CAPSULE() {
		}
	}
	/// <summary>
	/// Runtime sphere that adds the owning object and its cached world position to the setup.
	/// </summary>
	public class GeomSphere : HIT_SPHERE {
		public GameObject mParent = null;
		public Vector3 mWPos = Vector3.zero;
		public Vector3 mWPosOld = Vector3.zero;
		public GeomSphere(GameObject parent) {
			this.mParent = parent;
		}
		public GeomSphere(HIT_SPHERE sphere, GameObject parent) {
			this.mParent = parent;
			this.setData(sphere);
		}
		/// <summary>
		/// Copies offset, radius and joint only, so this geom's isActive keeps its own value.
		/// </summary>
		public void setData(HIT_SPHERE sphere) {
			this.ofs = sphere.ofs;
			this.radius = sphere.radius;
			this.joint = sphere.joint;
		}
		/// <summary>
		/// The matrix comes from the joint when one is set, otherwise from the parent. With no
		/// parent it stays identity, so mWPos equals ofs.
		/// </summary>
		public void Update() {
			Matrix4x4 mtx = Matrix4x4.identity;

			if (this.mParent != null) {
				if (this.joint != null) {
					mtx = this.joint.localToWorldMatrix;
				} else {
					mtx = this.mParent.transform.localToWorldMatrix;
				}
			}
			// The previous position is kept before overwriting, so callers can compare this update
			// with the last one.
			this.mWPosOld = this.mWPos;
			this.mWPos = mtx.MultiplyPoint(ofs);
			if (bColZposOff)
				this.mWPos.z = 0f;
		}
	}
	/// <summary>
	/// Read by both geom Update methods. When true, world positions are flattened to z = 0 so the
	/// tests run in the XY plane.
	/// </summary>
	private static readonly bool bColZposOff = false;
	public class GeomCapsule : HIT_CAPSULE {
		public GameObject mParent = null;
		public Vector3 mWPosS = Vector3.zero;
		public Vector3 mWPosE = Vector3.zero;
		public GeomCapsule(GameObject parent) {
			this.mParent = parent;
		}
		public GeomCapsule(HIT_CAPSULE capsule, GameObject parent) {
			this.mParent = parent;
			this.setData(capsule);
		}
		public void setData(HIT_CAPSULE capsule) {
			this.ofsS = capsule.ofsS;
			this.ofsE = capsule.ofsE;
			this.radius = capsule.radius;
			this.jointS = capsule.jointS;
			this.jointE = capsule.jointE;
		}
		/// <summary>
		/// Each end point gets its own matrix, so one capsule can span two joints.
		/// </summary>
		public void Update() {
			Matrix4x4 mtxS = Matrix4x4.identity;
			Matrix4x4 mtxE = Matrix4x4.identity;
			if (this.mParent != null) {
				if (this.jointS != null) {
					mtxS = this.jointS.localToWorldMatrix;
				} else {
					mtxS = this.mParent.transform.localToWorldMatrix;
				}
				if (this.jointE != null) {
					mtxE = this.jointE.localToWorldMatrix;
				} else {
					mtxE = this.mParent.transform.localToWorldMatrix;
				}
			}
			mWPosS = mtxS.MultiplyPoint(this.ofsS);
			mWPosE = mtxE.MultiplyPoint(this.ofsE);
			if (bColZposOff)
				this.mWPosS.z = this.mWPosE.z = 0f;
		}
	}
	/// <summary>
	/// pos is the contact point, way is the push direction, and hitRange is the overlap depth: the
	/// sum of radii minus the distance.
	/// </summary>
	public struct HIT_RESULT {
		public Vector3 pos;
		public Vector3 way;
		public float hitRange;
	}
	/// <summary>
	/// Example: a at (0,0,0) with r=1 and b at (1.5,0,0) with r=1. Then l=1.5, hitLen=2 and
	/// hitRange=0.5. way starts as (-1,0,0), pointing b to a, and pos=(0.75,0,0), the middle of the
	/// overlap. way is then flipped to (1,0,0). If the centres coincide, way is the zero vector.
	/// </summary>
	public static bool CheckSphere(ref HIT_RESULT ret, GeomSphere aS, GeomSphere bS) {
		if (aS.isActive == false || bS.isActive == false)
			return false;

		Vector3 aWPos = aS.mWPos;
		Vector3 bWPos = bS.mWPos;

		Vector3 tmpVec = aWPos - bWPos;
		float l = tmpVec.magnitude;
		float hitLen = aS.radius + bS.radius;
		if (l > hitLen)
			return false;

		ret.hitRange = hitLen - l;

		ret.way = tmpVec.normalized;
		tmpVec = ret.way * (-aS.radius + ret.hitRange * 0.5f);
		ret.pos = aWPos + tmpVec;
		ret.way *= -1f;
		return true;
	}

	/// <summary>
	/// Finds the closest points of the two axis segments, at parameters s and t in [0,1], then
	/// compares their distance with the summed radii.
	/// </summary>
	public static bool CheckCapsule(ref HIT_RESULT ret,
	                                GeomCapsule aC,
	                                GeomCapsule bC) {
		if (aC.isActive == false || bC.isActive == false)
			return false;

		Vector3 P1 = aC.mWPosS;
		Vector3 Q1 = aC.mWPosE;
		Vector3 P2 = bC.mWPosS;
		Vector3 Q2 = bC.mWPosE;
		Vector3 resulPos1;
		Vector3 resulPos2;
		Vector3 VecLne1;
		float r1;
		float r2;
		// Radii are raised to at least 0.0001 so the contact test below never has a zero sum.
		if (aC.radius < 0.0001f)
			r1 = 0.0001f;
		else
			r1 = aC.radius;

		if (bC.radius < 0.0001f)
			r2 = 0.0001f;
		else
			r2 = bC.radius;
		
		VecLne1 = Q1 - P1;
		Vector3 Ret = VecLne1.normalized;
		Vector3 VecLne2 = Q2 - P2;
		Vector3 tmpVec = P1 - P2;
		float a = Vector3.Dot(VecLne1, VecLne1);
		float e = Vector3.Dot(VecLne2, VecLne2);
		float f = Vector3.Dot(VecLne2, tmpVec);
		float s, t;
		if (a <= 0.0001f && e <= 0.0001f) {
			s = t = 0f;
		}
		// A zero-length first axis acts as a point, so only t is solved on the second segment.
		if (a <= 0.0001f) {
			s = 0f;
			t = f / e;
			t = Mathf.Clamp(t, 0f, 1f);
		} else {
			float c = Vector3.Dot(VecLne1, tmpVec);
			if (e <= 0.0001f) {
				t = 0f;
				s = Mathf.Clamp(-c / a, 0f, 1f);
			} else {
				float b = Vector3.Dot(VecLne1, VecLne2);

				// denom is zero for parallel axes. Then s starts at 0 and t picks the matching
				// point.
				float denom = a * e - b * b;
				if (denom != 0f) {
					s = Mathf.Clamp((b * f - c * e) / denom, 0f, 1f);
				} else {
					s = 0f;
				}
				// When t leaves [0,1] it is clamped and s is solved again against that fixed end.
				t = (b * s + f) / e;
				if (t < 0f) {
					t = 0f;
					s = Mathf.Clamp(-c / a, 0f, 1f);
				} else if (t > 1f) {
					t = 1f;
					s = Mathf.Clamp((b - c) / a, 0f, 1f);
				}
			}
		}
		// Example: axis a from (0,0,0) to (2,0,0) and axis b from (1,1,-1) to (1,1,1), each with
		// r=0.6, give s=t=0.5. The closest points are (1,0,0) and (1,1,0), so hitRange=0.2,
		// pos=(1,0.5,0) and way=(0,1,0).
		tmpVec = VecLne1 * s;
		resulPos1 = tmpVec + P1;
		tmpVec = VecLne2 * t;
		resulPos2 = tmpVec + P2;
		ret.pos = Vector3.Lerp(resulPos1, resulPos2, 0.5f);
		tmpVec = resulPos1 - resulPos2;
		
		float tmpLen = tmpVec.magnitude;

		ret.hitRange = r1 + r2 - tmpLen;
		
		// The axes touch, so the closest-point gap has no direction, and capsule a's axis is used
		// instead.
		if (ret.hitRange + 0.0001f >= r1 + r2) {
			ret.way = Ret;
		} else {
			ret.way = tmpVec * -1f;

			if (ret.way.magnitude < 0.0001f) {
				ret.way = Vector3.up;
			} else {
				ret.way = ret.way.normalized;
			}
		}
		// ret is filled even when this returns false.
		if (ret.hitRange >= 0) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Crosses the line direction with the point's offset. It returns false, leaving Ret unchanged,
	/// when the point lies on the line or the line has no length.
	/// </summary>
	public static bool VEC_LineVertical(ref Vector3 Ret, Vector3 VLS, Vector3 VLE, Vector3 Pos) {
		Vector3 tmpVec = VLE - VLS;
		Vector3 v = Pos - VLS;		
		v = Vector3.Cross(tmpVec, v);

		if (v.magnitude < 0.0001f)
			return false;

		Ret = v;
		return true;
	}

	public static bool CheckSphereCapsule(ref HIT_RESULT ret,
										  GeomSphere aS,
										  GeomCapsule bC) {
		if (aS.isActive == false || bC.isActive == false)
			return false;

		Vector3 aWPos = aS.mWPos;
		Vector3 P, Q;
		P = bC.mWPosS;
		Q = bC.mWPosE;
		Vector3 tmpVec;
		Vector3 VecLne;
		Vector3 PQLine;
		float hitLen = aS.radius + bC.radius;

		tmpVec = aWPos - Q;
		PQLine = Q - P;
		float l;

		// A near zero-length capsule is tested as a sphere at its start point.
		if (PQLine.magnitude < 0.0001f) {
			AppCollision.GeomSphere p = new GeomSphere(bC.mParent);
			p.mWPos = bC.mWPosS;
			p.radius = bC.radius;
			return CheckSphere(ref ret, aS, p);
		}
		l = tmpVec.magnitude;
		float dotResult;
		// Reach is tested against Q, then P, then the perpendicular to the segment's interior. l
		// keeps the first distance within reach, so the end points win over the interior.
		if (l > hitLen) {
			tmpVec = (aWPos - P);
			l = tmpVec.magnitude;
			if (l > hitLen) {
				if (PQLine.magnitude < 0.0001f)
					return false;
				dotResult = Vector3.Dot(tmpVec, PQLine);
				l = PQLine.sqrMagnitude;
				
				// Example: sphere (0,2,0) with r=1, capsule from (-2,0,0) to (2,0,0) with r=1.5.
				// Both ends are 2.83 away, beyond hitLen 2.5. The projection is 8/16=0.5, which
				// gives a perpendicular distance of 2 and hitRange=0.5.
				if (0f < dotResult && dotResult < l) {
					dotResult = dotResult / l;
					VecLne = PQLine * dotResult;
					VecLne = P - aWPos + VecLne;
					
					l = VecLne.magnitude;
					if (l > hitLen)
						return false;
				} else {
					return false;
				}
			}
		}

		ret.hitRange = hitLen - l;

		if (VEC_LineVertical(ref tmpVec, P, Q, aWPos)) {
			tmpVec.Normalize();
			PQLine = P - aWPos;
			l = Vector3.Dot(tmpVec, PQLine);

			tmpVec *= bC.radius * (l / (aS.radius + bC.radius));

			P =P - tmpVec;
			Q = Q - tmpVec;
		}

		float r = aS.radius * bC.radius;
		
		tmpVec = P - aWPos;
		PQLine = Q - P;
		dotResult = Vector3.Dot(tmpVec, PQLine);
		// The axis direction is chosen to point from P toward the sphere's side.
		if (dotResult >= 0f) {
			PQLine = P - Q;
		} else {
			PQLine = Q - P;
		}

		if (PQLine.magnitude < 0.0001f) {
			ret.pos = P;
			ret.way = ret.pos - aWPos;
			if (ret.way.magnitude < 0.0001f) {
				ret.way = Vector3.up;
			} else {
				ret.way.Normalize();
			}
		} else {
			PQLine.Normalize();
			float A = PQLine.x * PQLine.x +
			PQLine.y * PQLine.y +
			PQLine.z * PQLine.z;
			float B = 2 * (tmpVec.x * PQLine.x +
			tmpVec.y * PQLine.y +
			tmpVec.z * PQLine.z);
			// Solves A·u² + B·u + C = 0 for where P + u·dir lies at squared distance r from the
			// sphere centre. A is 1 after normalising.
			float C = tmpVec.x * tmpVec.x +
			tmpVec.y * tmpVec.y +
			tmpVec.z * tmpVec.z - r;
			
			// Taking the absolute value gives a usable root even when the discriminant is
			// negative.
			float D = Mathf.Abs(B * B - 4 * A * C);
			if (Mathf.Abs(D) < 0.0001f) {
				D = 0;
			} else {
				D = Mathf.Sqrt(D);
			}
			// The smaller root is taken.
			float ø2 = (-B - D) / (2 * A);

			tmpVec = PQLine * ø2;
			ret.pos = P + tmpVec;
		
			

			ret.way = ret.pos - aWPos;

			// If the contact falls on the sphere centre, the capsule axis becomes the direction.
			if (ret.way.magnitude < 0.0001f) {
				ret.way = Q - P;
				ret.way.Normalize();
			} else {
				ret.way.Normalize();
			}
		}
		// Every pair that passes the reach tests reports a hit.
		return true;
	}

	/// <summary>
	/// Builds a sphere on gobj from the given joint, radius and offset, and appends it to list.
	/// </summary>
	public static void AddCollisionSphere(GameObject gobj,
	                                      List<GeomSphere> list,
	                                      Transform _joint,
	                                      float _radius,
	                                      Vector3 _ofs) {
		list.Add(new GeomSphere(new HIT_SPHERE() {
			joint = _joint,
			radius = _radius,
			ofs = _ofs
		}, gobj));
	}
}
}
