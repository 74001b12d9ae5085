using TordeRel;

namespace TordeRel {
    /// <summary>
    /// A bound null value is treated as false.
    /// </summary>
    public class NullableBoolVisibility : BindingVisibility<bool?> {
        protected override bool GetVisibility(bool? source) {
            return source.GetValueOrDefault();
        }
    }
}
