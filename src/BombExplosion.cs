/*
 * Spawns a pooled bomb explosion effect at a given position and plays the explosion sound; nothing
 * is despawned here.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class BombExplosion : MonoBehaviour
{
    public static void Spawn(Vector3 tranformPosition)
    {
        PoolManager.Pools["BoardItems"].Spawn("BombExplosion", tranformPosition, Quaternion.identity);
        MasterAudio.PlaySound("sfx_explosion");
    }
}
