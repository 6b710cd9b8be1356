using UnityEngine;

public class PipeItem : MonoBehaviour {

	// The pipe curves around a centre at (CurveRadius, 0, 0) of its own space: the item goes curveRotation degrees
	// along that curve, offsetY above the pipe's centre line.
	public void Position (Pipe pipe, float curveRotation, float offsetY) {
		transform.SetParent(pipe.transform, false);
		Quaternion along = Quaternion.Euler(0f, -curveRotation, 0f);
		transform.localPosition = new Vector3(pipe.CurveRadius, 0f, 0f) + along * new Vector3(-pipe.CurveRadius, offsetY, 0f);
		transform.localRotation = along;
	}
}
