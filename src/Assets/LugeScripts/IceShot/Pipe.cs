/*
 * Builds one bent tube of the track. Each Generate call picks a random curve radius and length,
 * places the tube at the end of the previous one, meshes it as a section of a torus and refills
 * its items. All pipes share the static bottomDrift, the running sum of their roll, which clamps
 * each new roll so the total stays within maxBottomDrift. GetPoint maps the angle along the curve,
 * the angle round the tube and the distance from the centre line into local space, and both the
 * mesh and item placement use it.
 */
using UnityEngine;

public class Pipe : MonoBehaviour {

	// How far the track's bottom has turned away from down: the sum of the pipes' relative rotations.
	public static float bottomDrift;

	public float pipeRadius = 3f;
	public int pipeSegmentCount = 16;
	public float ringDistance = 2f;

	public float minCurveRadius = 30f, maxCurveRadius = 80f;
	public int minCurveSegmentCount = 6, maxCurveSegmentCount = 12;
	public float maxRelativeRotation = 30f, maxBottomDrift = 45f;

	float curveRadius;
	float curveAngle;
	float relativeRotation;
	int curveSegmentCount;
	Mesh mesh;

	public float CurveAngle { get { return curveAngle; } }
	public int CurveSegmentCount { get { return curveSegmentCount; } }
	public float RelativeRotation { get { return relativeRotation; } }

	void Awake () {
		GetComponent<MeshFilter>().mesh = mesh = new Mesh();
	}

	public void Generate (Pipe previous) {
		curveRadius = Random.Range(minCurveRadius, maxCurveRadius);
		// The integer Random.Range excludes its maximum, so the +1 yields 6 to 12 segments with
		// the defaults.
		curveSegmentCount = Random.Range(minCurveSegmentCount, maxCurveSegmentCount + 1);
		// This is arc length over circumference, in degrees: 2 × 10 segments on a radius of 60
		// gives 20 × 360 / 377 ≈ 19.1°.
		curveAngle = ringDistance * curveSegmentCount * 360f / (2f * Mathf.PI * curveRadius);

		if(previous == null) {
			relativeRotation = 0;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		} else {
			// With bottomDrift at 40 and maxBottomDrift at 45, the clamp range is -85 to 5, so the
			// roll can be no more than 5.
			relativeRotation = Mathf.Clamp(Random.Range(-maxRelativeRotation, maxRelativeRotation), -maxBottomDrift - bottomDrift, maxBottomDrift - bottomDrift);
			Quaternion end = previous.transform.rotation * Quaternion.Euler(0f, previous.curveAngle, 0f);
			transform.position = previous.transform.position + previous.transform.rotation * previous.GetPoint(previous.curveAngle, 0f, 0f);
			transform.rotation = end * Quaternion.Euler(0f, 0f, relativeRotation);
		}
		bottomDrift += relativeRotation;

		SetMesh();
		GenerateItems();
	}

	// A point of the torus: u degrees along the curve, v radians around the pipe, at that distance from its centre line.
	public Vector3 GetPoint (float u, float v, float radius) {
		Vector3 ring = new Vector3(-curveRadius + radius * Mathf.Cos(v), radius * Mathf.Sin(v), 0f);
		return new Vector3(curveRadius, 0f, 0f) + Quaternion.Euler(0f, u, 0f) * ring;
	}

	void SetMesh () {
		Vector3[] vertices = new Vector3[(curveSegmentCount + 1) * pipeSegmentCount];
		int[] triangles = new int[curveSegmentCount * pipeSegmentCount * 6];
		for(int i = 0; i <= curveSegmentCount; i++) {
			for(int j = 0; j < pipeSegmentCount; j++) {
				vertices[i * pipeSegmentCount + j] = GetPoint(i * curveAngle / curveSegmentCount, j * 2f * Mathf.PI / pipeSegmentCount, pipeRadius);
				if(i < curveSegmentCount) {
					// b wraps to 0 after the last point of a ring, which closes the tube. Each
					// quad's six indices start at a * 6.
					int a = i * pipeSegmentCount + j, b = i * pipeSegmentCount + (j + 1) % pipeSegmentCount, c = a + pipeSegmentCount;
					new int[] { a, b, c, b, b + pipeSegmentCount, c }.CopyTo(triangles, a * 6);
				}
			}
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		GetComponent<MeshCollider>().sharedMesh = mesh;
	}

	void GenerateItems () {
		foreach(PipeItem item in GetComponentsInChildren<PipeItem>()) {
			Destroy(item.gameObject);
		}
		PipeItemGenerator[] generators = GetComponents<PipeItemGenerator>();
		for(int step = 0; step < curveSegmentCount; step++) {
			foreach(PipeItemGenerator generator in generators) {
				generator.GenerateItems(this, step);
				generator.GenerateItem(this, step, step == 0);
			}
		}
	}
}
