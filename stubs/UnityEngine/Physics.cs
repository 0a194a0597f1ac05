// Stand-in for Unity's Camera (orthographic mapping), box colliders, ray/point queries, mouse messages and 2D trigger enter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's cameras default to perspective; nothing here reads this flag, so every mapping
        /// below is orthographic whatever it is set to.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var cam in Physics.Live<Camera>())
                {
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                    first = first ?? cam;
                }
                // Unity gives null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first one found.
                return first;
            }
        }

        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var local = new Vector3((v.x * 2 - 1) * halfWidth, (v.y * 2 - 1) * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var local = transform.rotation.inverse * (w - transform.position);
            return new Vector3((local.x / halfWidth + 1) / 2, (local.y / orthographicSize + 1) / 2, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>
        /// The ray starts on the camera's own plane, while Unity's orthographic rays start on the
        /// near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
    }

    public class Collider : Behaviour
    {
        internal virtual Vector3 BoxCenter => Vector3.zero;
        internal virtual Vector3 BoxSize => Vector3.zero;

        // Distance along the ray to the world box (size * lossyScale around position + center), or -1 when missed.
        internal float Intersect(Ray ray)
        {
            // The box stays axis-aligned because rotation is ignored, unlike Unity's BoxCollider,
            // and an origin inside the box gives distance 0, a hit Unity's raycasts do not report.
            var scale = transform.lossyScale;
            var c = transform.position + Vector3.Scale(BoxCenter, scale);
            var h = Vector3.Scale(BoxSize, scale) / 2;
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(ray.origin, i) - Axis(c, i), d = Axis(ray.direction, i), half = Math.Abs(Axis(h, i));
                if (Math.Abs(d) < 1e-6f)
                {
                    if (Math.Abs(o) > half)
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (-half - o) / d, t2 = (half - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 BoxCenter => center;
        internal override Vector3 BoxSize => size;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2 BoxSize => Vector2.zero;

        /// <summary>
        /// As with the 3D box, rotation is ignored, unlike Unity's BoxCollider2D.
        /// </summary>
        internal Vector2 Center
        {
            get
            {
                var scale = transform.lossyScale;
                return transform.position + Vector3.Scale(offset, scale);
            }
        }

        internal Vector2 Half
        {
            get
            {
                var size = Vector3.Scale(BoxSize, transform.lossyScale);
                return new Vector2(Math.Abs(size.x) / 2, Math.Abs(size.y) / 2);
            }
        }

        internal bool Overlaps(Vector2 center, Vector2 half)
        {
            var c = Center;
            var h = Half;
            return Math.Abs(c.x - center.x) <= h.x + half.x && Math.Abs(c.y - center.y) <= h.y + half.y;
        }

        // Distance along the ray to the collider's plane (z of its transform) when the ray meets the box there, or -1.
        internal float Intersect(Ray ray)
        {
            if (Math.Abs(ray.direction.z) < 1e-6f)
            {
                return -1;
            }
            float t = (transform.position.z - ray.origin.z) / ray.direction.z;
            var p = ray.origin + ray.direction * t;
            return t >= 0 && Overlaps(p, Vector2.zero) ? t : -1;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2 BoxSize => size;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics
    {
        static GameObject mouseOver;
        static GameObject mouseDown;

        // A root, or a child of a live object, is live by its own flags.
        static void Gather(GameObject go)
        {
            if (go.activeSelf && !go.asset && !go.pending && !go.destroyed)
            {
                foreach (var c in go.components)
                {
                    if (c is Behaviour b)
                    {
                        live.Add(b);
                    }
                }
                foreach (var child in go.transform.children)
                {
                    Gather(child.gameObject);
                }
            }
        }

        static int gathered = -1;
        static readonly List<Behaviour> live = new List<Behaviour>();

        // The enabled behaviours of live objects. They are gathered once a frame (an object woken later in
        // the frame joins at the next one) and each is checked again when asked for.
        internal static IEnumerable<T> Live<T>() where T : Behaviour
        {
            if (gathered != Time.frameCount)
            {
                gathered = Time.frameCount;
                live.Clear();
                foreach (var go in Engine.objects)
                {
                    if (go.transform.parent is null)
                    {
                        Gather(go);
                    }
                }
            }
            foreach (var b in live.ToArray())
            {
                if (b is T t && t.isEnabled && t.go.live)
                {
                    yield return t;
                }
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Live<Collider>())
            {
                if (c.Intersect(ray) >= 0)
                {
                    hits.Add(new RaycastHit { collider = c });
                }
            }
            return hits.ToArray();
        }

        // Unity's OnMouse* messages, for the collider (2D or 3D) nearest to Camera.main under the mouse.
        internal static void SendMouseEvents()
        {
            var cam = Camera.main;
            GameObject hit = null;
            if (cam)
            {
                var ray = cam.ScreenPointToRay(Input.mousePosition);
                float best = float.MaxValue;
                foreach (var c in Live<Behaviour>())
                {
                    float t = c is Collider c3 ? c3.Intersect(ray) : c is Collider2D c2 ? c2.Intersect(ray) : -1;
                    if (t >= 0 && t <= best)
                    {
                        best = t;
                        hit = c.gameObject;
                    }
                }
            }
            if (Input.GetMouseButtonDown(0))
            {
                if (hit)
                {
                    mouseDown = hit;
                    Engine.Send(hit, "OnMouseDown", null);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (mouseDown)
                {
                    // Unity also sends OnMouseUpAsButton when the button is released over the same
                    // collider; this stub does not.
                    Engine.Send(mouseDown, "OnMouseUp", null);
                }
                mouseDown = null;
            }
            else if (Input.GetMouseButton(0) && mouseDown)
            {
                Engine.Send(mouseDown, "OnMouseDrag", null);
            }
            if (hit != mouseOver)
            {
                if (mouseOver)
                {
                    Engine.Send(mouseOver, "OnMouseExit", null);
                }
                if (hit)
                {
                    Engine.Send(hit, "OnMouseEnter", null);
                }
                mouseOver = hit;
            }
            if (hit)
            {
                Engine.Send(hit, "OnMouseOver", null);
            }
        }

        internal static void Reset()
        {
            mouseOver = mouseDown = null;
            gathered = -1;
            Physics2D.touching.Clear();
        }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Results nearest first; as in Unity, slots past the returned count are left as they were.
        public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results)
        {
            var hits = new List<(float t, Collider2D c)>();
            foreach (var c in Physics.Live<Collider2D>())
            {
                float t = c.Intersect(ray);
                if (t >= 0)
                {
                    hits.Add((t, c));
                }
            }
            hits.Sort((a, b) => a.t.CompareTo(b.t));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = new RaycastHit2D { collider = hits[i].c };
            }
            return count;
        }

        // OnTriggerEnter2D(other) for each pair of colliders that began to overlap since the last fixed step.
        internal static void CheckTriggers()
        {
            var all = new List<Collider2D>(Physics.Live<Collider2D>());
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in all)
            {
                // Unity reports a trigger only when one collider is a trigger and a Rigidbody2D is
                // involved; here any two overlapping colliders on different objects count, and
                // OnTriggerStay2D and OnTriggerExit2D are never sent.
                if (!a.go.components.Exists(c => c is MonoBehaviour && Engine.FindMethod(c.GetType(), "OnTriggerEnter2D") != null))
                {
                    continue;
                }
                foreach (var b in all)
                {
                    if (!ReferenceEquals(a.go, b.go) && b.Overlaps(a.Center, a.Half))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            Engine.Send(a.go, "OnTriggerEnter2D", b);
                        }
                    }
                }
            }
            touching = now;
        }
    }
}
