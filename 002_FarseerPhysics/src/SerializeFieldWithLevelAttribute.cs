/*
 * Declares a field or property attribute that carries an internal ID and an editor-data flag, a
 * class-level marker attribute, and an empty marker component named IgnoreOnSerialization.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class SerializeFieldWithLevelAttribute : PropertyAttribute {

    /// <summary>
    /// The ID is set once through the constructor. editorData is false unless passed.
    /// </summary>
    public readonly int internalID;
    public readonly bool editorData;
    public SerializeFieldWithLevelAttribute(int internalID, bool editorData = false)
    {
        this.internalID = internalID;
        this.editorData = editorData;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class SerializeWithLevelAttribute : Attribute
{

    public SerializeWithLevelAttribute()
    {
    }
}

public class IgnoreOnSerialization : MonoBehaviour
{
}
