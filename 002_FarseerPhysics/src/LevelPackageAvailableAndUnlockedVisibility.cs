/*
 * Shows its object while LevelPackages has a package in the chosen direction. It mirrors the
 * interactable rule of the cycle button, so a hidden arrow matches a disabled one.
 */
using System.Collections;
using TordeRel;

public class LevelPackageAvailableAndUnlockedVisibility : Visibility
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

        // Visibility changes only when LevelPackages itself changed; other service changes keep
        // the last state.
        if( HasChanged(levelPackages) ) {
        switch (direction) {
			case NextPrev.Next:
				SetVisible( levelPackages.HasNextPackage (true));
				break;
			case NextPrev.Prev:
				SetVisible(levelPackages.HasPrevPackage ());
				break;
			}
        }
    }
}
