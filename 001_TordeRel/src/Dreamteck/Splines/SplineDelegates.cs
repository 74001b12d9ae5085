/*
 * Declares two delegate types that take no parameters and return nothing.
 */
namespace Dreamteck.Splines
{
	public delegate void EmptySplineHandler();

	public delegate void SplineReachHandler();
}
