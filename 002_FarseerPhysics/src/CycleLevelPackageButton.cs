/*
 * Lets the player step the level package selection forward or back, depending on direction. The
 * button is interactable only while LevelPackages reports a package in that direction.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class CycleLevelPackageButton : CSButton
{
	public enum NextPrev {Next, Prev}
	public NextPrev direction = NextPrev.Next;

	private LevelPackages levelPackages;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
                    base.AwakeEx(),
                    GetService(out levelPackages)
        );
    }

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		
		// Only re-evaluated when LevelPackages itself changed; changes to other services leave
		// interactable as it was.
		if( HasChanged(levelPackages) ) {
			switch (direction) {
			case NextPrev.Next:
				button.interactable = levelPackages.HasNextPackage (true);
				break;
			case NextPrev.Prev:
				button.interactable = levelPackages.HasPrevPackage ();
				break;
			}
		}
	}

	protected override void OnClicked()
	{
		switch (direction) {
		case NextPrev.Next:
			// Checked again on click, so a stale interactable state cannot step past either end.
			if (levelPackages.HasNextPackage (true)) {
				levelPackages.SelectNextLevelPackage ();
			}
				break;
		case NextPrev.Prev:
			if (levelPackages.HasPrevPackage ()) {
				levelPackages.SelectPrevLevelPackage ();
			}
				break;
		}
	}
}
