using UnityEngine;

public class PlayAnim : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void PlayClip(string clipName)
    {
        // Needs an Animation component on this GameObject; it is looked up on every call.
        GetComponent<Animation>().Play(clipName);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
