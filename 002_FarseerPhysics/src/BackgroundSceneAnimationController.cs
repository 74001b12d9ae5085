/*
 * Drives the office background scene. On startup it collects every OfficeAssembler and
 * OfficeAnimator in the scene, hides the assemblers, and records each animator's position and the
 * main camera's position. LoadMenuState decides whether a new ani-scene load is needed.
 * LoadAniScene then cancels any running load or assembly and runs LoadAniSceneCoroutine, which
 * moves all pieces through pose -1 into the target pose, sets loadedScene and raises
 * AniSceneLoaded. The controller's own handler for that event either starts AssembleAniScene or
 * just updates assembler visibility. Other helpers relay player input, story dialogs, named
 * background animations and camera or office offsets.
 */
using TordeRel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BackgroundSceneAnimationController : SingletonInitializationBehaviour<BackgroundSceneAnimationController>
{
	/// <summary>
	/// When set, LoadMenuState logs the name of each configuration it receives.
	/// </summary>
	public bool logConfiguration;

	/// <summary>
	/// Handles to the running assembly and load coroutines, or null when none runs. LoadMenuState
	/// reads them to decide whether a new load interrupts a reassembly.
	/// </summary>
	private TordeRel.Coroutines.CustomCoroutines.CoroutineEx assembleCoroutine;
	private TordeRel.Coroutines.CustomCoroutines.CoroutineEx loadCoroutine;

	private Camera mainCamera;
	private Vector3 mainCamStartPos;

	/// <summary>
	/// SetLoop, LoadAniSceneCoroutine and OnPlayerInput stop the first category; EndStory stops
	/// both.
	/// </summary>
	private string officeSoundCategory = "Animations";
	private string officeSoundCategory2 = "Animations_DontStop";

	/// <summary>
	/// Loop id last chosen by DebugCycleLoop; it starts at 0.
	/// </summary>
	private int currentLoop = 0;

	private List<OfficeAssembler> officeAssemblers = new List<OfficeAssembler>();
	private List<OfficeAnimator> officeAnimators = new List<OfficeAnimator>();
	private List<Animator> backgroundObjects = new List<Animator>();
	/// <summary>
	/// Start positions that match officeAnimators by index, used by OffsetOffice. Both lists are
	/// filled once in AwakeEx, so their indices stay aligned.
	/// </summary>
	private List<Vector3> officeAnimatorStartPositions = new List<Vector3>();

	/// <summary>
	/// Maps a command id to the Animator that plays a state of that same name.
	/// </summary>
	private Dictionary<string, Animator> animationCommands = new Dictionary<string, Animator>();

	/// <summary>
	/// Raised with the scene id when LoadAniSceneCoroutine finishes; AwakeEx subscribes the
	/// controller's own handler.
	/// </summary>
	public event System.Action<int> AniSceneLoaded;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx());
		// The scene objects are collected only after the end of the current frame, so the lists
		// hold the objects present by then.
		yield return new WaitForEndOfFrame();

		officeAssemblers = FindObjectsOfType<OfficeAssembler>().ToList();
		officeAnimators = FindObjectsOfType<OfficeAnimator>().ToList();

		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			officeAssemblers[i].SetVisibility(false);
		}

		// -1 means no scene is loaded.
		loadedScene = -1;

		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			officeAnimatorStartPositions.Add(officeAnimators[i].transform.position);
		}

		AniSceneLoaded += OnAniSceneLoaded;

		// Camera.main stays null until a main camera exists, so initialization polls once per
		// frame.
		while (Camera.main == null)
		{
			yield return null;
		}

		mainCamera = Camera.main;
		mainCamStartPos = mainCamera.transform.position;
	}

	/// <summary>
	/// Id of the fully loaded ani-scene, or -1 before the first load and while a load is running.
	/// </summary>
	public int loadedScene { get; private set; }

	public void LoadMenuState(BackgroundSceneAnimationConfiguration configuration)
	{
		if (logConfiguration)
		{
			Debug.Log(configuration.name);
		}

		// A reload happens when the requested scene differs from the loaded one or when the
		// configuration asks for assembly. For example, loadedScene 3 with aniScene 3 and assemble
		// false only changes the loop.
		if (loadedScene != configuration.aniScene || configuration.assemble)
		{
			// If a load or assembly coroutine is still running, the new load is flagged as
			// interrupting, so pieces are reset to pose -1 first.
			bool interruptReassembly = loadCoroutine != null || assembleCoroutine != null;
			LoadAniScene(configuration.aniScene, configuration.assemble, interruptReassembly);
		}

		// The loop is applied right away, even when a new load has only just started.
		SetLoop(configuration.GetRandomLoop());
	}

	public void LoadAniScene(int id, bool assemble, bool interruptAssembly = false)
	{
		// Cancels any tracked load or assembly before the new load starts, so only one load runs
		// at a time.
		StopAllCoroutines();
		loadCoroutine = StartCoroutine(LoadAniSceneCoroutine(id, assemble, interruptAssembly));
	}

	private void SetLoop(int id)
	{
		AudioController.StopCategory(officeSoundCategory, 0);
		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			var animator = officeAnimators[i];
			animator.SetLoop(id);
			// Animators get the loop-changed trigger only when every assembler visible in the
			// loaded scene reports isAssembled.
			if (IsSceneAssembled(loadedScene))
			{
				animator.TriggerLoopChanged();
			}
		}
	}

	public void DebugCycleLoop()
	{
		// Alternates between loops 1 and 2: 0 becomes 1, 1 becomes 2, and 2 becomes 1.
		currentLoop = (currentLoop % 2) + 1;
		SetLoop(currentLoop);
	}

	private System.Collections.IEnumerable LoadAniSceneCoroutine(int id, bool assemble, bool interruptAssembly)
	{
		// Marks no scene as loaded for the whole load, so other calls see that a load is in
		// progress.
		loadedScene = -1;

		// Waits until every assembler's GameObject is active in the hierarchy before changing any
		// of them.
		while(!AreAssemblersActive())
		{
			yield return null;
		}

		AudioController.StopCategory(officeSoundCategory, 0);

		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			var animator = officeAnimators[i];
			animator.SetEnabled(true);
			animator.TriggerAniSceneLoad();
			// For an assembly or an interrupted load, animators are marked unassembled and sent to
			// the neutral pose -1 first.
			if (assemble || interruptAssembly)
			{
				animator.SetIsAssembled(false);
				animator.SetAssemblyPose(-1);		
			}
		}

		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			var assembler = officeAssemblers[i];
			if (assemble || interruptAssembly)
			{
				assembler.SetVisibility(false);
				assembler.ResetToNeutral();
			}
			assembler.TriggerAniSceneLoad();
			if (assemble || interruptAssembly)
			{
				assembler.SetAssemblyPose(-1);
			}
		}

		if (assemble || interruptAssembly)
		{
			// Every animator must reach pose -1 before the target pose is set.
			while (!IsSceneInAssemblyPose(-1))
			{
				yield return null;
			}
		}
		
		// A plain scene change without assembly keeps the animators marked as assembled through
		// the whole transition.
		if (!assemble && !interruptAssembly)
		{
			for (int i = 0; i < officeAnimators.Count; ++i)
			{
				officeAnimators[i].SetIsAssembled(true);
			}
		}

		
		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			officeAssemblers[i].SetAssemblyPose(id);
		}

		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			officeAnimators[i].SetAssemblyPose(id);
		}

		// Blocks until every animator reports the target pose; assemblers are not checked here.
		while (!IsSceneInAssemblyPose(id))
		{
			yield return null;
		}

		// With assemble set, the animators are disabled and the assemblers are disassembled at
		// their current positions for id. The AniSceneLoaded handler then starts AssembleAniScene
		// if any visible assembler is not assembled.
		if (assemble)
		{
			for (int i = 0; i < officeAnimators.Count; ++i)
			{
				officeAnimators[i].SetEnabled(false);
			}

			for (int i = 0; i < officeAssemblers.Count; ++i)
			{
				officeAssemblers[i].DisassembleAtCurrentPosition(id);
			}
		}
		else
		{
			// Without assembly the assemblers are just flagged as assembled; after an
			// interruption, the animators are flagged too.
			for (int i = 0; i < officeAssemblers.Count; ++i)
			{
				officeAssemblers[i].isAssembled = true;
			}

			if(interruptAssembly)
			{
				for (int i = 0; i < officeAnimators.Count; ++i)
				{
					officeAnimators[i].SetIsAssembled(true);
				}
			}
		}
		
		// loadedScene is set before the event fires, so handlers already see the new id.
		loadedScene = id;

		if (AniSceneLoaded != null)
		{
			AniSceneLoaded(id);
		}

		// Clearing the handle tells LoadMenuState that no load is running.
		loadCoroutine = null;
	}

	/// <summary>
	/// True only when every animator reports pose id, and true when there are no animators.
	/// </summary>
	private bool IsSceneInAssemblyPose(int id)
	{
		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			var animator = officeAnimators[i];
			if (animator.IsInAssemblyPose(id) == false)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True when no assembler is inactive; an empty list counts as active.
	/// </summary>
	private bool AreAssemblersActive()
	{
		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			if(officeAssemblers[i].gameObject.activeInHierarchy == false)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// After a load, assembles the scene if some visible assembler is not yet assembled. Otherwise
	/// it just shows or hides each assembler by its own visibility for id.
	/// </summary>
	private void OnAniSceneLoaded(int id)
	{
		if (!IsSceneAssembled(id))
		{
			assembleCoroutine = StartCoroutine(AssembleAniScene(id));
		}
		else
		{
			for (int i = 0; i < officeAssemblers.Count; ++i)
			{
				var assembler = officeAssemblers[i];
				assembler.SetVisibility(assembler.IsVisible(id));
			}
		}
	}

	/// <summary>
	/// Starts assembly on all assemblers and waits for the visible ones to finish. It then
	/// re-enables the animators and marks them assembled.
	/// </summary>
	private System.Collections.IEnumerable AssembleAniScene(int id)
	{
		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			officeAssemblers[i].Assemble(id);
		}

		while (!IsSceneAssembled(id))
		{
			yield return null;
		}

		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			var animator = officeAnimators[i];
			animator.SetEnabled(true);
			animator.SetIsAssembled(true);
		}

		assembleCoroutine = null;
	}

	/// <summary>
	/// Only assemblers visible in scene id count, so a scene with no visible assembler counts as
	/// assembled.
	/// </summary>
	private bool IsSceneAssembled(int id)
	{
		for (int i = 0; i < officeAssemblers.Count; ++i)
		{
			if (officeAssemblers[i].IsVisible(id))
			{
				if (!officeAssemblers[i].isAssembled)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Stops and clears only the two tracked coroutines; coroutines such as DelayedInvoke keep
	/// running.
	/// </summary>
	private void StopAllCoroutines()
	{
		if (assembleCoroutine != null)
		{
			assembleCoroutine.Stop();
			assembleCoroutine = null;
		}
		if (loadCoroutine != null)
		{
			loadCoroutine.Stop();
			loadCoroutine = null;
		}
	}

	/// <summary>
	/// Also serves as the answer callback for ShowStoryDialog. It silences the animations category
	/// and passes the input type to every animator.
	/// </summary>
	public void OnPlayerInput(int type)
	{
		AudioController.StopCategory(officeSoundCategory, 0);

		for (int i = 0; i < officeAnimators.Count; ++i)
		{
			officeAnimators[i].OnPlayerInput(type);
		}
	}

	public void ShowText(string lokaId, string[] answers, StoryDialog.StoryDialofFormatType formatType, float time = 0f)
	{
		// A time of exactly 0 shows the dialog now; any other value shows it after that many
		// seconds.
		if (time == 0)
		{
			SingletonInitializationBehaviour<StoryManager>.instance.ShowStoryDialog(lokaId, answers, formatType, OnPlayerInput);
		}
		else
		{
			StartCoroutine(DelayedInvoke(lokaId, answers, formatType, time));
		}
	}

	private System.Collections.IEnumerable DelayedInvoke(string lokaId, string[] answers, StoryDialog.StoryDialofFormatType formatType, float time)
	{
		yield return new WaitForSeconds(time);
		SingletonInitializationBehaviour<StoryManager>.instance.ShowStoryDialog(lokaId, answers, formatType, OnPlayerInput);
	}

	public void RegisterBackgroundAnimation(Animator animator, string id)
	{
		if (animationCommands == null)
        {
			animationCommands = new Dictionary<string, Animator>();
		}

		// The first animator registered for an id is kept; later duplicates only log a warning.
		if(animationCommands.ContainsKey(id) == false)
        {
			animationCommands.Add(id, animator);
		}
		else
        {
			Debug.LogWarning("Duplicate background animation commands: " + id);
		}
	}

	public void PlayBackgroundAnimation(string id)
    {
		if (animationCommands.ContainsKey(id))
        {
			// Plays the Animator state whose name equals the command id.
			animationCommands[id].Play(id);
		}
		else
        {
			Debug.LogWarning("Animation command " + id + " does not exist");
		}
	}

	public void RegisterBackgroundObject(Animator animator)
	{
		backgroundObjects.Add(animator);
	}

	public void SetRandomBackgroundAnimationAllowed(bool allowed)
	{
		for (int i = 0; i < backgroundObjects.Count; ++i)
		{
			// Sets the RandomAnimationAllowed bool parameter on every registered background
			// animator.
			backgroundObjects[i].SetBool("RandomAnimationAllowed", allowed);
		}
	}

	public void OffsetCamera(Vector3 offset)
	{
		// Offsets are measured from the start position recorded in AwakeEx, so repeated calls
		// don't add up.
		mainCamera.transform.position = mainCamStartPos + offset;
	}

	public void OffsetOffice(Vector3 offset)
	{
		for(int i = 0; i < officeAnimators.Count; ++i)
		{
			// Each animator gets the same offset from its own recorded start, matched by index.
			officeAnimators[i].transform.position = officeAnimatorStartPositions[i] + offset;
		}
	}

	public void EndStory()
	{
		AudioController.StopCategory(officeSoundCategory, 0);
		AudioController.StopCategory(officeSoundCategory2, 0);
	}
}
