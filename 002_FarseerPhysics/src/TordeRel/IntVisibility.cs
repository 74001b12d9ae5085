/*
 * Visible while the bound int is within the inclusive range _min.._max; the defaults accept any
 * non-negative value.
 */
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

namespace TordeRel {
    public class IntVisibility : BindingVisibility<int> {
        [SerializeField] private int _min; // default 0
        [SerializeField] private int _max = int.MaxValue;

        protected override bool GetVisibility(int source) {
            return source >= _min && source <= _max;
        }
    }
}
