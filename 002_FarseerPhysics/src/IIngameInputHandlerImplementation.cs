/*
 * Contract for an in-game input handler: registers against input actions, reports build-limit
 * overruns and supplies debug text.
 */
using System;
 
public interface IIngameInputHandlerImplementation {
	bool useFingerOffset { get; }

	void RegisterHandler(IngameInputActions inputActions);

	void UnRegisterHandler(IngameInputActions inputActions);

	event Action OnBuildLimitExceeded;

	string GetDebugText();
}
