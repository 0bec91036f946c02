/*
 * Panel whose buttons hide it, optionally showing another object passed in by the button.
 */
using UnityEngine;

public class CWDialog : MonoBehaviour 
{
    public void OnDelete()
    {
        gameObject.SetActive(false);
    }
    public void OnButton(GameObject gg)
    {
        gameObject.SetActive(false);
        gg.SetActive(true);
    }



    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
