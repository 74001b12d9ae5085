/// <summary>
/// Prefixes the configured version string with a lowercase v for display.
/// </summary>
public class VersionText : UIText<Configuration> {

    protected override string GetText(Configuration config) {
        return "v" + config.version;
    }
}
