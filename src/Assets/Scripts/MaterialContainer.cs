/*
 * Holds inspector-assigned skin, helmet and luge material arrays; no behaviour.
 */
using UnityEngine;

public class MaterialContainer : MonoBehaviour
{
    public Material[] skinMaterials;
    public Material[] helmetMaterials;
    public Material[] lugeMaterials;

}
