// Stand-in for Unity's visual types (sprites, textures, renderers, animator, particles, canvas, gizmos): they keep the state src sets and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        // Reads only the image size, from a PNG IHDR chunk or a JPEG SOF segment.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = BigEndian(data, 16, 4);
                tex.height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int pos = 2;
            while (pos + 9 < data.Length && data[pos] == 0xFF)
            {
                int marker = data[pos + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    tex.height = BigEndian(data, pos + 5, 2);
                    tex.width = BigEndian(data, pos + 7, 2);
                    return true;
                }
                pos += marker == 0xFF ? 1 : 2 + BigEndian(data, pos + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] data, int start, int count)
        {
            int value = 0;
            for (int i = start; i < start + count; i++)
            {
                value = value << 8 | data[i];
            }
            return value;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            // pixelsPerUnit is dropped in this stub, unlike Unity, which keeps it on the sprite
            // and uses it to size the sprite in world units.
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    // Keeps bools and triggers by name (GetBool reads either); there are no clips or states.
    public class Animator : Behaviour
    {
        // Host hook: called on every SetTrigger, so the host can raise the animation events a clip would.
        public static Action<Animator, string> TriggerSet;

        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public float speed { get; set; } = 1;
        public float playbackTime { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            TriggerSet?.Invoke(this, name);
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            // Any name is accepted here, and one never set reads false, whereas Unity only has the
            // parameters its controller defines.
            return parameters.TryGetValue(name, out bool value) && value;
        }
    }

    // No particles are ever emitted: a system is alive only between Play and Stop.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount => 0;

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
        }

        public bool IsAlive(bool withChildren = true)
        {
            return isPlaying;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        /// <summary>
        /// The torque is ignored in this stub, unlike Unity, which turns it into a change of the
        /// body's angular velocity.
        /// </summary>
        public void AddTorque(float torque)
        {
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public class GUISkin : ScriptableObject
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Kept in memory only here, unlike Unity, which reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
