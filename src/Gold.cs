/*
 * A pooled score pop-up raises and scales a plus-value label over three seconds while its particle
 * system plays. It despawns itself once at least three seconds have passed and no particles
 * remain.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using PathologicalGames;

public class Gold : MonoBehaviour
{
    public TextMeshPro Score;

    public float TickTime;
    // Use this for initialization
    void Start ()
    {
        
	}

    /// <summary>
    /// Runs on each pool spawn, resetting the label position and the timer so the rise and the
    /// three-second wait start fresh.
    /// </summary>
    public void OnSpawned()
    {
        Score.transform.localPosition = Vector3.zero;
        TickTime = 0;
    }

    public void Animate(int Value)
    {
        Score.text = "+" + Value;

        Score.transform.localScale = new Vector3(0,0,1);
        
        Score.transform.DOLocalMoveY(100, 3);
        Score.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.1f).SetEase(Ease.OutBack);
        Score.transform.DOScale(new Vector3(0, 0, 1), 0.5f).SetDelay(2.5f).SetEase(Ease.InBack);
    }
    
    // Update is called once per frame
    void Update ()
    {
        TickTime += Time.deltaTime;

        if (GetComponent<ParticleSystem>().particleCount <= 0 && TickTime >= 3)
        {
            PoolManager.Pools["BoardItems"].Despawn(transform);
        }
		
	}
}
