/*
 * The message box of CWGame.MessageBox: a CWMessageShow label that shows the (localised) message in
 * its colour once fWait seconds have passed.
 */
using System.Collections;
using UnityEngine;

public class CWPopupMessage : CWMessageShow
{
    public void Begin(string szMessage, Color kColor, float fWait)
    {
        string szText = CWLocalization.GetString(szMessage);
        Debug.Log("[MessageBox] " + szText);
        gameObject.SetActive(true);
        if (GetComponent<UILabel>() == null)
            gameObject.AddComponent<UILabel>();
        StopAllCoroutines();
        StartCoroutine(ShowCoroutine(szText, kColor, fWait));
    }

    IEnumerator ShowCoroutine(string szText, Color kColor, float fWait)
    {
        if (fWait > 0f)
            yield return new WaitForSeconds(fWait);
        Begin(szText, kColor);
    }
}
