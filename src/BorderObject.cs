/*
 * Keeps a static registry of enabled instances, including in the editor through ExecuteInEditMode,
 * and gives each one a random sprite from its list, a random horizontal flip and a random size
 * between 0.3 and 0.7.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BorderObject : MonoBehaviour
{
    public static List<BorderObject> BorderObjects = new List<BorderObject>();
    public List<Sprite> BorderObjectItens;
    public SpriteRenderer SpriteRenderer;

    void OnEnable()
    {
        BorderObjects.Add(this);
    }
    void OnDisable()
    {
        BorderObjects.Remove(this);
    }

    public void RandomSprite()
    {
        SpriteRenderer.sprite = GameUtils.GetRandom(BorderObjectItens);
        RandomScale();
    }

    public void RandomScale()
    {
        SpriteRenderer.transform.localScale = Random.Range(0, 100) < 50 ? Vector3.one : new Vector3(-1, 1, 1);
        SpriteRenderer.transform.localScale *= Random.Range(0.3f, .7f);
    }
    
}
