/*
 * Edit-mode MonoBehaviour with an empty body and no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorPrefabShadowThemeReplacer : MonoBehaviour
{
}
