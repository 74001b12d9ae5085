/*
 * Shows its object only when the named string binding equals _match exactly. If _match keeps its
 * placeholder default, AwakeEx replaces it with the GameObject's name.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel {
    public class StringVisibility : Visibility {
        private const string Auto = "GameObject's Name";

        [SerializeField] private string _sourceName;
        [Injected] private IBinding<string> _source;

        [SerializeField] private string _match = Auto;

        protected override IEnumerable AwakeEx() {
            if (_match == Auto) {
                _match = gameObject.name;
            }

            return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref _source, _sourceName));
        }

        protected override void OnServiceChanged() {
            base.OnServiceChanged();

            // Uses string equality, so a null binding value matches only a null _match.
            SetVisible(_source.Data == _match);
        }
    }
}
