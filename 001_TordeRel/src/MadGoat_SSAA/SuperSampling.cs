/*
 * Enums that select the supersampling mode, the resampling filter and the SSAA preset level.
 */
namespace MadGoat_SSAA
{
	public enum Mode { SSAA, ResolutionScale, Custom }
	public enum Filter { NEAREST_NEIGHBOR, BILINEAR, BICUBIC }
	public enum SSAAMode { SSAA_OFF, SSAA_HALF, SSAA_X2, SSAA_X4 }
}
