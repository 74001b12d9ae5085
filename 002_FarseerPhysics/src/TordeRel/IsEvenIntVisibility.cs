/*
 * Visible when the bound int is even, including negative even values.
 */
using TordeRel;

namespace TordeRel {
    public class IsEvenIntVisibility : BindingVisibility<int> {
        protected override bool GetVisibility(int i) {
            return i % 2 == 0;
        }
    }
}
