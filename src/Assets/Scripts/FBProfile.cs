/*
 * One player or friend entry, as FacebookManager builds it from Graph data.
 */
using UnityEngine;

public class FBProfile {
    public string id;
    public string name;
    public int score;
    public Texture2D profilePic;
    public string pictLink;
}
