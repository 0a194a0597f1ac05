// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, components and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // A prefab asset: built while Engine.LoadPrefab runs, outside every scene, never sent messages.
        internal readonly bool asset = Engine.buildingAsset > 0;
        internal Scene ownScene = SceneManager.GetActiveScene();
        // Built by Engine.BuildScene: asleep until the whole scene is built, then woken as a scene load does.
        internal bool pending = Engine.buildingScene;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = new Transform { go = this };
            this.components.Add(transform);
            if (!asset)
            {
                Engine.objects.Add(this);
            }
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, where Unity throws for a tag not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here, where Unity allows only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => !asset && !pending && !destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = live;
            activeSelf = value;
            if (was != live)
            {
                Engine.Activate(this, !was);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is RectTransform rect)
            {
                rect.TakeOver(transform);
                components[0] = transform = rect;
                return rect;
            }
            components.Add(c);
            if (c is MonoBehaviour mb && !asset)
            {
                Engine.behaviours.Add(mb);
                if (live)
                {
                    Engine.Awaken(mb);
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool received = Engine.Send(go, methodName, value);
            foreach (var child in go.transform.children.ToArray())
            {
                received |= Broadcast(child.gameObject, methodName, value);
            }
            return received;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that matches no object gives null here, whether defined or not, where Unity
            // throws for a tag not defined in the project.
            return Engine.objects.Find(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);
        }
    }
}
