using TordeRel;

namespace TordeRel {
    /// <summary>
    /// A bound null value makes .Value throw.
    /// </summary>
    public class NullableBoolVisibility : BindingVisibility<bool?> {
        protected override bool GetVisibility(bool? source) {
            return source.Value;
        }
    }
}
