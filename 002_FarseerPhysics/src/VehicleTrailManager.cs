/*
 * Keeps trail objects following registered vehicle anchors, then lets them linger after their
 * anchor is removed. RegisterAnchor creates one trail instance per anchor under this transform,
 * and LateUpdate copies each anchor's position and rotation onto its trail. UnRegisterAnchor
 * detaches the entry, gives the trail its own material copy, and starts a three-second countdown.
 * When the countdown runs out, LateUpdate destroys both the trail and that material.
 */
using System;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public class VehicleTrailManager : InitializationBehaviour
{
  public GameObject prefab;
  /// <summary>
  /// TrailAnchor is a struct, so each change to an entry is made on a copy and must be written back
  /// into the list.
  /// </summary>
  private List<TrailAnchor> trails = new List<TrailAnchor>();

  private void LateUpdate()
  {
    for (int index = 0; index < this.trails.Count; ++index)
    {
      TrailAnchor trail = this.trails[index];
      if (trail.destroy)
      {
        trail.destroyTime -= Time.deltaTime;
        // Detached entries no longer move, so their trail stays where the anchor last was.
        if (trail.destroyTime < 0.0)
        {
          UnityEngine.Object.Destroy(trail.trail);
          UnityEngine.Object.Destroy(trail.instanceMaterial);
          this.trails.RemoveAt(index);
          // Stepping the index back after RemoveAt keeps the entry that shifted into this slot
          // from being skipped.
          --index;
          continue;
        }
      }
      else
      {
        trail.trail.transform.position = trail.anchor.transform.position;
        trail.trail.transform.rotation = trail.anchor.transform.rotation;
      }
      this.trails[index] = trail;
    }
  }

  internal void UnRegisterAnchor(VehicleTrailAnchor vehicleTrailAnchor)
  {
    this.RemoveAnchor(vehicleTrailAnchor, 3f);
  }

  internal void RegisterAnchor(VehicleTrailAnchor vehicleTrailAnchor)
  {
    // Registering an anchor twice does nothing, so each anchor owns at most one trail.
    if (this.ContainsAnchor(vehicleTrailAnchor))
      return;
    TrailAnchor trailAnchor = new TrailAnchor()
    {
      anchor = vehicleTrailAnchor,
      trail = GameObjectHelper.Instantiate(this.prefab, this.transform, new Vector3?(vehicleTrailAnchor.transform.position), new Quaternion?(vehicleTrailAnchor.transform.rotation))
    };
    this.trails.Add(trailAnchor);
    // Clearing removes any points already in the TrailRenderer, so the trail starts empty.
    trailAnchor.trail.GetComponent<TrailRenderer>().Clear();
  }

  private bool ContainsAnchor(VehicleTrailAnchor anchor)
  {
    for (int index = 0; index < this.trails.Count; ++index)
    {
      if (this.trails[index].anchor == anchor)
        return true;
    }
    return false;
  }

  internal void SetTrailMaterial(
    VehicleTrailAnchor vehicleTrailAnchor,
    Material material)
  {
    for (int index = 0; index < this.trails.Count; ++index)
    {
      TrailAnchor trail = this.trails[index];
      // Detached entries have a null anchor and never match here, so their copied material is left
      // in place.
      if (trail.anchor == vehicleTrailAnchor)
        trail.rend.material = material;
    }
  }

  private void RemoveAnchor(VehicleTrailAnchor vehicleTrailAnchor, float destroyTrailTime = 0.0f)
  {
    for (int index = 0; index < this.trails.Count; ++index)
    {
      TrailAnchor trail = this.trails[index];
      if (trail.anchor == vehicleTrailAnchor)
      {
        // Clearing the anchor stops LateUpdate from following it and keeps later lookups for this
        // anchor from matching.
        trail.anchor = null;
        trail.destroy = true;
        trail.destroyTime = destroyTrailTime;
        if (trail.trail != null)
        {
          // The copy becomes this trail's own material, and LateUpdate destroys it together with
          // the trail. The _ClipMatrix value is read from the shared material and set on the copy.
          trail.instanceMaterial = UnityEngine.Object.Instantiate<Material>(trail.rend.sharedMaterial);
          if (trail.instanceMaterial.HasProperty("_ClipMatrix"))
            trail.instanceMaterial.SetMatrix("_ClipMatrix", trail.rend.sharedMaterial.GetMatrix("_ClipMatrix"));
          trail.rend.material = trail.instanceMaterial;
        }
        this.trails[index] = trail;
        break;
      }
    }
  }

  private struct TrailAnchor
  {
    public VehicleTrailAnchor anchor;
    public GameObject trail;
    public bool destroy;
    public float destroyTime;
    public Material instanceMaterial;
    private TrailRenderer _rend;

    public TrailRenderer rend
    {
      get
      {
        // The cached renderer persists only in copies that are written back into the list;
        // otherwise it is fetched again.
        if (this._rend == null)
          this._rend = this.trail.GetComponent<TrailRenderer>();
        return this._rend;
      }
    }
  }
}
