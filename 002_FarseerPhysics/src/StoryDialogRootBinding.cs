using TordeRel;

// Root binding holding the story dialog that is shown.
public class StoryDialogRootBinding : RootBinding<StoryDialog>
{
}
