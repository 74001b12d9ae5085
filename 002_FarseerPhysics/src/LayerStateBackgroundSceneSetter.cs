/*
 * Chooses and applies background scene configurations as screen states change.
 * BackgroundSceneAnimationConfiguration describes one transition between screen states, with a
 * scene id, an assembly flag, a progress threshold and weighted loops.
 * LayerStateBackgroundSceneSetter listens to the layer and loading managers. Once loading reports
 * Loaded, it fades the office and loads the Start configuration. On each change of the Screens
 * layer it picks a matching configuration and hands it to BackgroundSceneAnimationController,
 * usually after a short delay that cancels any pending one.
 */
using TordeRel;
using TordeRel.Math;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class BackgroundSceneAnimationConfiguration
{
	public string		name;
	public string		fromScreenState;
	public string		toScreenState;
	public bool			assemble;
	public int			aniScene;
	public int			progressThreshold;
	
	public int[]		eligibleLoops;
	public float[]		loopProbabilities;

	/// <summary>
	/// Built on the first request that has more than one loop and never rebuilt, so later changes
	/// to the arrays are not picked up.
	/// </summary>
	[System.NonSerialized] ProbabilityList<int> loops;
	
	public int GetRandomLoop()
	{
		// A single eligible loop is returned directly, without building a probability list.
		if (eligibleLoops.Length == 1)
		{
			return eligibleLoops[0];
		}

		if (loops == null)
		{
			loops = new ProbabilityList<int>();
			for(int i = 0; i < eligibleLoops.Length; ++i)
			{
				// Loops without a matching probability get weight 0; with three loops and two
				// probabilities, the third loop gets 0.
				if(i < loopProbabilities.Length)
				{
					loops.Add(eligibleLoops[i], loopProbabilities[i]);
				}
				else
				{
					loops.Add(eligibleLoops[i], 0);
				}
			}
		}

		return loops.GetRandomElement();
	}
}

public class LayerStateBackgroundSceneSetter : InitializationBehaviour
{
	public BackgroundSceneAnimationConfiguration[] menuConfigurations;

	private LayerManager layerManager;
	private BackgroundSceneAnimationConfiguration currentConfiguration;

	private TordeRel.Coroutines.CustomCoroutines.CoroutineEx delayedMainMenuCoroutine;
	private TordeRel.Coroutines.CustomCoroutines.CoroutineEx delayedLoadMenuCoroutine;

	private bool debug = false;

