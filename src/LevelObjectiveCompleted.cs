/*
 * Shows a completed level goal as a pooled sprite that jumps to a random nearby point, then spins,
 * shrinks and flies to its goal's icon, adding one to the goal's count when it lands. Show is the
 * only entry point; Play builds the whole timeline at once, and Completed is the last step.
 */
using PathologicalGames;
using UnityEngine;
using DG.Tweening;

public class LevelObjectiveCompleted : MonoBehaviour
{

    #region Editor

    [Header("Editor")]
    public SpriteRenderer SpriteRenderer;

    #endregion

    #region Runtime

    [Header("Runtime")]
    public LevelObjective LevelObjective;

    #endregion

    #region Methods

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Spawns from the "BoardItems" pool at pos. The pooled instance is reused, so Play must set
    /// every value a previous flight changed.
    /// </summary>
    public static void Show(LevelObjective levelObjective, Vector3 pos, Sprite sprite)
    {
        var go = PoolManager.Pools["BoardItems"].Spawn("LevelObjectiveCompleted", pos, Quaternion.identity).GetComponent<LevelObjectiveCompleted>();
        go.Play(levelObjective, sprite);
    }

    void Play(LevelObjective levelObjective, Sprite sprite)
    {
        SpriteRenderer.sprite = sprite;
        LevelObjective = levelObjective;
        // Scale is reset because the previous flight ended at zero scale.
        transform.localScale = Vector3.one;
        // Timeline: for 0–1s it moves by a random integer offset (x in [-100,100), y in [0,150))
        // while pulsing 1→1.2→1. From 1–3s it flies to the icon, and from 1.5–3s it shrinks to
        // zero while turning 720 degrees. The flight and the shrink both end at 3s.
        transform.DOMove(new Vector3(Random.Range(-100, 100), Random.Range(0, 150), 0), 1).SetRelative().SetEase(Ease.InOutSine);
        transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo);
        transform.DOMove(LevelObjective.ObjectiveSprite.transform.position, 2).SetEase(Ease.InOutSine).OnComplete(Completed).SetDelay(1);
        transform.DOScale(Vector3.zero, 1.5f).SetDelay(1.5f).SetEase(Ease.InBack);
        transform.DOLocalRotate(new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetDelay(1.5f).SetEase(Ease.InOutSine);
    }

    void Completed()
    {
        // The count rises only when the flight finishes, so it goes up once per Show.
        LevelObjective.Objective.QtdeCompleted++;
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }

    #endregion
}
