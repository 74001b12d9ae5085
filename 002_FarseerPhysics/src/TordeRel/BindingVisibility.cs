/*
 * Generic base for visibilities driven by a named binding. AwakeEx requests the source by
 * SourceName, and each service change sets visibility from GetVisibility, or null while the source
 * is unbound. Subclasses override GetVisibility; the default hides the object.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeRel {
    public class BindingVisibility<TSource> : Visibility {
        [SerializeField] protected string SourceName;
        [Injected] protected IBinding<TSource> Source;

        protected override IEnumerable AwakeEx() {
            GetService(ref Source, SourceName);

            return base.AwakeEx();
        }

        protected override void OnServiceChanged() {
            base.OnServiceChanged();

            if (Source.IsBound) {
                SetVisible(GetVisibility(Source.Data));
            } else {
                SetVisible(null);
            }
        }

        protected virtual bool GetVisibility(TSource source) {
            return false;
        }
    }
}
