/*
 * Wraps Type.IsAssignableFrom, giving the same answer for target and candidate.
 */
using System;

namespace TordeRel.WinRT
{
	public static class WinRTHelper
	{
		public static bool IsAssignableFrom(Type target, Type candidate)
		{
			return target.IsAssignableFrom(candidate);
		}
	}
}
