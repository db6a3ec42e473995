using UnityEngine;

/// <summary>
/// The points of a merge, shown where it happened for one second.
/// </summary>
public class ScoreFX : MonoBehaviour {

    public TextMesh text;

    void Init(int points)
    {
        text.text = "+" + points.ToString();
        Destroy(gameObject, 1f);
    }
}
