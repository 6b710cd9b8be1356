using UnityEngine;

public class PlayAnim : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void PlayClip(string index)
    {
        GetComponent<Animation>().Play(index);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
