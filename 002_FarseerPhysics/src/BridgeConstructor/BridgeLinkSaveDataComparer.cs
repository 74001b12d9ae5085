/*
 * Treats two saved bridge links as equal when their track flag, link type and endpoints all match,
 * with coordinates snapped to a half-unit grid and direction ignored, so A→B equals B→A.
 * GetHashCode sums the snapped coordinates of both ends, so reversed links hash alike, in step
 * with the direction-insensitive equality.
 */
using UnityEngine;
using System.Collections.Generic;
using BridgeConstructor;

namespace BridgeConstructor
{
	public class BridgeLinkSaveDataComparer : IEqualityComparer<BridgeLinkSaveData>
	{
		bool IEqualityComparer<BridgeLinkSaveData>.Equals(BridgeLinkSaveData a, BridgeLinkSaveData b)
		{
			return IsEqual(a, b);
		}
	
		int IEqualityComparer<BridgeLinkSaveData>.GetHashCode(BridgeLinkSaveData b)
		{
			// Each coordinate is doubled and rounded: x 1.24 becomes 2 and x 1.26 becomes 3. The
			// sum is order-independent, so (0,0)→(1,0) and (1,0)→(0,0) both give sumX 2.
			int sumX = Mathf.RoundToInt(b.posFrom.x * 2f) + Mathf.RoundToInt(b.posTo.x * 2f);
			int sumY = Mathf.RoundToInt(b.posFrom.y * 2f) + Mathf.RoundToInt(b.posTo.y * 2f);
			return b.linkType.GetHashCode() ^ b.isTrack.GetHashCode() ^ (sumX * 397) ^ sumY;
		}

		internal static bool IsEqual(BridgeLinkSaveData a, BridgeLinkSaveData b)
		{
			return (a.isTrack == b.isTrack)
				&& a.linkType == b.linkType
				&& AreInSameLocation(a, b);
		}

		private static bool AreInSameLocation(BridgeLinkSaveData a, BridgeLinkSaveData b)
		{
			int aX1 = Mathf.RoundToInt(a.posFrom.x * 2f);
			int aY1 = Mathf.RoundToInt(a.posFrom.y * 2f);
			int aY2 = Mathf.RoundToInt(a.posTo.y * 2f);
			int aX2 = Mathf.RoundToInt(a.posTo.x * 2f);

			int bX1 = Mathf.RoundToInt(b.posFrom.x * 2f);
			int bY1 = Mathf.RoundToInt(b.posFrom.y * 2f);
			int bX2 = Mathf.RoundToInt(b.posTo.x * 2f);
			int bY2 = Mathf.RoundToInt(b.posTo.y * 2f);

			// The second check swaps b's endpoints, so a link stored in reverse still matches.
			return IsSameVector(aX1, aY1, aX2, aY2, bX1, bY1, bX2, bY2)
				|| IsSameVector(aX1, aY1, aX2, aY2, bX2, bY2, bX1, bY1);
		}

		private static bool IsSameVector(int aX1, int aY1, int aX2, int aY2, int bX1, int bY1, int bX2, int bY2)
		{
			return (aX1 == bX1)
				&& (aY1 == bY1)
				&& (aX2 == bX2)
				&& (aY2 == bY2);
		}
	}
}
