/*
 * Sets this object's local scale back to one after level deserialization; per-object
 * deserialization does nothing.
 */
using TordeRel;
using UnityEngine;

public class resetScale : InitializationBehaviour, ILevelDeserializationListener {

    public void OnLevelDeserialized() {
        transform.localScale = Vector3.one;
    }

    public void OnObjectDeserialized() {
        ;
    }
}
