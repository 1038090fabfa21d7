/*
 * Shows the win panel with the first starCount stars lit and the rest hidden (with 2 of 3, star1
 * and star2 show and star3 hides), or shows the lose panel.
 */
using UnityEngine;

public class Victory : MonoBehaviour
{
    [SerializeField] private GameObject winPanel;
    [SerializeField] private GameObject losePanel;
    [SerializeField] private GameObject[] stars;

    public void Win(int starCount)
    {
        winPanel.SetActive(true);
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < starCount);
        }
    }

    public void Lose()
    {
        losePanel.SetActive(true);
    }
}
