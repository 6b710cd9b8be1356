/*
 * Each frame, moves this object to an active target's position plus a fixed offset, optionally
 * copying the target's rotation.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public GameObject[] targets;
    public Vector3 distance;
    public bool followRotation = false;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Each active target overwrites the one before, so the last active entry in array order
        // wins.
        foreach (GameObject obj in targets) 
        {
            if (obj.activeInHierarchy)
            {
                Vector3 targetPos = obj.transform.position;
                targetPos += distance;

                transform.position = targetPos;

                if (followRotation)
                {
                    transform.rotation = obj.transform.rotation;
                }
            }
        }
	}
}
