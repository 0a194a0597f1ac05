/*
 * Runs the all-of-a-kind power-up effect. Spawn takes a pooled board item and starts its coroutine
 * on Main.main. The coroutine blocks the affected tokens, opens the item and sends one
 * LetterPowerUp toward each token, then shrinks the item back into the pool.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AllOfAKind : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer;
    public GameObject LetterPos;
    
    public void AnimateAllOfAKind(List<Token> _tokens)
    {
        Main.main.StartCoroutine(UseAllOfAKind(_tokens));
    }

    public IEnumerator UseAllOfAKind(List<Token> afetados)
    {
        // Pooled instances end at zero scale, so the scale is reset before reuse.
        this.transform.localScale = Vector3.one;
        
        // Tokens from the power-up bar are appended to the caller's list, so the list passed to
        // Spawn grows as well.
        afetados.AddRange(LevelInterface.instance.LevelPowerUpBar.TokensAfetados);
        foreach (var t in afetados)
        {
            t.BlockedReason = TokenBlockedReason.PowerUp;
        }
        
        this.transform.DOScale(Vector3.one * 1.3f, 1).SetEase(Ease.OutBounce);
        this.transform.DOMove(this.transform.position.Translate(100, 40, 0), 1).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(1f);
        
        SpriteRenderer.sprite = Board.board.getTokenSprite("all_of_kind_opened");
        // Endless yoyo pulse, stopped by the DOKill below before the shrink tween starts.
        this.transform.DOScale(new Vector3(1f, 1.2f, 1f), 0.1f).SetLoops(-1, LoopType.Yoyo);
        
        foreach (var token in afetados)
        {
            // One letter every 0.1 s: five tokens take 0.5 s, which makes the whole effect about 1
            // + 0.5 + 0.3 + 0.5 = 2.3 s.
            LetterPowerUp.Spawn(Board.board.BoardToInterfacePos(LetterPos.transform.position), token);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.3f);
        this.transform.DOKill();
        SpriteRenderer.sprite = Board.board.getTokenSprite("all_of_kind");
        this.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.5f);
        PoolManager.Pools["BoardItems"].Despawn(this.transform);
    }

    public static void Spawn(ref List<Token> _tokens, Vector3 pos)
    {
        var allOfAKind = PoolManager.Pools["BoardItems"].Spawn("AllOfAKind", pos, Quaternion.identity);
        allOfAKind.GetComponent<AllOfAKind>().AnimateAllOfAKind(_tokens);
    }
}
