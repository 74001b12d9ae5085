/*
 * Decides, from saved link endpoints, whether a link passes a placement test against existing
 * track links. The test fails if the link crosses a track link it shares no endpoint with. It also
 * fails if the link shares an endpoint with a track link while its other end lies above either end
 * of that track link. Finally, it fails if the link leads upward from a grounded joint whose
 * TrackBuildType isn't NoAutoTrack. Endpoints are matched by
 * BridgeController.AreJointPositionsTheSame, not by joint identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordeRel.Math;
using UnityEngine;

namespace TordeRel
{
    internal static class Struts
    {
        /// <summary>
        /// Only track links are compared. With no track links, the result depends on the
        /// grounded-joint test alone.
        /// </summary>
        public static bool HasStrutting(BridgeLinkSaveData link, List<BridgeLink> links, Func<Vector2, BridgeJoint> getJointAt) {
            var td = links.Where(l => l.IsTrack).Select(l => l.GetSaveData()).ToArray();
            return !td.Any(t => Crosses(t, link) || IsAttachedUpward(t, link)) &&
                   !IsUpwardFromGroundTrackJoint(link, getJointAt);
        }

        /// <summary>
        /// Only the first grounded qualifying end is checked. For example, a grounded from-joint at
        /// y=0 with posTo at y=1 returns true, and the to end is then not examined.
        /// </summary>
        static bool IsUpwardFromGroundTrackJoint(BridgeLinkSaveData link, Func<Vector2, BridgeJoint> getJointAt) {
            var bridgeJointFrom = getJointAt(link.posFrom);
            var bridgeJointTo = getJointAt(link.posTo);
            if (bridgeJointFrom != null && bridgeJointFrom.Grounded && bridgeJointFrom.TrackBuildType != TrackBuildType.NoAutoTrack) {
                return link.posTo.y > bridgeJointFrom.GetCurrentPos().y;
            }
            if (bridgeJointTo != null && bridgeJointTo.Grounded && bridgeJointTo.TrackBuildType != TrackBuildType.NoAutoTrack) {
                return link.posFrom.y > bridgeJointTo.GetCurrentPos().y;
            }
            return false;
        }

        /// <summary>
        /// For example, an existing link from (0,0) to (2,0) and a new link from (2,0) to (3,1):
        /// linkFrom matches existingTo, and 1 &gt; 0, so the result is true.
        /// </summary>
        static bool IsAttachedUpward(BridgeLinkSaveData existing, BridgeLinkSaveData link) {
            var existingFrom = existing.posFrom;
            var existingTo = existing.posTo;
            var linkFrom = link.posFrom;
            var linkTo = link.posTo;
            var isUpwardFromFirstExisting = linkFrom.y > existingFrom.y || linkFrom.y > existingTo.y;
            var isUpwardFromSecondExisting = linkTo.y > existingFrom.y || linkTo.y > existingTo.y;
            return 
                BridgeController.AreJointPositionsTheSame(linkFrom, existingFrom) && isUpwardFromSecondExisting
                || BridgeController.AreJointPositionsTheSame(linkTo, existingFrom) && isUpwardFromFirstExisting
                || BridgeController.AreJointPositionsTheSame(linkFrom, existingTo) && isUpwardFromSecondExisting
                || BridgeController.AreJointPositionsTheSame(linkTo, existingTo) && isUpwardFromFirstExisting;
        }

        /// <summary>
        /// Segments that only touch at a shared joint position count as attached, not as crossing.
        /// </summary>
        static bool Crosses(BridgeLinkSaveData existing, BridgeLinkSaveData link) {
            var linesCross = Vector2Helper.FasterLineSegmentIntersection(link.posFrom, link.posTo, existing.posFrom, existing.posTo);
            return linesCross && !IsAttached(existing, link);
        }

        private static bool IsAttached(BridgeLinkSaveData a, BridgeLinkSaveData b) {
            var posA_from = a.posFrom;
            var posA_to = a.posTo;
            var posB_from = b.posFrom;
            var posB_to = b.posTo;
            return BridgeController.AreJointPositionsTheSame(posA_from, posB_from)
                || BridgeController.AreJointPositionsTheSame(posA_from, posB_to)
                || BridgeController.AreJointPositionsTheSame(posA_to, posB_from)
                || BridgeController.AreJointPositionsTheSame(posA_to, posB_to);
        }
    }
}
