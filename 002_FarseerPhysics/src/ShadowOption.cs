/*
 * Asset that stores a shadow quality, resolution and projection choice together.
 */
using UnityEngine;

public class ShadowOption : ScriptableObject {
	public ShadowQuality shadowQuality;
	public ShadowResolution shadowResolution;
	public ShadowProjection shadowProjection;
}
