/*
 * A pooled rocket launched from a board tab flies 2000 units in one of four directions over 4 s,
 * flagging every tab its trigger touches to explode. Spawn places it on the tab and calls Play,
 * which resets state, starts the flight tween and may kill the start tab's special token.
 * OnTriggerEnter2D does the flagging; in Expert mode each hit costs one of three lives, and at
 * zero the rocket stops, bursts and despawns early. Complete despawns it after a full flight.
 */
using DG.Tweening;
using UnityEngine;
using PathologicalGames;

public class FireCrack : MonoBehaviour
{
    public BoardTab LastBoardTab;
    public int Life = 3;
    public ParticleSystem ParticleSystem;
    public bool Dead = false;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (Dead)
            return;

        BoardTab tab = collision.gameObject.GetComponent<BoardTab>();

        // LastBoardTab skips the start tab and repeat hits on the same tab in a row; a tab can be
        // hit again once another tab came between.
        if (tab == null || tab == LastBoardTab)
            return;

        LastBoardTab = tab;

        tab.FallBlockedTickCount = 0.25f;
        tab.ShouldExplodeFireCrack = 0.01f;
        tab.ShouldExplodeFireCrackCount++;

        // Outside Expert mode the rocket never loses life and always flies its full path.
        if (Main.main.player.SaveData.GameMode != GameMode.Expert)
            return;

        Life--;

        // With Life 3, the third new tab hit in Expert mode stops it.
        if (Life <= 0)
        {
            ParticleSystem.Stop();
            Dead = true;

            PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("BombParticleExplode", tab.transform.position, Quaternion.identity),2);

            GetComponent<SpriteRenderer>().DOFade(0, 0.2f);
            // Flattens it while fading; on completion DOKill also kills the flight tween so
            // Complete never runs, and the sprite is hidden.
            transform.DOScale(new Vector3(1, 0, 1), 0.2f).SetEase(Ease.InBounce).OnComplete(()=> {
                transform.DOKill();
                GetComponent<SpriteRenderer>().enabled = false;
                PoolManager.Pools["BoardItems"].Despawn(transform);
            });
        }
    }

    public static void Spawn(FireCrackDirection dir, BoardTab tab)
    {
        Transform Inscricao = PoolManager.Pools["BoardItems"].Spawn("FireCrack", tab.transform.position, Quaternion.identity);
        FireCrack fireCrack = Inscricao.GetComponent<FireCrack>();
        fireCrack.Play(dir,tab);
    }

    private void Play(FireCrackDirection dir, BoardTab tab)
    {
        LastBoardTab = tab;

        // Pooled rockets keep the last run's life, death flag and hidden sprite, so Play restores
        // them.
        Life = 3;

        Dead = false;

        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<SpriteRenderer>().color = Color.white;

        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

        if (dir == FireCrackDirection.Up)
        {
            transform.localEulerAngles = Vector3.zero;
            transform.DOMoveY(2000, 4).SetEase(Ease.InSine).SetRelative().OnComplete(Complete);
        } else if (dir == FireCrackDirection.Down)
        {
            transform.localEulerAngles = new Vector3(0,0,-180);
            transform.DOMoveY(-2000, 4).SetEase(Ease.InSine).SetRelative().OnComplete(Complete);
        }
        else if (dir == FireCrackDirection.Left)
        {
            transform.localEulerAngles = new Vector3(0, 0, 90);
            transform.DOMoveX(-2000, 4).SetEase(Ease.InSine).SetRelative().OnComplete(Complete);
        }
        else if (dir == FireCrackDirection.Right)
        {
            transform.localEulerAngles = new Vector3(0, 0, -90);
            transform.DOMoveX(2000, 4).SetEase(Ease.InSine).SetRelative().OnComplete(Complete);
        }
        
        // Only when NaoPodeChecarQuebraAgora is zero or less is it set to 0.1 and
        // KillSpecialTokenIfPossible called, so another rocket spawned on the tab while it is
        // positive skips the call.
        if (tab.NaoPodeChecarQuebraAgora <= 0)
        {
            tab.NaoPodeChecarQuebraAgora = 0.1f;
            tab.KillSpecialTokenIfPossible();
        }

        ParticleSystem.Play();
    }

    private void Complete()
    {
        ParticleSystem.Stop();
        // The 2 s delay lets the stopped particles die out before the pool takes it back.
        PoolManager.Pools["BoardItems"].Despawn(transform,2);
    }
}
