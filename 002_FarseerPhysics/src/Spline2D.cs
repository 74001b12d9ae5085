/*
 * Declares an empty component and two empty serializable classes.
 */
using UnityEngine;
using System;


public class Spline2D : MonoBehaviour {
}

[Serializable]
public class Spline2DNode
{

}

[Serializable]
public class CurvePoint2D
{

}
