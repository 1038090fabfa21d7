/*
 * Shows one player's name and score in three text fields. The score lives in GetScore and is
 * redrawn on each SetScore. AddScore adds to it and writes the given text to the gain field, while
 * the name is read back from its own text field.
 */
using TMPro;
using UnityEngine;

public class PlayerScore : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI addText;

    public int GetScore { get; private set; }

    public void SetScore(int score)
    {
        GetScore = score;
        scoreText.text = score.ToString();
    }

    public void SetName(string name)
    {
        nameText.text = name;
    }

    public string GetName()
    {
        return nameText.text;
    }

    public void AddScore(int value, string text)
    {
        SetScore(GetScore + value);
        addText.text = text;
    }
}
