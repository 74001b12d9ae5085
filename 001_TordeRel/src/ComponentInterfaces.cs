/*
 * Two small contracts: one returns a component's registered base Type, the other exposes a
 * singleton flag.
 */
using System;

public interface IRegisteredComponent
{
	Type GetRegisteredComponentBaseClassType();
}

internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
