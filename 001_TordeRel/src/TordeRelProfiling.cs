using System;

// Scopes a named profiling sample with a using block. No profiler records the samples here.
public static class TordeRelProfiling
{
	public struct EndProfileOnDispose : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public static EndProfileOnDispose Profile(string sampleName, UnityEngine.Object context = null)
	{
		return new EndProfileOnDispose();
	}
}
