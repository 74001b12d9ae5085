using TordeRel;
using UnityEngine;

public class Leaderboards : InitializationBehaviour
{
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
	}

	/// <summary>
	/// Scores under 10000 are returned unchanged. Larger scores have their last two digits replaced
	/// by the first two decimals of sqrt(score / 100): 12345 gives 12300 + 9 = 12309.
	/// </summary>
	public static long AdjustScore(long score)
	{
		if (score < 10000)
		{
			return score;
		}
		long num = score / 100 * 100;
		long num2 = (long)(Mathf.Sqrt((float)num / 100f) % 1f * 100f);
		return num + num2;
	}
}
