using System;

namespace TordeRel
{
	public static class CommandLineHelper
	{
		public static string[] commandLineArgs = Environment.GetCommandLineArgs();

		// Finds "-key value" among the arguments and sets value; false when the key is absent.
		public static bool GetParam(string key, ref string value)
		{
			for (int i = 0; i < commandLineArgs.Length - 1; i++)
			{
				if (commandLineArgs[i] == "-" + key)
				{
					value = commandLineArgs[i + 1];
					return true;
				}
			}
			return false;
		}
	}
}
