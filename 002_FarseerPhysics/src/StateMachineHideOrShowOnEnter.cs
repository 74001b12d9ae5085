/*
 * Animator state hook that switches renderers under the animator's object on state entry. If
 * showAllOtherObjects is set, it first enables every renderer below each OfficeAssembler child
 * that reports itself visible for the current "AssemblyPose" value. Then it hides or shows each
 * entry in objects. An entry is a path relative to the animator's transform. Some alias names
 * expand, through recursive calls, into one or two mesh paths. Only Renderer.enabled changes, and
 * a missing child or renderer is skipped without error.
 */
using UnityEngine;

public class StateMachineHideOrShowOnEnter : StateMachineBehaviour
{
	public enum VisibilityFunctions
	{
		Hide,
		Show,
	}
	
	public VisibilityFunctions function;
	public string[] objects;
	public bool showAllOtherObjects = true;

	/// <summary>
	/// Set in OnStateEnter and read by Hide and Show, so calling those public methods before any
	/// state entry has no transform to search.
	/// </summary>
	private Transform transform;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The blanket show runs first, so the named hides below still win for their objects.
		if (showAllOtherObjects)
		{
            OfficeAssembler[] assemblers = animator.gameObject.GetComponentsInChildren<OfficeAssembler>();
            foreach (OfficeAssembler assembler in assemblers)
            {
                // The visibility check uses the integer parameter "AssemblyPose" on this animator.
                if (assembler.IsVisible(animator.GetInteger("AssemblyPose")))
                {
                    Renderer[] renderers = assembler.gameObject.GetComponentsInChildren<Renderer>();
                    foreach (Renderer renderer in renderers)
                    {
                        renderer.enabled = true;
                    }
                }
            }
		}
		
		// Must be assigned before the loop, because Hide and Show search from it.
		transform = animator.transform;
		
		for (int i = 0; i < objects.Length; i++)
		{
			if (function == VisibilityFunctions.Hide)
			{
				Hide(objects[i]);
			}
			else
			{
				Show(objects[i]);
			}
		}
	}

	public void Hide(string name)
	{
        // An alias recurses with real mesh paths, which match no alias and so reach the Find at
        // the end. The return keeps the alias text itself from being looked up as a child.
        if (name == "BendyArms")
        {
            Hide("Bendy/RArmMesh");
            Hide("Bendy/LArmMesh");
            return;
        }

		if (name == "RBendyArm")
		{
			Hide("Bendy/RArmMesh");
			return;
        }

        if (name == "LBendyArm")
        {
            Hide("Bendy/LArmMesh");
            return;
        }
        
		if (name == "BossBendyArms")
		{
			Hide("BossBendy/BossRArmMesh");
            Hide("BossBendy/BossLArmMesh");
            return;
        }

        if (name == "RBossBendyArm")
        {
            Hide("BossBendy/BossRArmMesh");
            return;
        }

        if (name == "LBossBendyArm")
        {
            Hide("BossBendy/BossLArmMesh");
            return;
        }
        if (name == "Ass01BendyArms")
        {
            Hide("Ass01Bendy/Ass01RArmMesh");
            Hide("Ass01Bendy/Ass01LArmMesh");
            return;
        }

        if (name == "RAss01BendyArm")
        {
            Hide("Ass01Bendy/Ass01RArmMesh");
            return;
        }

        if (name == "LAss01BendyArm")
        {
            Hide("Ass01Bendy/Ass01LArmMesh");
            return;
			
        }
        if (name == "Ass02BendyArms")
        {
            Hide("Ass02Bendy/Ass02RArmMesh");
            Hide("Ass02Bendy/Ass02LArmMesh");
            return;
        }

        if (name == "RAss02BendyArm")
        {
            Hide("Ass02Bendy/Ass02RArmMesh");
            return;
        }

        if (name == "LAss02BendyArm")
        {
            Hide("Ass02Bendy/Ass02LArmMesh");
            return;
			
        }
        if (name == "ConstructionHelmet")
        {
            Hide("ConstructionHelmet/ConstructionHelmetRoot/ConstructionHelmet01-Up:01");
            return;
        }
        // Unlike the aliases above, these two branches do not return, so after their mesh paths
        // the given name is also looked up as a child and switched if it is found.
        if (name == "CoiledCable")
		{
			Hide("Cable/CoiledCableRoot/CoiledCableMesh");
		}
		if(name == "PluggedCable")
		{
			Hide("Cable/PluggedCableMesh");
			Hide("Cable/PluggedCableBone01/PluggedCableBone02/PluggedCablePlugMesh");
		}

		// Find accepts slash-separated paths below the transform, e.g. "Bendy/RArmMesh".
		Transform child = transform.Find(name);
		if (child != null)
		{
			Renderer renderer = child.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Mirror of Hide, with the same aliases and paths, but it enables the renderers.
	/// </summary>
	public void Show(string name)
	{
        if (name == "BendyArms")
        {
            Show("Bendy/RArmMesh");
            Show("Bendy/LArmMesh");
            return;
        }

        if (name == "RBendyArm")
        {
            Show("Bendy/RArmMesh");
            return;
        }

        if (name == "LBendyArm")
        {
            Show("Bendy/LArmMesh");
            return;
        }
        
		if (name == "BossBendyArms")
		{
			Show("BossBendy/BossRArmMesh");
            Show("BossBendy/BossLArmMesh");
            return;
        }

        if (name == "RBossBendyArm")
        {
            Show("BossBendy/BossRArmMesh");
			return;
        }

        if (name == "LBossBendyArm")
        {
            Show("BossBendy/BossLArmMesh");
			return;
        }
        if (name == "Ass01BendyArms")
        {
            Show("Ass01Bendy/Ass01RArmMesh");
            Show("Ass01Bendy/Ass01LArmMesh");
            return;
        }

        if (name == "RAss01BendyArm")
        {
            Show("Ass01Bendy/Ass01RArmMesh");
            return;
        }

        if (name == "LAss01BendyArm")
        {
            Show("Ass01Bendy/Ass01LArmMesh");
            return;
			
        }
        if (name == "Ass02BendyArms")
        {
            Show("Ass02Bendy/Ass02RArmMesh");
            Show("Ass02Bendy/Ass02LArmMesh");
            return;
        }

        if (name == "RAss02BendyArm")
        {
            Show("Ass02Bendy/Ass02RArmMesh");
            return;
        }

        if (name == "LAss02BendyArm")
        {
            Show("Ass02Bendy/Ass02LArmMesh");
            return;
			
        }
        if (name == "ConstructionHelmet")
        {
            Show("ConstructionHelmet/ConstructionHelmetRoot/ConstructionHelmet01-Up:01");
            return;
        }
        // As in Hide, no return here, so the name itself is also looked up afterwards.
        if (name == "CoiledCable")
        {
            Show("Cable/CoiledCableRoot/CoiledCableMesh");
        }
        if(name == "PluggedCable")
		{
			Show("Cable/PluggedCableMesh");
			Show("Cable/PluggedCableBone01/PluggedCableBone02/PluggedCablePlugMesh");
		}
		Transform child = transform.Find(name);
		if (child != null)
		{
			Renderer renderer = child.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.enabled = true;
			}
		}
	}
}
