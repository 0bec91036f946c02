// Stand-in for NGUI's UIInput: a text field; its value (never null) is shown on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;

    string mValue = "";
    bool mSelected;

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null)
                label.text = mValue;
        }
    }

    public bool isSelected
    {
        get { return mSelected; }
        set { mSelected = value; }
    }
}
