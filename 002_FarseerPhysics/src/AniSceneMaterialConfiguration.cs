/*
 * Pairs an ani-scene id with the material the screen starts with.
 */
using UnityEngine;

[System.Serializable]
public class AniSceneMaterialConfiguration
{
    public int aniScene;
    public Material startMaterial;
}
