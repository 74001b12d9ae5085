using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
	// Each test starts from a reset engine with its own user folder, and records what the game logs.
	public abstract class EngineTest : IDisposable
	{
		protected readonly string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		protected readonly List<string> errors = new List<string>();
		protected readonly List<string> logs = new List<string>();

		protected EngineTest()
		{
			EngineHost.Reset();
			EngineHost.LogToConsole = false;
			EngineHost.PersistentDataPath = dataPath;
			Application.logMessageReceived += (text, trace, type) => { logs.Add(text); if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			if (Directory.Exists(dataPath))
				Directory.Delete(dataPath, true);
		}
	}
}
