/*
 * Base for joint components. OnEnable registers with FarseerWorld, which calls the subclass's
 * Create while a world exists, and OnDisable removes and disposes the joint. Anchors are stored
 * once with the mirror flip divided out. Dispose clears that flag, so the next Create recomputes
 * them from the current transforms.
 */
using TordeRel;
using Microsoft.Xna.Framework;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

[CloneableAttribute]
public abstract class FarseerJoint : MonoBehaviour
{
	[HideInInspector]
	[CloneableField]
	//記錄Anchors是否已經被設定過
	public bool anchorsInitialized;

	[HideInInspector]
	[CloneableField]
	public Vector2 anchorAUnflipped = Vector2.zero;

	[HideInInspector]
	[CloneableField]
	public Vector2 anchorBUnflipped = Vector2.zero;

	protected abstract FarseerPhysics.Dynamics.Joints.Joint joint { get; }
    //創建DistanceJoint、PrismaticJoint、RevoluteJoint
	public abstract FarseerPhysics.Dynamics.Joints.Joint Create(FarseerPhysics.Dynamics.World world);

	public bool isInitialized
	{
		get
		{
			return this.joint != null;
		}
	}

	/// <summary>
	/// Reads and writes the live joint, so it needs isInitialized to be true.
	/// </summary>
	public float breakPoint
	{
		get
		{
			return this.joint.Breakpoint;
		}
		set
		{
			this.joint.Breakpoint = value;
		}
	}

	protected virtual void OnEnable()
	{
        //物理管理器
		SingletonMonoBehaviour<FarseerWorld>.Instance.AddJoint(this);
	}

	protected virtual void OnDisable()
	{
		if (SingletonMonoBehaviour<FarseerWorld>.DoesInstanceExist())
		{
			SingletonMonoBehaviour<FarseerWorld>.Instance.RemoveJoint(this);
		}
	}

    /// <summary>
    /// 取得joint中的反作用力
    /// </summary>
	public Vector2 GetReactionForce()
	{
		// The solver's impulse is scaled by the inverse step time to give a force; with deltaTime
		// 0.02 the factor is 50.
		return this.joint.GetReactionForce(1f / SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime).ToUnityVector();
	}

	/// <summary>
    ///取得joint中的反作用力矩
    /// </summary>
	public float GetReactionTorque()
	{
		return this.joint.GetReactionTorque(1f / SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime);
	}

	public virtual void Dispose()
	{
		this.anchorsInitialized = false;
	}
}
