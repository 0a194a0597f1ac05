/*
 * Looks sprites up by name for the options flags and the city roads. Art is not loaded here, so a
 * missing name gets a blank 1x1 placeholder sprite of that name, kept for later lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSpriteAtlas : MonoBehaviour
{
    private Dictionary<string, Sprite> sprites;

    public void StartSpriteList()
    {
        sprites = new Dictionary<string, Sprite>();
    }

    public Sprite GetSprite(string spriteName)
    {
        if (sprites == null)
        {
            StartSpriteList();
        }
        if (!sprites.TryGetValue(spriteName, out Sprite sprite))
        {
            sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = spriteName;
            sprites[spriteName] = sprite;
        }
        return sprite;
    }
}
