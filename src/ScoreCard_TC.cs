/*
 * Rebuilds the strip on each call: Reset destroys every child, then one itemPrefab copy is made
 * per result, up to maxItems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameUtil;

/// <summary>
/// The strip of past results, latest first: one item from itemPrefab per result.
/// </summary>
public class ScoreCard_TC : MonoBehaviour
{
    public Text itemPrefab;
    public int maxItems = 10;

    public void Reset()
    {
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }
    }

    public void ShowSpinHistory(Dictionary<int, SpinHistory> history)
    {
        Reset();
        // Keys are read from 0 upward, so the dictionary must hold them without gaps.
        for (int i = 0; i < history.Count && i < maxItems; i++)
        {
            Text item = Instantiate(itemPrefab, transform);
            item.name = "Result" + i;
            // A bonus of 2 on 123 shows as "123 2X"; a bonus of 1 or less adds nothing.
            item.text = history[i].luckyNo + (history[i].bonus > 1 ? " " + history[i].bonus + "X" : string.Empty);
        }
    }
}
