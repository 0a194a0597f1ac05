/*
 * A pooled reward pop-up shows +coins and +gems, drifts, flies to a destination, shrinks and then
 * pays out. Spawn and SpawnInCity take one from the BoardItems pool, call Animate, then set layers
 * and rotation for the UI or the city view. Animate starts a coroutine for each positive currency
 * and adds the amounts to the static CoinsAnimating and GemsAnimating counters. OnDisable takes
 * them back off when the pool deactivates the object, so the counters hold amounts still in
 * flight. The coroutine credits the amounts to board statistics and save data, or with onlyanimate
 * to the level-completed form's running totals.
 */
using PathologicalGames;
using System.Collections;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class CoinGemBonus : MonoBehaviour
{
    [Header("Editor")]
    public TextMeshPro LabelCoinValue;
    public TextMeshPro LabelGemValue;
    public SpriteRenderer SpriteCoin;
    public SpriteRenderer SpriteGem;

    [Header("Runtime")]
    public Vector3 Destino;
    public int TotalGem;
    public int TotalCoin;

    /// <summary>
    /// Sums over all live pop-ups; e.g. pop-ups of 10 and 5 coins give 15 until one is disabled and
    /// the total drops to 5 or 10.
    /// </summary>
    public static int CoinsAnimating = 0;
    public static int GemsAnimating = 0;

    private void Animate(int totalcoin, int totalgem, Vector3 destino,bool scaleOutInEnd = false,bool onlyanimate = false)
    {
        TotalGem = totalgem;
        TotalCoin = totalcoin;
        // Starts at zero scale so the coroutine's OutBack tween grows it in.
        transform.localScale = Vector3.zero;
        Destino = destino;

        LabelCoinValue.text = string.Format("+{0}", TotalCoin);
        LabelGemValue.text = string.Format("+{0}", TotalGem);

        // Only currencies with a positive amount are shown; a zero or negative amount hides its
        // sprite and label.
        SpriteCoin.gameObject.SetActive(totalcoin > 0);
        LabelCoinValue.gameObject.SetActive(totalcoin > 0);

        SpriteGem.gameObject.SetActive(totalgem > 0);
        LabelGemValue.gameObject.SetActive(totalgem > 0);

        if (totalcoin > 0)
        {
            StartCoroutine(AnimateCoinGemBonus(LabelCoinValue, scaleOutInEnd,onlyanimate));
        }

        if (totalgem > 0)
        {
            StartCoroutine(AnimateCoinGemBonus(LabelGemValue, scaleOutInEnd, onlyanimate));
        }

        CoinsAnimating += TotalCoin;
        GemsAnimating += TotalGem;
    }

    private IEnumerator AnimateCoinGemBonus(TextMeshPro labelValue, bool scaleOutInEnd = false, bool onlyanimate = false)
    {
        // Pooled instances keep the faded colours of their last run, so sprites and label are made
        // opaque again first.
        SpriteCoin.color = Color.white;
        SpriteGem.color = Color.white;

        labelValue.color = GameUtils.ChangeAlpha(labelValue.color, 1);

        // Drifts by a random relative offset, x from -80 up to 79 and y from 20 up to 149 local
        // units, over 0.7 s.
        transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-80, 80), UnityEngine.Random.Range(20, 150), 0), 0.7f).SetRelative().SetEase(Ease.InOutSine);
        transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);

        labelValue.DOFade(0, 1f).SetEase(Ease.InSine); 

        yield return new WaitForSeconds(1f);

        // Random shortening of the flight; e.g. 0.2 gives a 0.8 s flight whose sprites fade over
        // its last 0.5 s, and the shrink starts after 0.3 s.
        float randomDelay = UnityEngine.Random.Range(0, 0.5f);

        transform.DOMove(Destino, 1f - randomDelay).SetEase(Ease.OutSine);

        if(this.SpriteCoin.gameObject.activeSelf)
            this.SpriteCoin.DOFade(0, 0.5f).SetDelay(1f - randomDelay - 0.5f);
        
        if(this.SpriteGem.gameObject.activeSelf)
            this.SpriteGem.DOFade(0, 0.5f).SetDelay(1f - randomDelay - 0.5f);
        

        yield return new WaitForSeconds(0.5f - randomDelay);

        transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);


        yield return new WaitForSeconds(0.5f);

        // Amounts are credited only after the pop-up reaches its target; with onlyanimate only the
        // level-completed form's shown totals grow, and only if that form exists.
        if (!onlyanimate)
        {
            Board.board.Statistics.Coins += TotalCoin;
            Main.main.player.SaveData.Coin += TotalCoin;

            Board.board.Statistics.Gems += TotalGem;
            Main.main.player.SaveData.Gem += TotalGem;
        }
        else
        {
            if (LevelInterface.instance.formLevelCompleted)
            {
                LevelInterface.instance.formLevelCompleted.GetComponent<formLevelCompleted>().CurrentCoins += TotalCoin;
                LevelInterface.instance.formLevelCompleted.GetComponent<formLevelCompleted>().CurrentGems += TotalGem;
            }
        }

        // Despawning deactivates the object, which runs OnDisable and removes this pop-up's
        // amounts from the static counters.
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }

    /// <summary>
    /// Totals are cleared so a later disable cannot subtract the same amounts twice.
    /// </summary>
    private void OnDisable()
    {
        CoinsAnimating -= TotalCoin;
        GemsAnimating -= TotalGem;

        TotalCoin = 0;
        TotalGem = 0;
    }

    /// <summary>
    /// City view variant: puts the root, both children and each child's first child on the CityGrid
    /// layer and tilts the pop-up by 30 and 45 degrees.
    /// </summary>
    public static void SpawnInCity(int totalcoin, int totalgem, Vector3 transformPosition, Vector3 destino,bool scaleOutInEnd = false, bool onlyanimate = false)
    {
        Transform Inscricao = PoolManager.Pools["BoardItems"].Spawn("CoinGemBonus", transformPosition, Quaternion.identity);
        CoinGemBonus CoinGemBonus = Inscricao.GetComponent<CoinGemBonus>();
        CoinGemBonus.Animate(totalcoin,totalgem,destino, scaleOutInEnd, onlyanimate);

        CoinGemBonus.gameObject.layer = LayerMask.NameToLayer("CityGrid");
        CoinGemBonus.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("CityGrid");
        CoinGemBonus.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("CityGrid");

        CoinGemBonus.transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("CityGrid");
        CoinGemBonus.transform.GetChild(1).GetChild(0).gameObject.layer = LayerMask.NameToLayer("CityGrid");

        CoinGemBonus.transform.localEulerAngles = new Vector3(30,45,0);
    }

    /// <summary>
    /// UI variant: the UIGlobal layer and zero rotation also clear any tilt left on the same pooled
    /// object by an earlier city use.
    /// </summary>
    public static void Spawn(int totalcoin, int totalgem, Vector3 transformPosition, Vector3 destino, bool scaleOutInEnd = false, bool onlyanimate = false)
    {
        Transform Inscricao = PoolManager.Pools["BoardItems"].Spawn("CoinGemBonus", transformPosition, Quaternion.identity);
        CoinGemBonus CoinGemBonus = Inscricao.GetComponent<CoinGemBonus>();
        CoinGemBonus.Animate(totalcoin, totalgem, destino,scaleOutInEnd,onlyanimate);

        CoinGemBonus.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        CoinGemBonus.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        CoinGemBonus.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("UIGlobal");

        CoinGemBonus.transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        CoinGemBonus.transform.GetChild(1).GetChild(0).gameObject.layer = LayerMask.NameToLayer("UIGlobal");

        CoinGemBonus.transform.localEulerAngles = new Vector3(0, 0, 0);
    }
}
