/*
 * Hides or shows named parts of the object's child hierarchy by turning their Renderer on or off.
 * Hide and Show first expand a group alias into one or more child paths and call themselves once
 * for each path. A path matches no alias, so that inner call goes on to Transform.Find, which
 * looks up a '/'-separated path relative to this object. Only the Renderer on the exact child
 * found is changed; its own children are left alone. A missing child or a child without a Renderer
 * is skipped silently.
 */
using UnityEngine;

public class AnimationHider : MonoBehaviour {
   public void Hide( string name ) {
      if (name == "BendyArms") {
         Hide("Bendy/RArmMesh");
         Hide("Bendy/LArmMesh");
         return;
      } else if (name == "RBendyArm") {
         Hide("Bendy/RArmMesh");
         return;
      } else if (name == "LBendyArm") {
         Hide("Bendy/LArmMesh");
         return;
      } else if (name == "BossBendyArms") {
         Hide("BossBendy/BossRArmMesh");
         Hide("BossBendy/BossLArmMesh");
         return;
      } else if (name == "RBossBendyArm") {
         Hide("BossBendy/BossRArmMesh");
         return;
      } else if (name == "LBossBendyArm") {
         Hide("BossBendy/BossLArmMesh");
         return;
      } else if (name == "Ass01BendyArms") {
         Hide("Ass01Bendy/Ass01RArmMesh");
         Hide("Ass01Bendy/Ass01LArmMesh");
         return;
      } else if (name == "RAss01BendyArm") {
         Hide("Ass01Bendy/Ass01RArmMesh");
         return;
      } else if (name == "LAss01BendyArm") {
         Hide("Ass01Bendy/Ass01LArmMesh");
         return;
      } else if (name == "Ass02BendyArms") {
         Hide("Ass02Bendy/Ass02RArmMesh");
         Hide("Ass02Bendy/Ass02LArmMesh");
         return;
      } else if (name == "RAss02BendyArm") {
         Hide("Ass02Bendy/Ass02RArmMesh");
         return;
      } else if (name == "LAss02BendyArm") {
         Hide("Ass02Bendy/Ass02LArmMesh");
         return;
      } else if (name == "ConstructionHelmet") {
         Hide("ConstructionHelmet/ConstructionHelmetRoot/ConstructionHelmet01-Up:01");
         return;
      } else if (name == "CoiledCable") {
         Hide("Cable/CoiledCableRoot/CoiledCableMesh");
      }
      // This check is separate from the chain above, so "PluggedCable" hides both cable meshes and
      // then also tries a direct child with that exact name.
      if (name == "PluggedCable") {
         Hide("Cable/PluggedCableMesh");
         Hide("Cable/PluggedCableBone01/PluggedCableBone02/PluggedCablePlugMesh");
      }
      // Aliases that returned above never get here. Plain paths and the two cable names do.
      var transform = base.transform.Find(name);
      if (transform != null) {
         var component = transform.GetComponent<Renderer>();
         if (component != null) {
            component.enabled = false;
         }
      }
   }

   /// <summary>
   /// Mirrors Hide for every alias and path, but sets Renderer.enabled to true, so any Hide call
   /// can be reversed by a Show call with the same name.
   /// </summary>
   public void Show( string name ) {
      if (name == "BendyArms") {
         Show("Bendy/RArmMesh");
         Show("Bendy/LArmMesh");
         return;
      } else if (name == "RBendyArm") {
         Show("Bendy/RArmMesh");
         return;
      } else if (name == "LBendyArm") {
         Show("Bendy/LArmMesh");
         return;
      } else if (name == "BossBendyArms") {
         Show("BossBendy/BossRArmMesh");
         Show("BossBendy/BossLArmMesh");
         return;
      } else if (name == "RBossBendyArm") {
         Show("BossBendy/BossRArmMesh");
         return;
      } else if (name == "LBossBendyArm") {
         Show("BossBendy/BossLArmMesh");
         return;
      } else if (name == "Ass01BendyArms") {
         Show("Ass01Bendy/Ass01RArmMesh");
         Show("Ass01Bendy/Ass01LArmMesh");
         return;
      } else if (name == "RAss01BendyArm") {
         Show("Ass01Bendy/Ass01RArmMesh");
         return;
      } else if (name == "LAss01BendyArm") {
         Show("Ass01Bendy/Ass01LArmMesh");
         return;
      } else if (name == "Ass02BendyArms") {
         Show("Ass02Bendy/Ass02RArmMesh");
         Show("Ass02Bendy/Ass02LArmMesh");
         return;
      } else if (name == "RAss02BendyArm") {
         Show("Ass02Bendy/Ass02RArmMesh");
         return;
      } else if (name == "LAss02BendyArm") {
         Show("Ass02Bendy/Ass02LArmMesh");
         return;
      } else if (name == "ConstructionHelmet") {
         Show("ConstructionHelmet/ConstructionHelmetRoot/ConstructionHelmet01-Up:01");
         return;
      } else if (name == "CoiledCable") {
         Show("Cable/CoiledCableRoot/CoiledCableMesh");
      }
      if (name == "PluggedCable") {
         Show("Cable/PluggedCableMesh");
         Show("Cable/PluggedCableBone01/PluggedCableBone02/PluggedCablePlugMesh");
      }
      var transform = base.transform.Find(name);
      if (transform != null) {
         var component = transform.GetComponent<Renderer>();
         if (component != null) {
            component.enabled = true;
         }
      }
   }
}
