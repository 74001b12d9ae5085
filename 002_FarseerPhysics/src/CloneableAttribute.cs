using System;
using System.Reflection;
using UnityEngine;

// Marks a component whose [CloneableField] fields are copied onto its portal duplicate.
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class CloneableAttribute : Attribute
{
    // Copies the [CloneableField] fields of every [Cloneable] component of master and its children
    // onto the matching component of slave, a copy of master with the same hierarchy.
    public static void MirrorGameObject(GameObject master, GameObject slave)
    {
        Component[] masterComponents = master.GetComponentsInChildren<Component>(true);
        Component[] slaveComponents = slave.GetComponentsInChildren<Component>(true);
        for (int i = 0; i < masterComponents.Length && i < slaveComponents.Length; i++)
        {
            Component src = masterComponents[i];
            Component dst = slaveComponents[i];
            if (src == null || dst == null || src.GetType() != dst.GetType() || !src.GetType().IsDefined(typeof(CloneableAttribute), true))
            {
                continue;
            }
            for (Type type = src.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    CloneableFieldAttribute attribute = (CloneableFieldAttribute)Attribute.GetCustomAttribute(field, typeof(CloneableFieldAttribute));
                    if (attribute != null)
                    {
                        field.SetValue(dst, field.GetValue(src));
                        attribute.AfterClone(src, dst);
                    }
                }
            }
        }
    }
}

// Marks a field copied by CloneableAttribute.MirrorGameObject; the optional static method
// (Component source, Component copy) of the given type runs after the field was copied.
[AttributeUsage(AttributeTargets.Field)]
public class CloneableFieldAttribute : Attribute
{
    private readonly Type type;
    private readonly string methodName;

    public CloneableFieldAttribute()
    {
    }

    public CloneableFieldAttribute(Type type, string methodName)
    {
        this.type = type;
        this.methodName = methodName;
    }

    public void AfterClone(Component src, Component dst)
    {
        if (type != null)
        {
            type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { src, dst });
        }
    }
}
