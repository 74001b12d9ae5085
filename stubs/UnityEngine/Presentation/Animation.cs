// Stand-in for the Unity engine's animation types (UnityEngine): Animator keeps its parameters and current state, enters the default state the host names (again after it was inactive or disabled), takes the transitions the host gives its controller once a frame and calls the state machine behaviours the host attaches to states; nothing is played back.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name, m_Tag;
		internal float m_NormalizedTime, m_Length;

		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		public bool IsTag(string tag) { return m_Tag != null && tag == m_Tag; }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public float speedMultiplier { get { return 1f; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		// Shared with clones, as the controller asset is.
		[SerializeField] Dictionary<string, List<StateMachineBehaviour>> m_StateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
		[SerializeField] Dictionary<string, string> m_StateTags = new Dictionary<string, string>();
		[SerializeField] List<Transition> m_Transitions = new List<Transition>();
		[SerializeField] string m_DefaultState;
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		// A clone starts again in no state, and enters the default one on its first update.
		[System.NonSerialized] AnimatorStateInfo m_State;

		public Animator() { EngineHost.FrameHooks.Add(UpdateState); }

		public RuntimeAnimatorController runtimeAnimatorController;

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		// A trigger is a bool that stays set until a transition uses it or it is reset.
		public void SetTrigger(string name) { m_Bools[name] = true; m_Triggers.Add(name); }
		public void ResetTrigger(string name) { m_Bools[name] = false; m_Triggers.Remove(name); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }
		public bool IsInTransition(int layerIndex) { return false; }

		// Host side: state machine behaviours and tags of a state, as a controller asset would define them.
		public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			List<StateMachineBehaviour> list;
			if (!m_StateBehaviours.TryGetValue(stateName, out list)) m_StateBehaviours[stateName] = list = new List<StateMachineBehaviour>();
			list.Add(behaviour);
		}

		public void SetStateTag(string stateName, string tag) { m_StateTags[stateName] = tag; }

		// Host side: the state the controller starts in, entered on the first update while active and enabled, and on the first one after
		// the animator was inactive or disabled.
		public void SetDefaultState(string stateName) { m_DefaultState = stateName; }

		// Host side: a transition from a state (null: from any other state) to another, taken when the parameter is an int equal to
		// the value or a set bool or trigger (a trigger is used up).
		public void AddTransition(string fromState, string toState, string parameter, int value = 1)
		{
			m_Transitions.Add(new Transition { from = fromState, to = toState, parameter = parameter, value = value });
		}

		// Once a frame, while active and enabled: the default state if none is entered, else the first transition of the
		// current state whose condition holds; then the current state's update (OnStateUpdate). Inactive or disabled, an animator
		// that has a default state leaves its state, as the engine resets it.
		void UpdateState()
		{
			if (this == null) { EngineHost.FrameHooks.Remove(UpdateState); return; }
			if (!isActiveAndEnabled) { if (m_DefaultState != null) m_State = default(AnimatorStateInfo); return; }
			if (m_State.m_Name == null && m_DefaultState != null) Play(m_DefaultState);
			else
				foreach (Transition t in m_Transitions)
				{
					if (t.to == m_State.m_Name || (t.from != null && t.from != m_State.m_Name)) continue;
					int i;
					if (m_Ints.TryGetValue(t.parameter, out i) ? i != t.value : !GetBool(t.parameter)) continue;
					if (m_Triggers.Contains(t.parameter)) ResetTrigger(t.parameter);
					Play(t.to);
					break;
				}
			if (m_State.m_Name != null) Notify(m_State, (b, a, s) => b.OnStateUpdate(a, s, 0));
		}

		sealed class Transition
		{
			public string from, to, parameter;
			public int value;
		}

		// Leaves the current state (OnStateExit) and enters the named one (OnStateEnter); playing the current state again without a time keeps it.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (stateName == m_State.m_Name && float.IsNegativeInfinity(normalizedTime)) return;
			AnimatorStateInfo previous = m_State;
			if (previous.m_Name != null) Notify(previous, (b, a, s) => b.OnStateExit(a, s, 0));
			string tag;
			m_StateTags.TryGetValue(stateName, out tag);
			m_State = new AnimatorStateInfo { m_Name = stateName, m_Tag = tag, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime, m_Length = ClipLength(stateName) };
			Notify(m_State, (b, a, s) => b.OnStateEnter(a, s, 0));
		}

		float ClipLength(string stateName)
		{
			if (runtimeAnimatorController != null)
				foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
					if (clip != null && clip.name == stateName) return clip.length;
			return 1f;
		}

		// The calls take the animator, so they capture nothing and the update made each frame allocates no delegate.
		void Notify(AnimatorStateInfo state, System.Action<StateMachineBehaviour, Animator, AnimatorStateInfo> call)
		{
			List<StateMachineBehaviour> list;
			if (!m_StateBehaviours.TryGetValue(state.m_Name, out list)) return;
			foreach (StateMachineBehaviour behaviour in list.ToArray())
			{
				try { call(behaviour, this, state); }
				catch (System.Exception e) { Debug.LogException(e); }
			}
		}
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();

		public void AddClip(AnimationClip clip, string newName) { m_States.Add(new AnimationState { name = newName, clip = clip }); }
		public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }
	}
}
