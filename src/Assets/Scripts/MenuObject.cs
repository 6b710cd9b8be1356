/*
 * Makes a menu model cycle its materials when clicked, with the click found by a raycast from the
 * main camera, and otherwise spin slowly about the world up axis. Two-material models take
 * matching entries from both arrays, and avatars also switch between male and female models by
 * index.
 */
using UnityEngine;

public class MenuObject : MonoBehaviour
{
    public MenuController menuController;

    public Material[] skinMaterials;
    public Material[] secondMaterials;

    public MeshRenderer objectRenderer;

    public GameObject male;
    public GameObject female;

    public int index = 0;
    public bool isAvatar = false;

    public int[] maleMaterials;
    public int[] femaleMaterials;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if(hit.transform.gameObject == gameObject)
                {
                    index++;
                    // Wraps round: with three skins, index 2 becomes 3 and is reset to 0.
                    if(index >= skinMaterials.Length)
                    {
                        index = 0;
                    }

                    if(secondMaterials.Length > 0)
                    {
                        if (isAvatar)
                        {
                            if (IsMale(index))
                            {
                                objectRenderer = male.GetComponent<MeshRenderer>();
                                male.SetActive(true);
                                female.SetActive(false);
                            }
                            else
                            {
                                objectRenderer = female.GetComponent<MeshRenderer>();
                                male.SetActive(false);
                                female.SetActive(true);
                            }
                        }
                        // The materials getter returns a copy, so the edited array must be
                        // assigned back. The renderer needs at least two slots, and
                        // secondMaterials needs an entry for each skin index.
                        Material[] mats = objectRenderer.materials;
                        mats[0] = skinMaterials[index];
                        mats[1] = secondMaterials[index];
                        objectRenderer.materials = mats;
                    }
                    else
                    {
                        objectRenderer.material = skinMaterials[index];
                    }
                }
            }
        }
        else
        {
            // Runs only on frames where no click started, turning at 30 degrees per second.
            transform.Rotate(Vector3.up * Time.deltaTime * 30, Space.World);
        }
	}

    /// <summary>
    /// Linear search; an index that is not listed, or an empty array, counts as female.
    /// </summary>
    bool IsMale(int index)
    {
        foreach(int i in maleMaterials)
        {
            if (i == index)
                return true;
        }

        return false;
    }
}
