/*
 * Supplies the spawn point and facing for vehicles and can snap the spawn down onto the ground
 * with a Farseer raycast. When placeVehiclesOnGround is off, the spawn is the transform position
 * plus offset, facing right or, if flip is set, left. An editor context menu command also drops
 * direct children onto the floor below this object.
 */
using FarseerPhysics.Dynamics;
using UnityEngine;

[SerializeWithLevel]
public class VehicleStartPosition : MonoBehaviour
{
  public Vector3 offset;
  [SerializeFieldWithLevel(1)]
  public bool flip;
  [SerializeFieldWithLevel(0)]
  public bool placeVehiclesOnGround = true;

  [ContextMenu("Project children to floor")]
  public void ProjectChildrenToFloor()
  {
    var hit = new FarseerRaycastHit();
    // Casts 10 units down from this object; on a hit every direct child takes the hit's y and
    // keeps its x and z, and on a miss nothing moves.
    if (FarseerWorld.Instance.Raycast(this.transform.position.XY(), Vector2.down, out hit, 10f, Category.All, predicate: null))
    {
      var pos = hit.point; 
      foreach (Transform t in this.transform)
      {
        var p = t.position;
        p.y = pos.y;
        t.position = p;
      }
    }
  }

  public void GetSpawn(out Vector3 position, out Vector3 direction)
  {
    var originalPosition = this.transform.position + this.offset;

    if (!this.placeVehiclesOnGround)
    {
      position = originalPosition;
      direction = this.GetDirection();
      return;
    }

    var finalPosition = originalPosition;
    position = finalPosition;
    direction = this.GetDirection();
    var normal = Vector3.up;
    // Only the Default layer's category is hit, up to 1000 units below the spawn.
    var layerMask = FarseerCollider.GetCategoryForLayer(LayerMask.NameToLayer("Default"));
    FarseerRaycastHit hit;
    if (FarseerWorld.Instance.Raycast(finalPosition.XY(), Vector2.down, out hit, 1000f, layerMask, predicate: null))
    {
      position = hit.point;
      // The 2D hit carries no depth, so z comes from the unsnapped position.
      position.z = originalPosition.z;
      normal = hit.normal;
      normal.z = 0f;
      // Uses the surface normal rotated a quarter turn clockwise as the direction: flat ground
      // with normal (0,1) gives (1,0,0), which is right, and flip negates it to left, matching
      // GetDirection. A normal of (-0.6,0.8) gives (0.8,0.6,0).
      direction = new Vector3(normal.y, -normal.x, 0f) * (this.flip ? -1 : 1);
    }
    else
    {
      Debug.LogWarning("Could not raycast the track level on vehicle spawn, using default position.");
    }
  }

  private Vector3 GetDirection()
  {
    return this.flip ? Vector3.left : Vector3.right;
  }

  private string GetDirectionName()
  {
    return this.flip ? "Left" : "Right";
  }
}
