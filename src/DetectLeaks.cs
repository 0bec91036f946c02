/*
 * Counts every loaded Unity object by runtime type and shows each type with its count as GUI
 * labels, most numerous first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour
{
    void OnGUI()
    {
        // The scan repeats on every OnGUI call, which can occur several times per frame.
        Object[] objects = GameObject.FindObjectsOfType(typeof(Object));

        Dictionary<string, int> counter = new Dictionary<string, int>();

        foreach (Object o in objects)
        {
            string type = o.GetType().ToString();

            if (counter.ContainsKey(type))
                counter[type]++;
            else
                counter[type] = 1;
        }

        // Copies the counts into a list so they can be sorted.
        List<KeyValuePair<string, int>> items = new List<KeyValuePair<string, int>>(counter);
        items.Sort(delegate (KeyValuePair<string, int> firstPair,
            KeyValuePair<string, int> nextPair)
        {
            return nextPair.Value.CompareTo(firstPair.Value);
        }
        );

        foreach (KeyValuePair<string, int> pair in items)
        {
            GUILayout.Label(pair.Key + ": " + pair.Value);
        }
    }
}
