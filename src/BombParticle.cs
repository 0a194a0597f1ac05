/*
 * A pooled particle flies from a spawn point to a board tab, then bursts and flags that tab for a
 * fire-crack explosion. Spawn takes one from the BoardItems pool and calls Play, whose move tween
 * starts the Explode coroutine on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class BombParticle : MonoBehaviour
{
    public BoardTab BoardTab;
    public ParticleSystem ParticleSystem;

    void Awake()
    {
        ParticleSystem = GetComponent<ParticleSystem>();
    }

    public bool Dead = false;

    private void Play(BoardTab boardTab,float delay)
    {
        // Pooled particles keep Dead from their last run, so it is cleared first.
        Dead = false;
        BoardTab = boardTab;

        transform.DOMove(this.BoardTab.transform.position, 0.25f).SetEase(Ease.InSine).SetDelay(delay).OnComplete(() =>
        {
            StartCoroutine(Explode());
        });
    }

    IEnumerator Explode()
    {
        Transform explode = PoolManager.Pools["BoardItems"].Spawn("BombParticleExplode", transform.position, Quaternion.identity);
        Dead = true;
        MasterAudio.PlaySound("sfx_fireburn");

        // The tab is flagged a quarter second after the burst appears, and the burst is despawned
        // three seconds later.
        yield return new WaitForSeconds(0.25f);

        this.BoardTab.ShouldExplodeFireCrack = 0.1f;
        this.BoardTab.ShouldExplodeFireCrackCount++;

        PoolManager.Pools["BoardItems"].Despawn(explode,3);
    }

    public static void Spawn(BoardTab tab,float delay, Vector3 origem)
    {
        Transform retorno = PoolManager.Pools["BoardItems"].Spawn("BombParticle", origem, Quaternion.identity);
        retorno.GetComponent<BombParticle>().Play(tab, delay);
    }
}
