/*
 * Base class for components that Pipe calls for every curve segment.
 */
using UnityEngine;

public abstract class PipeItemGenerator : MonoBehaviour {

	public abstract void GenerateItems (Pipe pipe, int step);

	public abstract void GenerateItem (Pipe pipe, int step, bool first = false);
}
