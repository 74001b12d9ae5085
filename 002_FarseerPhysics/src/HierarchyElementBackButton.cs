/*
 * Back button: when clicked, asks the injected hierarchy binding to restore an element from its
 * stack, then plays the configured sound.
 */
using System.Collections;

public class HierarchyElementBackButton : CSButton
{
    private HierarchyUIElementBinding binding;
    public string soundFile;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out binding));
    }

    protected override void OnClicked()
    {
        binding.SetHierarchyElementFromStack();
        AudioController.Play(soundFile);
    }
}
