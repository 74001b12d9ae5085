/*
 * Copies the inspector values for app ID, product line and code version into the static
 * ServiceCodeHandling fields on Start. It then derives the major and minor app version from the
 * Configuration singleton's version string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TordeRel;
using TordeRel.UnlockCode;
using UnityEngine;

public class SetAppIDForUnlockCodeSystem : MonoBehaviour
{
	public string productLine;
	public int appId;
	public int codeVersion;
	public int codeVersionSecret;

	void Start()
	{
		ServiceCodeHandling.appID = appId;
		ServiceCodeHandling.productLine = productLine;
		ServiceCodeHandling.codeVersion = codeVersion;
		ServiceCodeHandling.codeVersionSecret = codeVersionSecret;
		SetVersionNumber(SingletonInitializationBehaviour<Configuration>.instance.version);
	}

	public static void SetVersionNumber(string version)
	{
		List<char> charsToInclude = new List<char>()
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'.',
			' '
		};

		var newVersionString = new StringBuilder();

		foreach (var character in version)
		{
			if (charsToInclude.Contains(character))
			{
				newVersionString.Append(character);
			}
		}

		// Characters other than digits, dots and spaces were dropped above. For example, "v1.4.2
		// beta" becomes "1.4.2 ", trims to "1.4.2" and splits into 1, 4 and 2, giving major 1 and
		// minor 4.
		string[] versionSplit = newVersionString.ToString().Trim().Split('.', ' ');

		ServiceCodeHandling.appVersionMajor = versionSplit.Length > 0 ? int.Parse(versionSplit[0]) : 0;
		ServiceCodeHandling.appVersionMinor = versionSplit.Length > 1 ? int.Parse(versionSplit[1]) : 0;
	}
}
