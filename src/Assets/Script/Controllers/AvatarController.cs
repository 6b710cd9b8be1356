/*
 * Drives the rider on the luge. On Start it dresses the body from GameSave's avatar index. It
 * switches between the brake and ride animations, swaps the body for the ragdoll on a crash and
 * back on reset, and passes trigger hits to GameController according to the other collider's tag.
 */
using UnityEngine;

public class AvatarController : MonoBehaviour {

	public GameController gameController;
	public MaterialContainer materialContainer;
	public MeshRenderer avatarRenderer;

	bool braking = false;

	void Start () {
		Material[] mats = avatarRenderer.materials;
		// One index picks both the skin and the helmet, so it must be valid in both arrays.
		mats[0] = materialContainer.skinMaterials[GameSave.Instance.Avatar];
		mats[1] = materialContainer.helmetMaterials[GameSave.Instance.Avatar];
		avatarRenderer.materials = mats;
	}

	public void BrakeAnim () {
		// The flag keeps repeated calls from restarting a clip that is already playing.
		if(!braking) {
			braking = true;
			GetComponent<Animation>().Play("Brake");
		}
	}

	public void UnbrakeAnim () {
		if(braking) {
			braking = false;
			GetComponent<Animation>().Play("Ride");
		}
	}

	public void ActivateRagdollMode () {
		avatarRenderer.gameObject.SetActive(false);
		gameController.ragdoll.transform.position = transform.position;
		gameController.ragdoll.transform.rotation = transform.rotation;
		gameController.ragdoll.SetActive(true);
		SoundManager.Instance.PlayCrash();
	}

	public void AvatarReset () {
		gameController.ragdoll.SetActive(false);
		avatarRenderer.gameObject.SetActive(true);
		UnbrakeAnim();
	}

	void OnTriggerEnter (Collider other) {
		if(other.tag == "BlueRing") {
			gameController.LevelHit();
		} else if(other.tag == "GreenRing") {
			gameController.LevelSmallHit();
		} else if(other.tag == "RedRing") {
			gameController.RedRingHit();
		} else if(other.tag == "Coin") {
			gameController.CoinHit();
			other.gameObject.SetActive(false);
		} else if(other.tag == "Pipe") {
			gameController.NextPipe();
		}
	}

	void OnCollisionEnter (Collision collision) {
		if(gameController.currentState == GameController.State.RUNNING) {
			gameController.CharacterCollision();
		}
	}
}
