/*
 * Recolours its object's renderer material or, failing that, its light: sliders set one colour
 * channel and a click picks a random opaque colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChangeColor : MonoBehaviour, IPointerClickHandler {

	void OnEnable () {
	
	}

	public void SetRed (float value) {
		OnValueChanged (value, 0);
	}

	public void SetGreen (float value) {
		OnValueChanged (value, 1);
	}

	public void SetBlue (float value) {
		OnValueChanged (value, 2);
	}

	public void OnValueChanged (float value, int channel) {
		// Starting from the current colour keeps the other channels; with neither component the
		// result is discarded.
		Color newColor = Color.white;

		// We grab the color from the Renderer if possible

		if (GetComponent<Renderer>() != null)
			newColor = GetComponent<Renderer>().material.color;
		else if (GetComponent<Light>() != null)
			newColor = GetComponent<Light>().color;

		// Channels 0, 1 and 2 are red, green and blue; value 0.5 on channel 0 turns (1,1,1,1) into
		// (0.5,1,1,1).
		newColor [channel] = value;


		if (GetComponent<Renderer>() != null)
			GetComponent<Renderer>().material.color = newColor;
		else if (GetComponent<Light>() != null)
			GetComponent<Light>().color = newColor;
	}

	public void OnPointerClick (PointerEventData data) {

		if (GetComponent<Renderer> () != null)
			GetComponent<Renderer> ().material.color = new Color (Random.value, Random.value, Random.value, 1f);
		else if (GetComponent<Light> () != null)
			GetComponent<Light> ().color = new Color (Random.value, Random.value, Random.value, 1f);
	}

}
