/*
 * Sets the active state of every direct child but not of grandchildren; a null transform does
 * nothing.
 */
using UnityEngine;

public static class TransformExtensions
{
  public static void SetChildrenActive(this Transform transform, bool isActive)
  {
    if(transform == null)
    {
      return;
    }

    for (int i = 0; i < transform.childCount; i++)
    {
      var currentChild = transform.GetChild(i);
      if(currentChild == null)
      {
        continue;
      }

      currentChild.gameObject.SetActive(isActive);
    }
  }
}
