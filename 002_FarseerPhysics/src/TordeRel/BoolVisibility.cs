/*
 * Visible exactly when the bound bool is true; an unbound source leaves visibility null.
 */
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

namespace TordeRel {
    public class BoolVisibility : BindingVisibility<bool> {
        protected override bool GetVisibility(bool source) {
            return source;
        }
    }
}
