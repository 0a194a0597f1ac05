/*
 * A pooled spending pop-up deducts coins or gems from the save data when it appears, shows the
 * amount spent, rises and despawns itself when its shrink tween ends. Spawn and SpawnInCity differ
 * only in the layer and rotation used for the UI or the city view.
 */
using PathologicalGames;
using TMPro;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class CoinGemUse : MonoBehaviour
{
    [Header("Editor")]
    public TextMeshPro label;

    [Header("Config")]
    public Color ColorCoin;
    public Color ColorGem;

    [Header("Runtime")]
    public float Coins;
    public float Gems;

    public static void SpawnInCity(float coin,float gem,Vector3 position)
    {
        CoinGemUse coinGemUse = PoolManager.Pools["Global"].Spawn("prefab_coingemuse", position, Quaternion.identity).GetComponent<CoinGemUse>();
        coinGemUse.Animate(coin,gem);
        coinGemUse.gameObject.layer = LayerMask.NameToLayer("CityGrid");
        coinGemUse.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("CityGrid");
        coinGemUse.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("CityGrid");
        coinGemUse.transform.localEulerAngles = new Vector3(30, 45, 0);

        MasterAudio.PlaySound("sfx-coins");
    }

    public static void Spawn(float coin, float gem, Vector3 position)
    {
        CoinGemUse coinGemUse = PoolManager.Pools["Global"].Spawn("prefab_coingemuse", position, Quaternion.identity).GetComponent<CoinGemUse>();
        coinGemUse.Animate(coin,gem);
        coinGemUse.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        coinGemUse.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        coinGemUse.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        coinGemUse.transform.localEulerAngles = new Vector3(0, 0, 0);

        MasterAudio.PlaySound("sfx-coins");
    }

    private void Animate(float coins, float gems)
    {
        Coins = coins;
        Gems = gems;

        // The deduction happens at display time and is rounded; e.g. 2.5 coins shows x2.5 but
        // subtracts 2, since Mathf.RoundToInt rounds halves to even.
        if(coins > 0)
        {
            Main.main.player.SaveData.Coin -= Mathf.RoundToInt(coins);
            MasterAudio.PlaySound("sfx_use_coin");
            label.text = string.Format("<sprite=1>x{0}", coins);
            label.color = ColorCoin;
        }

        // When both are positive, the gem text and colour replace the coin ones, though both
        // amounts are deducted.
        if(gems > 0)
        {
            Main.main.player.SaveData.Gem -= Mathf.RoundToInt(gems);
            MasterAudio.PlaySound("sfx_use_gem");
            label.text = string.Format("<sprite=0>x{0}", gems);
            label.color = ColorGem;
        }

        // One random factor from 1 to 1.5 stretches every tween; e.g. 1.2 rises 80 units over 1.2
        // s, grows to 0.75 scale after 0.12 s, and starts the 0.24 s shrink at 1.2 s.
        float delay = UnityEngine.Random.Range(1f, 1.5f);

        transform.DOLocalMoveY(20 + (delay * 50), 1 * delay).SetRelative();
        transform.DOScale(Vector3.one * 0.75f, 0.5f * delay).SetDelay(0.1f * delay).SetEase(Ease.OutBack);
        // Despawning in OnComplete returns the object to the Global pool once the shrink ends.
        transform.DOScale(new Vector3(0,0,1), 0.2f * delay).SetEase(Ease.InBack).SetDelay(1 * delay).OnComplete(() =>
        {
            PoolManager.Pools["Global"].Despawn(transform);
        });
    }

    void Some()
    {
        PoolManager.Pools["Global"].Despawn(transform);
    }
}
