using System;
using UnityEngine;

public class BombTrigger : MonoBehaviour
{
    public static Action Exploded;
    public int damage;

    void OnTriggerEnter(Collider other)
    {
        // Exploded runs first, so the shooter is recorded before the damage is credited.
        Exploded?.Invoke();
        var building = other.GetComponent<Building>();
        if (building)
        {
            building.TakeDamage(damage);
        }
        Destroy(gameObject);
    }
}
