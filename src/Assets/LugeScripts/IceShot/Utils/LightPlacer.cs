/*
 * Creates one light prefab instance for a given pipe step and positions it on that pipe;
 * GenerateItems places nothing.
 */
using UnityEngine;

public class LightPlacer : PipeItemGenerator {

	public PipeItem lightPrefab;

	public override void GenerateItems (Pipe pipe, int step) {
		
	}

	public override void GenerateItem (Pipe pipe, int step, bool first = false) {
		// Angle per segment, e.g. 90 over 10 segments gives 9, so step 3 is positioned at -27.
		float stepAngle = pipe.CurveAngle / pipe.CurveSegmentCount;
		PipeItem light = Instantiate(lightPrefab);
		float offsetY = 0f;
		light.Position(pipe, -step * stepAngle, offsetY);
	}
}
