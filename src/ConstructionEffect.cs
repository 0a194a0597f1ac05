/*
 * Plays the build-up sequence for a newly placed item. Spawn instantiates the store item's effect
 * prefab and links it both ways with the CityItem, which blocks selection and dragging while the
 * link holds. The coroutine stops the item's ambient particles and hides its sprite, then waits 7
 * s. It fades the sprite in over 3 s while stopping its own particles, and after 3 more seconds it
 * unlinks, restarts the item's particles and destroys itself, about 10 s in all.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class ConstructionEffect : MonoBehaviour
{
    [Header("Runtime")] public SpriteRenderer ItemSprite;

    public CityItem CityItem;

    private void Animate(SpriteRenderer itemSprite)
    {
        transform.localEulerAngles = new Vector3(30, 45, 0);
        ItemSprite = itemSprite;
        StartCoroutine(ConstructionEffectAnimation());
    }

    IEnumerator ConstructionEffectAnimation()
    {
        if (CityItem.NormalEffect)
            foreach (var ps in CityItem.NormalEffect.GetComponentsInChildren<ParticleSystem>()) ps.Stop();
        if (CityItem.FlippedEffect)
            foreach (var ps in CityItem.FlippedEffect.GetComponentsInChildren<ParticleSystem>()) ps.Stop();
        // Every child sprite except those whose name contains "Base" gets sorting order 1.
        foreach (var sp in GetComponentsInChildren<SpriteRenderer>())
        {
            if (!sp.gameObject.name.Contains("Base"))
                sp.sortingOrder = 1;
        }

        MasterAudio.PlaySound("constructing02");
        ItemSprite.color = new Color(1, 1, 1, 0);
        yield return new WaitForSeconds(7f);
        ItemSprite.DOFade(1, 3f).SetEase(Ease.Linear);
        MasterAudio.PlaySound("constructing02");
        foreach (var ps in GetComponentsInChildren<ParticleSystem>()) ps.Stop();
        yield return new WaitForSeconds(3f);
        // Unlinking before destruction makes the item selectable and draggable again.
        CityItem.ConstructingEffect = null;
        if (CityItem.NormalEffect)
            foreach (var ps in CityItem.NormalEffect.GetComponentsInChildren<ParticleSystem>()) ps.Play();
        if (CityItem.FlippedEffect)
            foreach (var ps in CityItem.FlippedEffect.GetComponentsInChildren<ParticleSystem>()) ps.Play();

        Destroy(transform.gameObject);
    }

    /// <summary>
    /// The caller supplies position and scale, e.g. the store item's ConstructNormalPos and
    /// ConstructNormalScale or their flipped pair.
    /// </summary>
    public static void Spawn(CityItem cityItem, SpriteRenderer itemSprite, Vector3 position, Vector3 scale)
    {
        var newFX = Instantiate(cityItem.CityStoreItem.ConstructionEffect, position, Quaternion.identity)
            .GetComponent<ConstructionEffect>();
        newFX.CityItem = cityItem;
        newFX.CityItem.ConstructingEffect = newFX;
        newFX.transform.localScale = scale;
        newFX.Animate(itemSprite);
    }
}
