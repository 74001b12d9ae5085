/*
 * A parameterless delegate and a key struct that pairs a MethodInfo with a Type.
 */
using System;
using System.Reflection;

namespace TordeRel.Dependency
{
	public delegate void DependencyAction();

	public struct ProfileSampleKey
	{
		public MethodInfo Method;
		public Type Type;
	}
}
