/*
 * Records a physics trace in one static StringBuilder and writes it to numbered text files. Each
 * Log overload writes a header first: simulated time, game object name, and the declaring type and
 * name of the method that called Log. It then adds the parameters, each after a space, and a
 * newline. StartNewLog advances the file number and clears the buffer, and WriteFile saves the
 * buffer to that file. Every public method is marked Conditional on UNITY_EDITOR, so its calls,
 * and their argument evaluation, are compiled out without that symbol. The runtime log flag also
 * gates each of them.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

using TordeRel;

public class PhysicsLogger : SingletonMonoBehaviour<PhysicsLogger>
{
	/// <summary>
	/// File counter. It starts at 0, so the first StartNewLog makes it 1 and WriteFile then targets
	/// PhysicsLog1.txt.
	/// </summary>
	private static int i = 0;

	private const string filename = "PhysicsLog";

	private static StringBuilder stringBuilder = new StringBuilder(10000);

	public bool log = false;


	protected override void Awake()
	{
		base.Awake();

		// Old logs are removed only when logging is switched on.
		if (!log)
		{
			return;
		}
		
		// Matches every file in the working directory whose name begins with "PhysicsLog", with
		// any extension.
		string[] files = Directory.GetFiles(".", filename + "*.*");
		foreach (string file in files)
		{
			File.Delete(file);
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void StartNewLog()
	{
		i++;
		// The counter is not reset, so each new log gets the next file name.
		stringBuilder.Length = 0;
	}

	private static GameObject FindFirstUpwards(GameObject gameObject, Predicate<GameObject> predicate)
	{
		// Walks from the object through its parents and returns the first match, or null once the
		// root is passed without one.
		for (Transform t = gameObject.transform; t != null; t = t.parent)
		{
			if (predicate(t.gameObject))
			{
				return t.gameObject;
			}
		}
		return null;
	}
	
	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, float parameter1, Vector2 parameter2)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		LogParameter(parameter1);
		LogParameter(parameter2);
		stringBuilder.Append("\n");
	}
	
	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, Vector2 parameter1, Vector2 parameter2)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		LogParameter(parameter1);
		LogParameter(parameter2);
		stringBuilder.Append("\n");
	}

	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, string parameter)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		this.LogParameter(parameter);
		stringBuilder.Append("\n");
	}
	
	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, Vector2 parameter)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		LogParameter(parameter);
		stringBuilder.Append("\n");
	}
	
	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, bool parameter)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		this.LogParameter(parameter);
		stringBuilder.Append("\n");
	}

	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, float parameter)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		this.LogParameter(parameter);
		stringBuilder.Append("\n");
	}

	[Conditional("UNITY_EDITOR")]
	public void Log(GameObject gameObject, string s, int parameter)
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		this.LogParameter(parameter);
		stringBuilder.Append("\n");
	}

	[Conditional("UNITY_EDITOR")]
	public void Log<T>(GameObject gameObject, string s, T parameter) where T : struct, IConvertible
	{
		if (!log)
		{
			return;
		}
		
		LogHeader(gameObject, s);
		this.LogParameter<T>(parameter);
		stringBuilder.Append("\n");
	}
	
	private void LogHeader(GameObject gameObject, string s)
	{
		// Frame 0 is LogHeader and frame 1 is the Log overload, so frame 2 is the code that called
		// Log, which is the method the header names.
		StackFrame stackFrame = new StackFrame(2);
		MethodBase method = stackFrame.GetMethod();
		Type type = method.DeclaringType;
		string methodName = method.Name;
		// Needs a PhysicsSynchronizer instance to exist whenever logging is on.
		stringBuilder.Append(PhysicsSynchronizer.instance.simulatedTime.ToString("r"));
		stringBuilder.Append(" ");
		stringBuilder.Append(gameObject.name);
		stringBuilder.Append(".");
		// Appending the Type writes its ToString, which is the type name, including any namespace.
		stringBuilder.Append(type);
		stringBuilder.Append(".");
		stringBuilder.Append(methodName);
		stringBuilder.Append(":  ");
		stringBuilder.Append(s);
	}

	private void LogParameter(string parameter)
	{
		stringBuilder.Append(" ");
		stringBuilder.Append(parameter);
	}

	private void LogParameter(int parameter)
	{
		stringBuilder.Append(" ");
		stringBuilder.Append(parameter);
	}
	
	private void LogParameter(bool parameter)
	{
		stringBuilder.Append(" ");
		stringBuilder.Append(parameter);
	}

	private void LogParameter(float parameter)
	{
		stringBuilder.Append(" ");
		// Round-trip format keeps full float precision, so traces from different runs can be
		// diffed.
		stringBuilder.Append(parameter.ToString("r"));
	}
	
	private void LogParameter(Vector2 parameter)
	{
		stringBuilder.Append(" ");
		stringBuilder.Append(parameter.x.ToString("r"));
		stringBuilder.Append(" ");
		stringBuilder.Append(parameter.y.ToString("r"));
	}

	private void LogParameter<T>(T parameter) where T : struct, IConvertible
	{
		stringBuilder.Append(" ");
		// Generic values are written with their own ToString, e.g. an enum's member name.
		stringBuilder.Append(parameter.ToString());
	}

	[Conditional("UNITY_EDITOR")]
	public void WriteFile()
	{
		if (!log)
		{
			return;
		}
		
		// With i equal to 3, this writes PhysicsLog3.txt in the working directory and replaces any
		// existing file. The buffer is not cleared, so a second call without StartNewLog writes
		// the same lines plus any new ones.
		File.WriteAllText(filename + i + ".txt", stringBuilder.ToString());
	}
}
