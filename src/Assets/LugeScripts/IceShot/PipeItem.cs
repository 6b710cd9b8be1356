using UnityEngine;

public class PipeItem : MonoBehaviour {

	// The item goes curveRotation degrees along the pipe's curve, offsetY above its centre line.
	public void Position (Pipe pipe, float curveRotation, float offsetY) {
		transform.SetParent(pipe.transform, false);
		transform.localPosition = pipe.GetPoint(-curveRotation, Mathf.PI / 2f, offsetY);
		transform.localRotation = Quaternion.Euler(0f, -curveRotation, 0f);
	}
}
