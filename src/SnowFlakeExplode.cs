/*
 * Plays a snowflake bursting on a board tab from a pooled effect. Explode spawns it at the tab and
 * calls ExplodeSnowFlake, which resets eight shard sprites and starts the ExplodeNow coroutine.
 * The coroutine hides the token's snowflake layers, spins and waits, then calls BreakSnowFlake. It
 * sends each shard toward a neighbouring tab whose token can freeze, and freezes that token when
 * the shard arrives. Finally it refreezes the tab's own token and returns itself to the pool. Tab
 * is shared state that the coroutine and every tween callback read.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class SnowFlakeExplode : MonoBehaviour
{
    /// <summary>
    /// Only index 0 is used here: every shard restarts on that frame, so the list needs at least
    /// one sprite.
    /// </summary>
    public List<Sprite> SpriteAnimation = new List<Sprite>();

    public SpriteRenderer snowUp;
    public SpriteRenderer snowUpLeft;
    public SpriteRenderer snowUpRight;
    public SpriteRenderer snowDown;
    public SpriteRenderer snowDownLeft;
    public SpriteRenderer snowDownRight;
    public SpriteRenderer snowLeft;
    public SpriteRenderer snowRight;

    /// <summary>
    /// The shards' home local positions are cached once in Awake, because each run moves the shards
    /// and the pooled instance is reused.
    /// </summary>
    public Vector3 snowUpPos;
    public Vector3 snowUpLeftPos;
    public Vector3 snowUpRightPos;
    public Vector3 snowDownPos;
    public Vector3 snowDownLeftPos;
    public Vector3 snowDownRightPos;
    public Vector3 snowLeftPos;
    public Vector3 snowRightPos;

    public float Life = 2;

    /// <summary>
    /// Filled with every existing neighbour of Tab. The code here reads only its Count, to stop
    /// early when Tab has no neighbours at all.
    /// </summary>
    public List<BoardTab> TabToFreeze = new List<BoardTab>();

    #region Runtime

    /// <summary>
    /// Set by ExplodeSnowFlake before the coroutine starts. The coroutine and the delayed freeze
    /// callbacks all read it.
    /// </summary>
    [Header("Runtime")]
    public BoardTab Tab;

    #endregion

    #region Methods

    /// <summary>
    /// Awake runs before any explosion, so the cached values are the shards' layout as placed on
    /// the prefab.
    /// </summary>
    void Awake()
    {
        snowUpPos = snowUp.transform.localPosition;
        snowUpLeftPos = snowUpLeft.transform.localPosition;
        snowUpRightPos = snowUpRight.transform.localPosition;
        snowDownPos = snowDown.transform.localPosition;
        snowDownLeftPos = snowDownLeft.transform.localPosition;
        snowDownRightPos = snowDownRight.transform.localPosition;
        snowLeftPos = snowLeft.transform.localPosition;
        snowRightPos = snowRight.transform.localPosition;
    }

    /// <summary>
    /// Puts every shard back at its home position with the first frame and makes it visible,
    /// undoing the moves of an earlier run of this pooled object.
    /// </summary>
    void ExplodeSnowFlake(BoardTab tab)
    {
        Tab = tab;

        snowUp.transform.localPosition = snowUpPos;
        snowUpLeft.transform.localPosition = snowUpLeftPos;
        snowUpRight.transform.localPosition = snowUpRightPos;
        snowDown.transform.localPosition = snowDownPos;
        snowDownLeft.transform.localPosition = snowDownLeftPos;
        snowDownRight.transform.localPosition = snowDownRightPos;
        snowLeft.transform.localPosition = snowLeftPos;
        snowRight.transform.localPosition = snowRightPos;
        snowUp.sprite = SpriteAnimation[0];
        snowUpLeft.sprite = SpriteAnimation[0];
        snowUpRight.sprite = SpriteAnimation[0];
        snowDown.sprite = SpriteAnimation[0];
        snowDownLeft.sprite = SpriteAnimation[0];
        snowDownRight.sprite = SpriteAnimation[0];
        snowLeft.sprite = SpriteAnimation[0];
        snowRight.sprite = SpriteAnimation[0];
        snowUp.color = GameUtils.ChangeAlpha(snowUp.color, 1);
        snowUpLeft.color = GameUtils.ChangeAlpha(snowUpLeft.color, 1);
        snowUpRight.color = GameUtils.ChangeAlpha(snowUpRight.color, 1);
        snowDown.color = GameUtils.ChangeAlpha(snowDown.color, 1);
        snowDownLeft.color = GameUtils.ChangeAlpha(snowDownLeft.color, 1);
        snowDownRight.color = GameUtils.ChangeAlpha(snowDownRight.color, 1);
        snowLeft.color = GameUtils.ChangeAlpha(snowLeft.color, 1);
        snowRight.color = GameUtils.ChangeAlpha(snowRight.color, 1);

        snowUp.gameObject.SetActive(true);
        snowUpLeft.gameObject.SetActive(true);
        snowUpRight.gameObject.SetActive(true);
        snowDown.gameObject.SetActive(true);
        snowDownLeft.gameObject.SetActive(true);
        snowDownRight.gameObject.SetActive(true);
        snowLeft.gameObject.SetActive(true);
        snowRight.gameObject.SetActive(true);

        StartCoroutine(ExplodeNow());
    }

    /// <summary>
    /// Picks the token's visible snowflake layer: a life of 3 uses Sprite3, a life of 2 uses
    /// Sprite2, and any other value uses Sprite1. For example, a life of 2.0 selects Sprite2.
    /// </summary>
    IEnumerator ExplodeNow()
    {
        SpriteRenderer SnowFlakeSprite;

        if (Mathf.Approximately(Tab.Token.SnowFlakeLife, 3))
        {
            SnowFlakeSprite = Tab.Token.SnowFlakeSprite3;
        }
        else if (Mathf.Approximately(Tab.Token.SnowFlakeLife, 2))
        {
            SnowFlakeSprite = Tab.Token.SnowFlakeSprite2;
        }
        else
        {
            SnowFlakeSprite = Tab.Token.SnowFlakeSprite1;
        }

        // Copies the chosen layer's scale before all three layers are hidden, so the spinning
        // effect replaces the layer at the same size.
        transform.localScale = SnowFlakeSprite.transform.localScale;

        Tab.Token.SnowFlakeSprite3.gameObject.SetActive(false);
        Tab.Token.SnowFlakeSprite2.gameObject.SetActive(false);
        Tab.Token.SnowFlakeSprite1.gameObject.SetActive(false);

        // Marks the token as blocked while the burst plays. The last step resets this only if the
        // token still exists.
        Tab.Token.BlockedReason = TokenBlockedReason.SnowFlakeExplode;

        transform.localEulerAngles = Vector3.zero;

        MasterAudio.PlaySound("sfx_ice_break");
        MasterAudio.PlaySound("sfx_ice_kill");

        // Each particle effect is spawned and given a delayed despawn (3s or 2s), so it goes back
        // to the pool by itself.
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_break", transform.position, Quaternion.identity), 3);
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_smoke_create", transform.position, Quaternion.identity), 2);

        transform.DOLocalRotate(new Vector3(0, 0, -360), 0.4f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine);

        // Waits 0.5s, just past the 0.4s spin.
        yield return new WaitForSeconds(0.5f);

        // The token may have been removed during the wait, so everything that touches it is
        // guarded.
        if (Tab.Token)
        {
            SnowFlakeSprite.gameObject.SetActive(true);
            SnowFlakeSprite.transform.localScale = transform.localScale;
            // Life is read before BreakSnowFlake runs. Above 1, the layer shrinks to 0.75. At 1 or
            // below, it shrinks to zero and then despawns the token, with a null check because the
            // token may be gone by then.
            if (Tab.Token.SnowFlakeLife > 1)
            {
                SnowFlakeSprite.transform.DOScale(Vector3.one * 0.75f, 0.2f).SetEase(Ease.InBounce);
            }
            else
            {
                SnowFlakeSprite.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBounce).OnComplete(() => { Tab.Token?.Despawn(); });
            }

            Tab.Token.BreakSnowFlake();
        }

        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_break", transform.position, Quaternion.identity), 3);
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_smoke_create", transform.position, Quaternion.identity), 2);
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_smoke_create", transform.position, Quaternion.identity), 2);

        // Collects the up to eight neighbours of Tab, in all directions including diagonals.
        TabToFreeze.Clear();
        if (Tab.Up)
        {
            TabToFreeze.Add(Tab.Up);
        }

        if (Tab.Down)
        {
            TabToFreeze.Add(Tab.Down);
        }

        if (Tab.Left)
        {
            TabToFreeze.Add(Tab.Left);
        }

        if (Tab.Right)
        {
            TabToFreeze.Add(Tab.Right);
        }

        if (Tab.DownLeft)
        {
            TabToFreeze.Add(Tab.DownLeft);
        }

        if (Tab.DownRight)
        {
            TabToFreeze.Add(Tab.DownRight);
        }

        if (Tab.UpLeft)
        {
            TabToFreeze.Add(Tab.UpLeft);
        }

        if (Tab.UpRight)
        {
            TabToFreeze.Add(Tab.UpRight);
        }

        // With no neighbours, the effect unblocks the token and goes back to the pool at once,
        // skipping the shard flights and the closing refreeze step.
        if (TabToFreeze.Count <= 0)
        {
            if (Tab.Token)
                Tab.Token.BlockedReason = TokenBlockedReason.None;
            PoolManager.Pools["BoardItems"].Despawn(transform);
            yield break;
        }

        TabToFreeze.Shuffle();

        // Each shard flies only when that neighbour's token can freeze. Its target is what
        // Translate gives from Tab's position with an offset pair matching its direction, for
        // example Left (-80, 0) or UpRight (80, 80). The 0.5s flight matches the 1→1.2→1 pulse. On
        // arrival it calls CongelaSePuder through null checks, because the token may be gone by
        // then.
        if (Tab.Up?.Token?.CanFreeze ?? false)
        {

            snowUp.transform.DOMove(Tab.transform.position.Translate(0, 80, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.Up?.Token?.CongelaSePuder();
            });

            snowUp.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        // The fade runs for every shard, so shards for neighbours that cannot freeze just fade
        // where they are.
        snowUp.DOFade(0, 1);

        if (Tab.Down?.Token?.CanFreeze ?? false)
        {
            snowDown.transform.DOMove(Tab.transform.position.Translate(0, -80, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.Down?.Token?.CongelaSePuder();
            });

            snowDown.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowDown.DOFade(0, 1);

        if (Tab.Left?.Token?.CanFreeze ?? false)
        {
            snowLeft.transform.DOMove(Tab.transform.position.Translate(-80, 0, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.Left?.Token?.CongelaSePuder();
            });

            snowLeft.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowLeft.DOFade(0, 1);

        if (Tab.Right?.Token?.CanFreeze ?? false)
        {
            snowRight.transform.DOMove(Tab.transform.position.Translate(80, 0, 0), 0.5f).SetEase(Ease.InOutSine).OnStepComplete(() =>
            {
                Tab.Right?.Token?.CongelaSePuder();
            });

            snowRight.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowRight.DOFade(0, 1);

        if (Tab.UpLeft?.Token?.CanFreeze ?? false)
        {
            snowUpLeft.transform.DOMove(Tab.transform.position.Translate(-80, 80, 0), 0.5f).OnComplete(() =>
            {
                Tab.UpLeft?.Token?.CongelaSePuder();
            });

            snowUpLeft.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowUpLeft.DOFade(0, 1);

        if (Tab.UpRight?.Token?.CanFreeze ?? false)
        {
            snowUpRight.transform.DOMove(Tab.transform.position.Translate(80, 80, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.UpRight?.Token?.CongelaSePuder();
            });

            snowUpRight.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowUpRight.DOFade(0, 1);

        if (Tab.DownLeft?.Token?.CanFreeze ?? false)
        {
            snowDownLeft.transform.DOMove(Tab.transform.position.Translate(-80, -80, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.DownLeft?.Token?.CongelaSePuder();
            });

            snowDownLeft.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowDownLeft.DOFade(0, 1);

        if (Tab.DownRight?.Token?.CanFreeze ?? false)
        {
            snowDownRight.transform.DOMove(Tab.transform.position.Translate(80, -80, 0), 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                Tab.DownRight?.Token?.CongelaSePuder();
            });

            snowDownRight.transform.DOScale(Vector3.one * 1.2f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        snowDownRight.DOFade(0, 1);

        // The second 0.5s wait lets the 0.5s shard flights end before the tab's own token is
        // handled.
        yield return new WaitForSeconds(0.5f);

        // The layer is chosen again from the current life, because BreakSnowFlake ran in between.
        if (Tab.Token)
        {
            if (Mathf.Approximately(Tab.Token.SnowFlakeLife, 3))
            {
                SnowFlakeSprite = Tab.Token.SnowFlakeSprite3;
            }
            else if (Mathf.Approximately(Tab.Token.SnowFlakeLife, 2))
            {
                SnowFlakeSprite = Tab.Token.SnowFlakeSprite2;
            }
            else
            {
                SnowFlakeSprite = Tab.Token.SnowFlakeSprite1;
            }

            SnowFlakeSprite.color = GameUtils.ChangeAlpha(SnowFlakeSprite.color, 0);
            // Fades the chosen layer up to full opacity over 0.5s.
            SnowFlakeSprite.DOFade(1, 0.5f);

            // Refreezes the tab's own token and only then clears the block set at the start.
            Tab.Token.CongelaSePuder();
            Tab.Token.BlockedReason = TokenBlockedReason.None;
        }

        PoolManager.Pools["BoardItems"].Despawn(transform);
    }

    /// <summary>
    /// Requires a "snowflake_explode" prefab in the "BoardItems" pool that carries this component.
    /// </summary>
    public static void Explode(BoardTab tab)
    {
        PoolManager.Pools["BoardItems"].Spawn("snowflake_explode", tab.transform.position, Quaternion.identity).GetComponent<SnowFlakeExplode>().ExplodeSnowFlake(tab);
    }

    #endregion
}
