/*
 * Generic application singleton base that turns Unity's quit and pause callbacks into events and
 * wraps each raise between abstract Pre and Post hooks that subclasses must supply. On pause the
 * order is Pre hook, event, Post hook, with a timestamped resume log before it or a minimized log
 * after it. Quit asks Unity to quit and only logs any exception.
 */
using UnityEngine;
using System.Collections;

public abstract class TordeRelApplication<T> : TordeRel.SingletonInitializationBehaviour<T> where T: TordeRel.InitializationBehaviour {

    public string applicationVersion;

    public bool isDebugLoggingStatus;

    public delegate void ApplicationQuitEventHandler();
    public event ApplicationQuitEventHandler ApplicationQuitEvent;

    private void RaiseApplicationQuitEvent()
    {
        // Checks for subscribers because invoking an event with none would throw.
        if (ApplicationQuitEvent != null)
            ApplicationQuitEvent();
    }

    protected abstract void PreOnApplicationQuit();
    protected abstract void PostOnApplicationQuit();

	/// <summary>
	/// PreOnApplicationQuit runs before subscribers see the quit event, and PostOnApplicationQuit
	/// runs after all of them.
	/// </summary>
	private void OnApplicationQuit()
	{
        PreOnApplicationQuit();

		Debug.Log("Application quit");
		RaiseApplicationQuitEvent();

		PostOnApplicationQuit();
	}

	public static void Quit()
	{
		Debug.Log("Quit");
		try
		{
			Application.Quit();
		}
		catch(System.Exception e)
		{
			Debug.LogError (e.Message);
		}
	}
	
	public delegate void ApplicationPauseEventHandler(bool isPaused);
	public event ApplicationPauseEventHandler ApplicationPauseEvent;

	private void RaiseApplicationPauseEvent(bool isPaused)
	{
		if (ApplicationPauseEvent != null)
			ApplicationPauseEvent(isPaused);
	}

    protected abstract void PreOnApplicationPause();
    protected abstract void PostOnApplicationPause();

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
			Debug.Log(TordeRel.DateTimeHelper.ToSortableUtcStringFast(System.DateTime.UtcNow) + " Application resumed");

        PreOnApplicationPause();

		RaiseApplicationPauseEvent(isPaused);

        PostOnApplicationPause();

		if (isPaused)
			Debug.Log(TordeRel.DateTimeHelper.ToSortableUtcStringFast(System.DateTime.UtcNow) + " Application minimized");
	}

    protected override IEnumerable AwakeEx()
    {
        return base.AwakeEx();
    }
}
