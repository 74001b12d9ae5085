/*
 * Names a material so animator events can pick it by string.
 */
using UnityEngine;

[System.Serializable]
public class MonitorMaterial
{
    public string name;
    public Material material;
}
