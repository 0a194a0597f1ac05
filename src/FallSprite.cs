/*
 * Throws a pooled debris sprite that spins, falls and fades. Spawn takes one from the pool and
 * sets its image from the board. OnSpawned, which runs when the pool hands out the object, resets
 * its look, throws it and schedules its own despawn.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class FallSprite : MonoBehaviour
{
    public SpriteRenderer sprite;
    public Rigidbody2D rb;

    void OnSpawned()
    {
        // These resets undo the fade, scale and rotation left on this pooled instance by its
        // previous use.
        sprite.color = Color.white;
        sprite.sortingOrder = 200;
        transform.localScale = Vector3.one;
        sprite.transform.localEulerAngles = Vector3.zero;
        // The starting velocity is random with integer parts: x in [-350,350) and y in [300,700),
        // so every piece starts moving upward.
        rb.velocity = new Vector2(Random.Range(-350, 350), Random.Range(300, 700));
        rb.AddTorque(Random.Range(-100, 100));
        // Stays visible for 0.5s, fades out over 2.5s, and returns to the pool at 3s.
        sprite.DOFade(0, 2.5f).SetDelay(0.5f).OnComplete(() =>
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
        });
    }

    public static void Spawn(string sprite, Vector3 position)
    {
        var t = PoolManager.Pools["BoardItems"].Spawn("FallSprite", position, Quaternion.identity).GetComponent<FallSprite>();
        t.sprite.sprite = Board.board.getTokenSprite(sprite);
    }
}