	private LoadingManager loadingManager;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref layerManager), GetService(ref loadingManager));

		layerManager.LayerChanged += OnLayerChanged;
		loadingManager.OnLoadComplete += OnLoadComplete;
		// Called once directly, so a load that finished before the subscription still triggers the
		// main menu.
		OnLoadComplete();
	}

	private void OnLoadComplete()
	{
		if(loadingManager.State == LoadingManager.LoadingState.Loaded)
        {
			if(debug)
            {
				Debug.Log("Start delayed main menu");
			}

			delayedMainMenuCoroutine = StartCoroutine(DelayedMainMenu());
		}
	}

	private void OnLayerChanged(string layer, string oldState, string newState)
	{
		if(debug)
        {
			Debug.Log("Layer changed: " + layer + ", " + oldState + ", " + newState);
        }

		// Acts only on Screens-layer changes that have a matching configuration. Pending delayed
		// loads are cancelled first, so only the latest state is applied.
		if (layer == "Screens" && GetMenuConfiguration(oldState, newState, out currentConfiguration))
		{
			if(delayedMainMenuCoroutine != null)
            {
				delayedMainMenuCoroutine.Stop();
				delayedMainMenuCoroutine = null;
			}

			if(delayedLoadMenuCoroutine != null)
            {
				delayedLoadMenuCoroutine.Stop();
				delayedLoadMenuCoroutine = null;
			}

			if(debug)
            {
				Debug.Log("Loading: " + currentConfiguration.name);
			}
			
			// LevelSelection to Start waits 0.1 s, and Story to Start fades and then waits 0.4 s.
			// Any other target state except Story waits 0.2 s, and entering Story loads at once.
			if (oldState == "LevelSelection" && newState == "Start")
			{
				delayedLoadMenuCoroutine = StartCoroutine(DelayedLoadMenuState(currentConfiguration, 0.1f));
			}
			else if(oldState == "Story" && newState == "Start")
			{
				delayedLoadMenuCoroutine = StartCoroutine(DelayedStoryToMain(currentConfiguration, 0.5f, 0.4f));
			}
			else if(newState != "Story")
			{
				delayedLoadMenuCoroutine = StartCoroutine(DelayedLoadMenuState(currentConfiguration, 0.2f));
			}
			else
			{				
				BackgroundSceneAnimationController.instance.LoadMenuState(currentConfiguration);
			}
		}
	}

	private IEnumerable DelayedMainMenu()
	{
		// Early progress, with consecutiveNumber below 2, gets a longer fade: a 4 s wait and a 3 s
		// fade-in, against 0.5 s and 1 s otherwise.
		if(SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.consecutiveNumber < 2)
		{
			SingletonInitializationBehaviour<OfficeFader>.instance.Fade(waitDuration: 4f, fadeInDuration: 3f);
		}
        else
		{
			SingletonInitializationBehaviour<OfficeFader>.instance.Fade(waitDuration: 0.5f, fadeInDuration: 1f);
		}

		yield return new WaitForSeconds(0.5f);

		 // The empty old state matches only configurations whose fromScreenState is Any or empty.
		 if(GetMenuConfiguration(string.Empty, "Start", out currentConfiguration))
        {
			if(debug)
            {
				Debug.Log("Delayed Main Menu: " + currentConfiguration.name);
			}

			BackgroundSceneAnimationController.instance.LoadMenuState(currentConfiguration);
		}
	}

	private IEnumerable DelayedStoryToMain(BackgroundSceneAnimationConfiguration configuration, float fade, float delay)
	{
		SingletonInitializationBehaviour<OfficeFader>.instance.Fade(waitDuration: 1f, fadeInDuration: fade, fadeOutDuration: 0.2f);
		yield return new WaitForSeconds(delay);
		BackgroundSceneAnimationController.instance.LoadMenuState(configuration);
	}

	private IEnumerable DelayedLoadMenuState(BackgroundSceneAnimationConfiguration configuration, float delay)
	{
		yield return new WaitForSeconds(delay);
		BackgroundSceneAnimationController.instance.LoadMenuState(configuration);
	}

	private bool GetMenuConfiguration(string oldState, string newState, out BackgroundSceneAnimationConfiguration config)
    {
		config = null;

		if (newState == "Story")
		{
			// For Story, the scene id is the last unlocked target's title parsed as an integer;
			// int.Parse throws if the title is not numeric.
			int id = int.Parse(SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.title);
			for (int i = 0; i < menuConfigurations.Length; ++i)
			{
				BackgroundSceneAnimationConfiguration configuration = menuConfigurations[i];
				if(configuration.toScreenState == newState)
                { 
					if(configuration.fromScreenState == "Any" || configuration.fromScreenState == oldState)
                    {
						// A configuration whose aniScene equals the id is returned at once;
						// otherwise the first state match is kept as the fallback.
						if(configuration.aniScene == id)
                        {
							config = configuration;
							return true;
                        }
						else if(config == null)
                        {
							config = configuration;
						}
					}
				}
			}
			if (config != null)
			{
				// The fallback's aniScene is overwritten in place with the parsed id, which
				// changes the shared configuration.
				config.aniScene = id;
			}
		}
		else
		{
			int consecutiveNumber = SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.consecutiveNumber;

			// A completed story target counts as one step further: consecutiveNumber 5 becomes 6.
			if(SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.GetTargetType() == TargetInfo.TargetType.STORY)
			{
				if(SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.IsTargetDone(SerializedLevel.Mode.NORMAL))
				{
					consecutiveNumber++;
				}
			}

			if(debug == true)
            {
				Debug.Log("Consecutive number: " + consecutiveNumber);
			}

			// Candidates must target newState, have a progressThreshold at or below the progress,
			// and come from oldState or Any.
			List < BackgroundSceneAnimationConfiguration > configs = menuConfigurations.Where(x => x.toScreenState == newState
				&& consecutiveNumber >= x.progressThreshold
				&& (x.fromScreenState == oldState || x.fromScreenState == "Any")).ToList();

			// Configurations that name oldState exactly take precedence over Any ones, and the
			// highest progressThreshold sorts first and wins. With thresholds 0, 3 and 5 and
			// progress 4, the candidates are 0 and 3, and 3 is chosen.
			List<BackgroundSceneAnimationConfiguration> exactStateConfigs = configs.Where(x => x.fromScreenState == oldState).ToList();
			if (exactStateConfigs != null && exactStateConfigs.Count > 0)
			{
				exactStateConfigs.Sort((x, y) =>
				{
					if (x.progressThreshold > y.progressThreshold)
						return -1;
					if (x.progressThreshold < y.progressThreshold)
						return 1;

					return 0;
				});

				configs = exactStateConfigs;
			}
			else
			{
				configs.Sort((x, y) =>
				{
					if (x.progressThreshold > y.progressThreshold)
						return -1;
					if (x.progressThreshold < y.progressThreshold)
						return 1;

					return 0;
				});
			}

			if (configs == null || configs.Count == 0)
			{
				return false;
			}

			config = configs[0];
		}

		return config != null;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

		// The null checks cover destruction before AwakeEx has obtained the services.
		if(layerManager != null)
        {
			layerManager.LayerChanged -= OnLayerChanged;
        }

		if(loadingManager != null)
        {
			loadingManager.OnLoadComplete -= OnLoadComplete;
        }
    }
}
