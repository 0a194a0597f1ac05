// The inspector's part: fills the serialized fields that a built scene or prefab leaves null, the
// way the scene files would. A component field gets the one instance of its type in the scene or
// prefab, else a new child named after the field; a Transform or GameObject field always names an
// object of its own, so it gets a new child. A [Serializable] plain class gets a new instance, a
// list or array an empty one and a string "". A field of a type that the game finds or makes at run
// time (FoundAtRunTime: the city's cells and buildings, the board's tabs and tokens...) gets the one
// other instance of its type, or stays empty, as in the scene file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GridFramework.Grids;
using UnityEngine;

public static class Inspector
{
    static readonly HashSet<Type> FoundAtRunTime = new HashSet<Type>
    {
        typeof(CityGridCell), typeof(CityItem), typeof(CityGrid), typeof(RectGrid), typeof(CityCardBuy), typeof(ConstructionEffect),
        typeof(LevelButton), typeof(crosspromotion_avatar), typeof(Board), typeof(BoardEditor), typeof(BoardTab), typeof(Token),
        typeof(PowerUp), typeof(PowerUpUse), typeof(LevelObjective)
    };

    public static void Fill(List<GameObject> roots)
    {
        var found = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
        var queue = new Queue<Component>(found);
        while (queue.Count > 0)
        {
            var component = queue.Dequeue();
            foreach (var field in Serialized(component.GetType()))
            {
                if (field.GetValue(component) != null)
                    continue;
                var type = field.FieldType;
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var same = found.Where(c => type.IsInstanceOfType(c) && !(FoundAtRunTime.Contains(type) && c == component)).ToList();
                    if (same.Count == 1 && !typeof(Transform).IsAssignableFrom(type))
                    {
                        field.SetValue(component, same[0]);
                    }
                    else if (!FoundAtRunTime.Contains(type) && !type.IsAbstract && type != typeof(MonoBehaviour))
                    {
                        var child = NewChild(component, field.Name, type);
                        field.SetValue(component, child.GetComponent(type));
                        foreach (var added in child.GetComponents<Component>())
                            queue.Enqueue(added);
                    }
                }
                else if (type == typeof(GameObject))
                {
                    field.SetValue(component, NewChild(component, field.Name, null));
                }
                else
                {
                    field.SetValue(component, NewValue(type, 0));
                }
            }
        }
    }

    static GameObject NewChild(Component owner, string name, Type type)
    {
        var child = type == null || type == typeof(Transform) ? new GameObject(name) : new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(owner.transform, false);
        if (type != null && !typeof(Transform).IsAssignableFrom(type))
            child.AddComponent(type);
        return child;
    }

    static object NewValue(Type type, int depth)
    {
        if (type == typeof(string))
            return "";
        if (type.IsArray)
            return Array.CreateInstance(type.GetElementType(), 0);
        if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            return Activator.CreateInstance(type);
        if (depth > 4 || type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)
            || !type.IsClass || !type.IsDefined(typeof(SerializableAttribute), false))
            return null;
        // As Unity does, a class with no parameterless constructor is made without running one.
        var value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
        foreach (var field in Serialized(type))
        {
            if (field.GetValue(value) == null)
                field.SetValue(value, NewValue(field.FieldType, depth + 1));
        }
        return value;
    }

    // The serialized fields that the game's own classes declare: public or [SerializeField],
    // neither static nor [NonSerialized], and not a multidimensional array, which Unity does not
    // serialize. The stand-ins set up their own fields.
    static IEnumerable<FieldInfo> Serialized(Type type)
    {
        for (var t = type; t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly
                    && !(field.FieldType.IsArray && field.FieldType.GetArrayRank() > 1))
                    yield return field;
            }
        }
    }
}
