// Stand-in for UnityEngine.Object: identity, destroyed-is-null comparison, Destroy, DontDestroyOnLoad, Find and Instantiate (whole-tree clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => id;

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj)
            {
                Engine.destroyQueue.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Unity keeps only root objects, warning for any other; this stub marks the
                // target's whole root tree as persistent.
                go.transform.root.gameObject.ownScene = SceneManagement.SceneManager.persistent;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindAll(type).Find(_ => true);

        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();

        public static Object[] FindObjectsOfType(Type type) => FindAll(type).ToArray();

        // Objects and components on active objects of the loaded scenes, in creation order.
        static List<Object> FindAll(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.objects)
            {
                if (go.live)
                {
                    if (type.IsInstanceOfType(go))
                    {
                        found.Add(go);
                    }
                    found.AddRange(go.components.FindAll(type.IsInstanceOfType));
                }
            }
            return found;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, true, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool posed = false, Vector3 position = default, Quaternion rotation = default)
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // This copy is shallow: reference fields such as lists and arrays stay shared with
                // the original, whereas Unity's Instantiate copies serialized data into the new
                // object.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(new SameObject());
            var pairs = new List<Component>();
            var root = CopyTree(source, null, map, pairs);
            foreach (var c in pairs)
            {
                var clone = (Component)map[c];
                if (c is Behaviour b)
                {
                    ((Behaviour)clone).isEnabled = b.isEnabled;
                }
                CopyFields(c, clone, map);
            }
            root.name = source.name + "(Clone)";
            if (parent)
            {
                if (worldStays)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
                root.transform.SetParent(parent, worldStays);
            }
            if (posed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        // Builds the object tree inactive (no messages yet); the caller activates the root once the fields are copied.
        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelf = !(parent is null) && source.activeSelf;
            if (!(parent is null))
            {
                go.transform.SetParent(parent, false);
            }
            map[source] = go;
            foreach (var c in source.components)
            {
                var clone = c is Transform ? c is RectTransform ? go.AddComponent(typeof(RectTransform)) : go.transform : go.AddComponent(c.GetType());
                map[c] = clone;
                pairs.Add(c);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }

        // The engine's own bookkeeping (Object, Component, Behaviour, MonoBehaviour, Transform) is not copied.
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                // Every instance field is copied, private and non-serialized ones too; Unity
                // copies only serialized fields and leaves the rest at the values the clone's own
                // initializers give.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(source);
                    var copy = CopyValue(value, map);
                    // A container the clone's own initializer made (a Dictionary, say) stays its own, as in Unity.
                    if (ReferenceEquals(copy, value) && value != null && !(value is Object) && !(value is string)
                        && !value.GetType().IsValueType && f.GetValue(target) != null)
                    {
                        continue;
                    }
                    f.SetValue(target, copy);
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            // The map keeps shared references shared: two fields holding one plain serializable
            // object get one copy, whereas Unity's serializer, outside SerializeReference, copies
            // each field separately.
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            var type = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                map[value] = copy;
                if (!type.GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            // A listener wired to an object of the tree (a method group) calls the copy, as Unity re-points persistent listeners.
            if (value is Delegate call && call.Target != null && call.GetInvocationList().Length == 1 && map.TryGetValue(call.Target, out var target))
            {
                return Delegate.CreateDelegate(type, target, call.Method);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (JsonUtility.IsSerializableClass(type))
            {
                var copy = FormatterServices.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        sealed class SameObject : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) => ReferenceEquals(a, b);

            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
