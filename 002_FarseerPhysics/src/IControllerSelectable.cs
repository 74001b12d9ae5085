/*
 * Contract for items a controller can select or press, with registration of pointer enter-or-leave
 * handlers.
 */
using System;

public interface IControllerSelectable {

	void Select();

	void Press();

	void RegisterOnMousePointerEnterOrLeaveEventHandler(Action<IControllerSelectable, bool> handler);

	void UnRegisterOnMousePointerEnterOrLeaveEventHandler(Action<IControllerSelectable, bool> handler);
}
