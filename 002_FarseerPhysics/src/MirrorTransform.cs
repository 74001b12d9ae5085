/*
 * Copies the rotation and position of a same-named or configured child of the parent
 * Portal2DEntity every frame, including in edit mode.
 */
using UnityEngine;
using TordeRel;

[ExecuteInEditMode]
public class MirrorTransform : MonoBehaviour {

    public string mirrorFromChildName = string.Empty;

    public bool mirrorPosition = true;
    public bool mirrorRotation = true;
    private Transform _mirrorFrom;

    private bool searched = false;
    /// <summary>
    /// The lookup runs once, on first access, using mirrorFromChildName or this object's name when
    /// that is empty. A failed lookup stays null, and Update then does nothing.
    /// </summary>
    public Transform mirrorFrom {
        get {
            if (!searched) {
                searched = true;
                var t = GetComponentInParent<Portal2DEntity>().transform.Find(string.IsNullOrEmpty(mirrorFromChildName) ? name : mirrorFromChildName);

                if (t != null) {
                    _mirrorFrom = t.transform;
                }
            }

            return _mirrorFrom;
        }
    }

    void Update() {
        if (mirrorFrom == null) {
            return;
        }

        if (mirrorRotation) {
            transform.rotation = mirrorFrom.rotation;
        }

        if (mirrorPosition) {
            // The world position is brought into the parent's space with
            // InverseTransformPointUnscaled and applied as localPosition.
            transform.localPosition = transform.parent.InverseTransformPointUnscaled(mirrorFrom.position);
        }
    }
}
