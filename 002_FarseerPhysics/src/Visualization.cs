/*
 * Edit-mode component holding a serialized size; the public getter returns its absolute
 * components.
 */
using UnityEngine;
using TordeRel;

[ExecuteInEditMode]
public class Visualization : InitializationBehaviour
{
    public Vector2 size { get => new Vector2(Mathf.Abs(_size.x), Mathf.Abs(_size.y)); }

    [SerializeField]
    Vector2 _size = Vector2.one;
}
