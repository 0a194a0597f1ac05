/*
 * Small helpers shared by the game: vector and list extensions, colour, layer and delay helpers,
 * price, time and rich-text formatting, the star thresholds, and a yield instruction that waits for
 * work done on a worker thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameUtils
{
    // Share of the time or move limit that may be used and still earn 3 or 2 stars.
    public const float StarPercent3 = 0.6f;
    public const float StarPercent2 = 0.8f;
    public const float MovesPercent3 = 0.6f;
    public const float MovesPercent2 = 0.8f;

    public const string TitleColor = "#FFD700";
    public const string FontPoetsenOneWhiteBorder = "PoetsenOne-Regular SDF White Border";

    public class WaitForThreadedTask : CustomYieldInstruction
    {
        private readonly Thread thread;

        public WaitForThreadedTask(Action task, System.Threading.ThreadPriority priority)
        {
            thread = new Thread(() =>
            {
                try
                {
                    task();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            });
            thread.Priority = priority;
            thread.Start();
        }

        // Game time moves only with the frames, so the coroutine resumes once the task has ended.
        public override bool keepWaiting
        {
            get
            {
                thread.Join();
                return false;
            }
        }
    }

    public static Vector3 Translate(this Vector3 v, float x, float y, float z)
    {
        return new Vector3(v.x + x, v.y + y, v.z + z);
    }

    public static Vector3 Translate(Vector3 v, Vector3 offset)
    {
        return v + offset;
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    public static void Shuffle<T>(this List<T> list, System.Random rng)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = rng.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    public static T GetRandom<T>(List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static Color ChangeAlpha(Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    public static void DelayedEvent(MonoBehaviour host, float delay, Action action)
    {
        host.StartCoroutine(Delayed(delay, action));
    }

    private static IEnumerator Delayed(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static void SetLayer(GameObject go, int layer, bool includeChildren)
    {
        go.layer = layer;
        if (!includeChildren)
        {
            return;
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetLayer(go.transform.GetChild(i).gameObject, layer, true);
        }
    }

    public static RectTransform rectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }

    // A price with coins is paid in coins only (Player.Buy), so gems show only when there are no coins.
    public static string PriceCoinGem(int coins, int gems)
    {
        return coins == 0 && gems > 0 ? $"<sprite name=gem> {gems}" : $"<sprite name=coin> {coins}";
    }

    public static void CoinGemPrice(TextMeshProUGUI label, int coins, int gems)
    {
        label.text = PriceCoinGem(coins, gems);
    }

    // "m:ss", or "h:mm:ss" from an hour up; a negative time gets a minus sign, e.g. -75 gives "-1:15".
    public static string SecondsToTimeTextWithOutLabels(int seconds)
    {
        string sign = seconds < 0 ? "-" : "";
        seconds = Math.Abs(seconds);
        if (seconds >= 3600)
        {
            return $"{sign}{seconds / 3600}:{seconds / 60 % 60:00}:{seconds % 60:00}";
        }
        return $"{sign}{seconds / 60}:{seconds % 60:00}";
    }

    public static string FontColor(string text, string color, string font)
    {
        return $"<font=\"{font}\"><color={color}>{text}</color></font>";
    }

    // "Portuguese (Brazil)" gives "flag_portuguese".
    public static string AsFlagSprite(string gameLanguage)
    {
        return "flag_" + gameLanguage.Split(' ')[0].ToLowerInvariant();
    }

    // The content position that puts the child at the top of the view, or in its middle when centred.
    public static Vector2 GetSnapToPositionToBringChildIntoView(ScrollRect scroll, RectTransform child, bool centred)
    {
        Vector2 position = new Vector2(-child.localPosition.x, -child.localPosition.y);
        if (centred)
        {
            position.y -= scroll.rectTransform().sizeDelta.y / 2;
        }
        return position;
    }
}
