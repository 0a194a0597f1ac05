/*
 * Returns a pooled particle effect to the "BoardItems" pool once it and all its child systems have
 * no live particles left.
 */
using PathologicalGames;
using UnityEngine;

public class TokenMatchScript : MonoBehaviour
{
    private ParticleSystem particle;

    public void Awake()
    {
        particle = gameObject.GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (!particle.IsAlive(true))
        {
            particle.Stop(true);
            PoolManager.Pools["BoardItems"].Despawn(transform);
        }
    }
}
