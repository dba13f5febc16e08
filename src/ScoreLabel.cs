/*
 * Writes every new score from StatsManager.OnScoreChanged into this object's TextMesh.
 */
using UnityEngine;

public class ScoreLabel : MonoBehaviour
{
    private TextMesh label;

    private void Awake()
    {
        label = GetComponent<TextMesh>();

        StatsManager.OnScoreChanged += (int newScore) => 
        {
            label.text = newScore.ToString();
        };
    }
}
