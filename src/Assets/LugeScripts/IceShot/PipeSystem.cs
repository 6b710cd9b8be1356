using UnityEngine;

public class PipeSystem : MonoBehaviour {

	public Pipe pipePrefab;
	public int pipeCount;

	Pipe[] pipes;

	public void Setup () {
		if(pipes == null) {
			pipes = new Pipe[pipeCount];
			for(int i = 0; i < pipeCount; i++) {
				pipes[i] = Instantiate(pipePrefab, transform);
			}
		}
	}

	public Pipe SetupFirstPipe () {
		for(int i = 0; i < pipes.Length; i++) {
			pipes[i].Generate(i > 0 ? pipes[i - 1] : null);
		}
		return pipes[0];
	}

	// The luge has left the first pipe: it goes anew at the chain's end.
	public Pipe SetupNextPipe () {
		Pipe left = pipes[0];
		for(int i = 1; i < pipes.Length; i++) {
			pipes[i - 1] = pipes[i];
		}
		pipes[pipes.Length - 1] = left;
		left.Generate(pipes[pipes.Length - 2]);
		return pipes[0];
	}
}
