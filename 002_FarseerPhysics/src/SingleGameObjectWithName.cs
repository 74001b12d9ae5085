/*
 * On Awake, destroys its own GameObject if another object with this component already has the same
 * name.
 */
using System.Linq;
using UnityEngine;

public class SingleGameObjectWithName : MonoBehaviour {
   
    void Awake() {
        var others = FindObjectsOfType<SingleGameObjectWithName>();
        bool otherIsPresent = others.Any(s => s != this && s.gameObject.name == gameObject.name);

        if (otherIsPresent) {
            DestroyImmediate(gameObject);
        }      
    }
}
