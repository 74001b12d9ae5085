/*
 * Keeps a stack of visited hierarchy elements and publishes the top one through the root binding.
 * The stack is emptied, and the binding set to null, on enable and on disable.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HierarchyUIElementBinding : RootBinding<HierarchyUIElement> {
    private Stack<HierarchyUIElement> elementsStack = new Stack<HierarchyUIElement>();

    protected override void OnEnableEx() {
        base.OnEnableEx();

        elementsStack.Clear();
        SetImmediate(null);
    }

    protected override void OnDisableEx() {
        base.OnDisableEx();

        elementsStack.Clear();
        SetImmediate(null);
    }
    public void SetHierarchyElement(HierarchyUIElement element) {
        // Selecting an element already on the stack pops everything above it: with A,B,C,
        // selecting A leaves A. A new element is pushed instead.
        if (elementsStack.Contains(element)) {
            while (elementsStack.Peek() != element) {
                elementsStack.Pop();
            }
        } else {
            elementsStack.Push(element);
        }

        SetImmediate(elementsStack.Peek());
    }

    /// <summary>
    /// Goes back one level, and publishes null once the stack is empty.
    /// </summary>
    public void SetHierarchyElementFromStack() {
        if (elementsStack.Count > 0) {
            elementsStack.Pop();
        }

        SetImmediate(elementsStack.Count > 0 ? elementsStack.Peek() : null);
    }
}
