/*
 * A grid of 2D vectors over a square world area that acts as a flow field. Callers queue
 * directional or radial pushes in world coordinates; Update applies the queue to the cells in a
 * window around StandardPos, blurs each cell with its four neighbours, damps it and empties the
 * queue. GetVector bilinearly samples that window and adds a constant vector, returning only the
 * constant vector outside it. The window bounds start at zero, so no grid cell is updated or
 * sampled until StandardPos is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	[Serializable]
	public class VectorField
	{
		/// <summary>
		/// A queued push, held in normalised field coordinates until the next Update.
		/// </summary>
		private struct VectorParam
		{
			public eType mType;
			public Vector2 mPos;
			public Vector2 mVec;
			public float mRadius;
			public float mPow;
		}

		/// <summary>
		/// mCount stamps the Update pass that last touched the cell.
		/// </summary>
		private struct FieldParam
		{
			public Vector2 mVec;
			public uint mCount;
		}

		private enum eType
		{
			VECTOR,
			POINT
		}

		/// <summary>
		/// Indexed [x, y].
		/// </summary>
		private FieldParam[,] mFieldInfo;
		/// <summary>
		/// World units between neighbouring grid points.
		/// </summary>
		private float mPointInterval = 4f;
		private float mRateW;
		private float mRateH;
		private float mWidth;
		private float mHeight;
		private int mFieldW;
		private int mFieldH;
		/// <summary>
		/// Damping per second: with 0.8 at 60 fps each cell keeps about 98.7% of its vector per
		/// frame.
		/// </summary>
		public float mDumpRate = 0.8f;
		/// <summary>
		/// Weight a cell keeps in the blur; the remaining 0.03 is split equally among its four
		/// neighbours.
		/// </summary>
		public float mBlurRate = 0.97f;
		/// <summary>
		/// Half-width, in cells, of the updated window around StandardPos.
		/// </summary>
		private int mBehaveSize = 6;
		private int mMinx;
		private int mMaxx;
		private int mMiny;
		private int mMaxy;
		private uint mCounter;
		private Vector2 mConstantVec = Vector2.zero;
		private Vector2 mStandardPos = Vector2.zero;
		private List<VectorParam> mReserveParam = new List<VectorParam> ();

		public VectorField (int x, int y)
		{
			//内部的に二倍大きなマップにしておく
			mWidth = x;
			mHeight = y;
			// Example with x = 20: 40 cells across, mRateW = 1/160 and a world half-width of 80,
			// so the field covers -80 to 80.
			mFieldW = (int)(mWidth * 2);
			mFieldH = (int)(mHeight * 2);
			mFieldInfo = new FieldParam[mFieldW, mFieldH];
			mRateW = 1f / (mFieldW * mPointInterval);
			mRateH = 1f / (mFieldH * mPointInterval);
			// From here on mWidth and mHeight hold world half-widths, not the constructor counts.
			mWidth = (int)(mWidth * mPointInterval);
			mHeight = (int)(mHeight * mPointInterval);
		}

		public Vector2 ConstantVec {
			get { return mConstantVec; }
			set { mConstantVec = value; }
		}

		//影響を受ける範囲を計算するための 基準となる中心。
		public Vector2 StandardPos {
			get { return mStandardPos; }
			set {
				mStandardPos = value;
				// Recomputes the update window each time the centre moves.
				GetBehaveRange (out mMinx, out mMaxx, out mMiny, out mMaxy);
			}
		}

		//引数はx,yがワールド座標で
		public void AddVecField (float x, float y, Vector2 vec, float radius)
		{
			WorldToField (ref x, ref y);

			// Pushes outside the grid are dropped.
			if (x >= 1 || x < 0 || y >= 1 || y < 0) {
				return;
			}
			// Radius goes from world units to the same normalised scale as the position, e.g. 8
			// becomes 0.05 with mRateW 1/160.
			radius *= mRateW;

			mReserveParam.Add (
				new VectorParam {
					mType = eType.VECTOR,
					mPos = new Vector2 (x, y),
					mVec = vec,
					mRadius = radius
				});
		}

		public void AddPointField (float x, float y, float pow, float radius)
		{
			WorldToField (ref x, ref y);

			if (x >= 1 || x < 0 || y >= 1 || y < 0) {
				return;
			}
			radius *= mRateW;

			mReserveParam.Add (
				new VectorParam {
					mType = eType.POINT,
					mPos = new Vector2 (x, y),
					mPow = pow,
					mRadius = radius
				});
		}

		private void WorldToField (ref float x, ref float y)
		{
			// Shifts by the half-width and scales, mapping world -80..80 to 0..1 in the x = 20
			// case.
			x = x + (mWidth);
			y = y + (mHeight);
			x = x * (mRateW);
			y = y * (mRateH);
		}

		private void UpdateCount ()
		{
			mCounter++;
			// Wraps just before the maximum so the increment cannot overflow.
			if (mCounter > uint.MaxValue - 10) {
				mCounter = 0;
			}
		}

		private void GetBehaveRange (out int minx, out int maxx, out int miny, out int maxy)
		{
			Vector2 p = mStandardPos;
			p.x += mWidth;
			p.y += mHeight;
			// Cell coordinate of the centre; e.g. StandardPos (0, 0) gives 20 and a window of 14
			// to 26, clamped to the grid, upper bound exclusive.
			Vector2 pp = p / mPointInterval;
			minx = Mathf.Max ((int)pp.x - mBehaveSize, 0);
			maxx = Mathf.Min ((int)pp.x + mBehaveSize, mFieldW);
			miny = Mathf.Max ((int)pp.y - mBehaveSize, 0);
			maxy = Mathf.Min ((int)pp.y + mBehaveSize, mFieldH);
		}

		//格子点ベースでフィールドを走査し、構造体を送らせる
		public void Update ()
		{
			// Share per neighbour: (1 − 0.97) × 0.25 = 0.0075, so the five weights total 1.
			float blurRate = (1 - mBlurRate) * 0.25f;
			float dump = 1 - (mDumpRate * Time.deltaTime);
			Vector2 newVec;

			//param
			uint tmpCount = mCounter;
			UpdateCount ();

			for (int i = mMiny; i < mMaxy; ++i) {
				for (int j = mMinx; j < mMaxx; ++j) {
					// Cells stamped with the previous counter were updated last pass; any other
					// cell had left the window and restarts from zero.
					if (mFieldInfo [j, i].mCount != tmpCount) {
						mFieldInfo [j, i].mVec = Vector2.zero;
					}
					mFieldInfo [j, i].mCount = mCounter;

					if (mReserveParam.Count > 0) {
						ApplyVectorParam (ref mFieldInfo [j, i].mVec, (j * (mPointInterval)), (i * (mPointInterval)));
					}

					// Edge cells lack four neighbours and skip the blur. The blur is in place, so
					// left and lower neighbours already hold this pass's values.
					if (i >= 1 && j >= 1 && i < (mFieldH - 1) && j < (mFieldW - 1)) {
						newVec = mFieldInfo [j, i].mVec * mBlurRate
							+ mFieldInfo [j + 1, i].mVec * blurRate
							+ mFieldInfo [j - 1, i].mVec * blurRate
							+ mFieldInfo [j, i + 1].mVec * blurRate
							+ mFieldInfo [j, i - 1].mVec * blurRate;
						mFieldInfo [j, i].mVec = newVec;
					}
					mFieldInfo [j, i].mVec *= dump;
				}
			}
			// Each push is applied once, in the Update that follows its queuing.
			mReserveParam.Clear ();
		}

		private void ApplyVectorParam (ref Vector2 field, float xx, float yy)
		{
			Vector2 fieldspace;
			fieldspace.x = xx * mRateW;
			fieldspace.y = yy * mRateH;

			Vector2 difVec;
			for (int i = 0; i < mReserveParam.Count; ++i) {
				difVec = fieldspace - mReserveParam [i].mPos;
				float length = difVec.magnitude;

				// Distance is in normalised units, checked against the converted radius.
				if (length > mReserveParam [i].mRadius) {
					continue;
				}

				// Falloff is (1 − distance)², e.g. distance 0.05 gives 0.9025 of the push.
				float valueRate = (1 - length);
				switch (mReserveParam [i].mType) {
				case eType.VECTOR:
					field = field + valueRate * valueRate * mReserveParam [i].mVec;
					break;
				case eType.POINT:
					// Points away from the push centre, so a positive power pushes outward; at the
					// centre itself the direction is zero.
					difVec.Normalize ();
					field = field + valueRate * valueRate * difVec * mReserveParam [i].mPow;
					break;
				}
			}
		}

		public Vector2 GetVector (float x, float y)
		{
			x = x + (mWidth);
			y = y + (mHeight);
			x = x / (mPointInterval);
			y = y / (mPointInterval);

			int fieldL = (Mathf.FloorToInt (x));
			int fieldR = (Mathf.CeilToInt (x));
			int fieldB = (Mathf.FloorToInt (y));
			int fieldU = (Mathf.CeilToInt (y));

			// Fractional part inside the cell, used as interpolation weight; e.g. world x = 2
			// gives coordinate 20.5, so cells 20 and 21 each get weight 0.5.
			float rateX = x % 1.0f;
			float rateY = y % 1.0f;

			// Samples needing any cell outside the updated window fall back to the constant vector
			// alone.
			if (fieldL < mMinx || fieldR >= mMaxx || fieldB < mMiny || fieldU >= mMaxy) {
				return mConstantVec;
			}

			Vector2 LB = mFieldInfo [fieldL, fieldB].mVec;
			Vector2 RB = mFieldInfo [fieldR, fieldB].mVec;
			Vector2 LU = mFieldInfo [fieldL, fieldU].mVec;
			Vector2 RU = mFieldInfo [fieldR, fieldU].mVec;

			Vector2 vec
				 = (1.0f - rateX) * (1.0f - rateY) * LB
				 + (rateX) * (1.0f - rateY) * RB
				 + (1.0f - rateX) * (rateY) * LU
				 + (rateX) * (rateY) * RU;
			return vec + mConstantVec;
		}

		public void DebugDraw ()
		{
			Vector2 vec;
			float xx, yy;
			Color color = Color.green;

			for (int y = 0; y < mFieldH; y++) {
				for (int x = 0; x < mFieldW; x++) {
					vec = mFieldInfo [x, y].mVec + mConstantVec;
					// Back to world coordinates; lines are drawn on the XZ plane, red inside the
					// update window and green outside.
					xx = x * mPointInterval - mWidth;
					yy = y * mPointInterval - mHeight;
					color = Color.green;
					if (x >= mMinx && x < mMaxx && y >= mMiny && y < mMaxy) {
						color = Color.red;
					}

					AppDebug.Debug.DrawLine (new Vector3 (xx, 0, yy),
						new Vector3 (xx + vec.x * (1), 0, yy + vec.y * (1)),
						color);
				}
			}
		}
	}
}
