/*
 * Two-button dialog: OnOk and OnCancel each hide the box first and then call their optional
 * callback, so the callback can show or set up the box again.
 */
using UnityEngine;


public class CWMessageBox : MonoBehaviour
{
    public delegate void CallBack_OnEvent();
    /// <summary>
    /// The callbacks are plain fields, so assigning one replaces any earlier handler, and a null
    /// field makes its button only close the box.
    /// </summary>
    public CallBack_OnEvent OnOkFuc = null;
    public CallBack_OnEvent OnCancelFuc = null;

    public GameObject m_gCostText;
    public UILabel m_kText;
    public UILabel m_kCostText;
    public UILabel m_kSubText;
    public UILabel m_kCostSubText;
    public UITexture m_kTexture;

    public void OnOk()
    {
        this.gameObject.SetActive(false);

        if (OnOkFuc != null)
        {
            OnOkFuc();
        }
    }

    public void OnCancel()
    {
        this.gameObject.SetActive(false);

        if (OnCancelFuc != null)
        {
            OnCancelFuc();
        }
    }

    void Start()
    {

    }

	void Update()
    {

    }
}
