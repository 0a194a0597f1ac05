// Stand-in for the Unity packages src/ touches (Analytics, Timeline, 2D Sprite, 2D Animation) and the empty namespaces it only imports.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    // Events are kept in Sent (emptied by Engine.Clear) instead of leaving the machine.
    public static class Analytics
    {
        public static readonly List<(string Name, IDictionary<string, object> Data)> Sent = new List<(string Name, IDictionary<string, object> Data)>();

        static Analytics()
        {
            Engine.Cleared += Sent.Clear;
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Sent.Add((customEventName, eventData));
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : ScriptableObject
    {
        public double duration;
    }

    // Nothing is played: the director only remembers its asset, whose duration it reports.
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public double duration => playableAsset == null ? 0 : playableAsset.duration;

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
        }
    }
}

namespace UnityEngine.U2D
{
    // The host gives the atlas its sprites; GetSprites hands out copies named "(Clone)", as Unity does.
    public class SpriteAtlas : Object
    {
        readonly Sprite[] sprites;

        public SpriteAtlas(params Sprite[] sprites)
        {
            this.sprites = sprites;
        }

        public int spriteCount => sprites.Length;

        public int GetSprites(Sprite[] sprites)
        {
            int count = System.Math.Min(sprites.Length, this.sprites.Length);
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Instantiate(this.sprites[i]);
            }
            return count;
        }
    }
}

namespace UnityEngine.Experimental.U2D.Animation
{
    public class SpriteSkin : MonoBehaviour
    {
    }
}

// A namespace reaches another assembly only through a type in it, hence the placeholders.
namespace UnityEngine.Rendering
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.Animations
{
    internal static class Placeholder
    {
    }
}
