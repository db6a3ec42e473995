/*
 * Shows the running score as text; only the score is written.
 */
using UnityEngine;

public class ScoreCounterUpdate : MonoBehaviour {

    public TextMesh text;

    public void UpdateCounter(int score, int points)
    {
        text.text = score.ToString();
    }
}
