/*
 * Fires a random trigger "Anim1" to "AnimN" at random intervals. The first wait is drawn from a
 * fifth of the range, so the bird acts sooner after start. TimeOff holds the chosen wait and
 * counts down in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Seagull : MonoBehaviour
{
    public Animator Animator;
    [Header("Config")] public int MaxAnims = 0;
    public int MinTimeBetween = 25;
    public int MaxTimeBetween = 120;
    public int TotalAnims = 3;
    public bool FirstRun = true;
    [Header("Runtime")] public float TimeOff;

    void Start()
    {
        StartCoroutine(AnimateSeagull());
    }

    private void OnDisable()
    {
        StopCoroutine(AnimateSeagull());
    }

    // Update is called once per frame
    void Update()
    {
        TimeOff -= Time.deltaTime;
    }

    public IEnumerator AnimateSeagull()
    {
        while (true)
        {
            // The integer Range excludes its maximum, so the defaults give 25-119 s, and the first
            // run gives 5-23 s (25/5 and 120/5 by integer division).
            TimeOff = FirstRun ? Random.Range(MinTimeBetween / 5, MaxTimeBetween / 5) : Random.Range(MinTimeBetween, MaxTimeBetween);
            FirstRun = false;
            yield return new WaitForSeconds(TimeOff);
            // With TotalAnims 3, the trigger is Anim1, Anim2 or Anim3.
            Animator.SetTrigger($"Anim{Random.Range(1, TotalAnims + 1)}");
        }
    }
}
