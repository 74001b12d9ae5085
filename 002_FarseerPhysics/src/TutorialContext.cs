/*
 * Holds the list of tutorial actions, which starts empty rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;

public class TutorialContext {
	public List<TutorialAction> tutorialActions = new List<TutorialAction>();
}
