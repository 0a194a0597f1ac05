/*
 * Flies a pooled bonus item from just right of its spawn point onto a token, growing from zero
 * scale on the way, then turns that token into the requested type.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class BonusPowerUp : MonoBehaviour
{
    public Token TokenToTurn;
    public TipoToken SpawnWhat;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Animate(Token _token, TipoToken spawn)
    {
        MasterAudio.PlaySound("bonus_powerup");
        TokenToTurn = _token;
        SpawnWhat = spawn;
        transform.Translate(30, 0, 0);
        transform.localScale = new Vector3(0, 0, 1);
        transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutSine);
        transform.DOMove(TokenToTurn.transform.position, 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            TokenToTurn.Info.Configure(SpawnWhat);
            TokenToTurn.tokenSprite.sprite = Board.board.getTokenSprite(TokenToTurn.Info.TokenSprite);
            TokenToTurn.BlockedReason = TokenBlockedReason.None;
            PoolManager.Pools["BoardItems"].Despawn(transform);
        });
    }
}
