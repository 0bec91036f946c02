/*
 * Shows a floating message. Begin sets the attached label's text and colour, then restarts
 * whichever TweenPosition, TweenAlpha and TweenScale components are present on the same object.
 */
using UnityEngine;
using CyraLio;

public class CWMessageShow : CWBehaviour
{
    private UILabel m_kLabel = null;

    public void Begin(string szMessage, Color kColor)
    {
        m_kLabel = GetComponent<UILabel>();
        m_kLabel.text = szMessage;
        // White means keep the label's current colour, so this path never sets white explicitly.
        if (kColor != Color.white)
        {
            m_kLabel.color = kColor;
        }

        TweenPosition kPos = GetComponent<TweenPosition>();
        if (kPos != null)
        {
            kPos.enabled = true;
            // The move starts at the current local position and ends 100 units higher, e.g. y 20
            // goes to y 120.
            kPos.from = transform.localPosition;
            kPos.to = transform.localPosition;
            kPos.to.y += 100.0f;

            kPos.ResetToBeginning();
            kPos.PlayForward();
        }

        TweenAlpha kAlpha = GetComponent<TweenAlpha>();
        if (kAlpha != null)
        {
            kAlpha.enabled = true;

            kAlpha.ResetToBeginning();
            kAlpha.PlayForward();

            // The from and to values are assigned after the restart: alpha goes from 1 to 0 and
            // scale from 1 to 4 on every axis.
            kAlpha.from = 1.0f;
            kAlpha.to = 0.0f;
        }

        TweenScale kTween = GetComponent<TweenScale>();
        if (kTween != null)
        {
            kTween.enabled = true;

            kTween.ResetToBeginning();
            kTween.PlayForward();

            kTween.from = new Vector3(1.0f, 1.0f, 1.0f);
            kTween.to = new Vector3(4.0f, 4.0f, 4.0f);

        }
    }
}
