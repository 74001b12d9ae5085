/*
 * A button that opens the gamers network achievements view when clicked.
 */
using UnityEngine;
using TordeRel;
using TordeRel.GamersNetwork;

public class AchievementsButton : CSButton 
{
	protected override void OnClicked()
	{
		GamersNetwork.ShowAchievements();
	}
}
