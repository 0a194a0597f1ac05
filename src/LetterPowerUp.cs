/*
 * A pooled letter flies from a point to the on-screen position of a token's tab along a quadratic
 * Bezier curve with a random control point, spinning and shrinking as it goes. Spawn plays a sound
 * and calls Animate, which sets the curve or despawns at once when the token or its tab is
 * missing. Update moves TweenTime forward by Speed per second. Past 1, Kill bursts an effect on
 * the token and clears its block.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class LetterPowerUp : MonoBehaviour
{
    public Token Token;
    public Vector3 Origem;
    public Vector3 Middle;
    public Vector3 Destino;
    public float TweenTime;
    public float Speed = 1f;

    void Update()
    {
        TweenTime += Time.deltaTime * Speed;
        transform.position = Bezier(TweenTime, Origem, Middle, Destino);

        // With Speed 1 the flight lasts just over a second, and the last frame may land slightly
        // past Destino because t exceeds 1.
        if (TweenTime > 1)
        {
            Kill();
        }
    }

    public static void Spawn(Vector3 origem, Token token)
    {
        MasterAudio.PlaySound("sfx_envelope");
        Transform Inscricao = PoolManager.Pools["BoardItems"].Spawn("LetterPowerUp", origem, Quaternion.identity);
        LetterPowerUp letter = Inscricao.GetComponent<LetterPowerUp>();
        letter.Animate(origem, token);
    }

    private void Animate(Vector3 origem, Token token)
    {
        if(!token || token.Anexadoem == null)
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
            return;
        }

        Origem = origem;
        this.Token = token;

        Destino = this.Token.Anexadoem.PositionCameraInterface();

        transform.localScale = Vector3.one * 0.3f;

        // Squashes one axis by up to 30 percent, with even odds for which one.
        Vector3 finalScale = Random.Range(0, 100) < 50 ? new Vector3(1, 1 - Random.Range(0, 0.3f), 1) : new Vector3(1 - Random.Range(0,0.3f), 1, 1);
        transform.rotation = Random.rotation;
        transform.DOScale(finalScale, 0.25f).SetEase(Ease.OutBounce);
        transform.DOScale(Vector3.zero, 0.1f).SetDelay(0.9f).SetEase(Ease.InBack);
        transform.DOLocalRotate(Vector3.zero, 1, RotateMode.FastBeyond360).SetEase(Ease.InOutSine);

        // The control point is absolute, within -150 to 149 units of the world origin on each axis
        // rather than relative to Origem, and its z is 0.
        Middle = new Vector2(UnityEngine.Random.Range(-150,150), UnityEngine.Random.Range(-150, 150));
        TweenTime = 0;
        Speed = 1f;
    }

    private void Kill()
    {
        if (!this.Token)
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
            return;
        }

        PoolManager.Pools["BoardItems"].Spawn("BombParticleExplode", this.Token.transform.position, Quaternion.identity);
        MasterAudio.PlaySound("sfx_fireburn");

        this.Token.BlockedReason = TokenBlockedReason.None;
        this.Token.Anexadoem.FallBlockedTickCount = 0.3f;

        // The token dies only when neither CheckPreso nor CheckPresoMatch returns true.
        if (!this.Token.CheckPreso(true) && !this.Token.CheckPresoMatch(true))
        {
            this.Token.Mata(true,true,true);
        }

        PoolManager.Pools["BoardItems"].Despawn(transform);
    }

    /// <summary>
    /// De Casteljau on two lerps; e.g. a (0,0), b (100,0), c (100,100) at t 0.5 gives AB (50,0), BC
    /// (100,50) and (75,25). Z is dropped.
    /// </summary>
    public static Vector2 Bezier(float t, Vector2 a, Vector2 b, Vector2 c)
    {
        Vector2 AB = Vector2.Lerp(a, b, t);
        Vector2 BC = Vector2.Lerp(b, c, t);

        return Vector2.Lerp(AB, BC, t);
    }
}
