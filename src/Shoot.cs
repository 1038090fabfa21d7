/*
 * Holds whether the player may shoot, and on Init also records the time scale at that moment.
 */
using UnityEngine;

public class Shoot : MonoBehaviour
{
    public bool interactable;
    public float time;

    public void Init(bool interactable)
    {
        this.interactable = interactable;
        time = Time.timeScale;
    }
}
