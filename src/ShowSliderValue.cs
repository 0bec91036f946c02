/*
 * Shows a 0–1 slider value as a rounded percentage on the attached Text; for example, 0.256 shows
 * "26%".
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ShowSliderValue : MonoBehaviour
{
   public void UpdateLabel(float value)
   {
      Text t = GetComponent<Text>();
      if (t != null)
      {
         t.text = Mathf.RoundToInt(value * 100f) + "%";
      }
   }
}
