/*
 * Counts damage against maxScore, credits to the active player only the part that still fits, and
 * marks the building destroyed once the total reaches maxScore.
 */
using System;
using UnityEngine;

public class Building : MonoBehaviour
{
    public int maxScore;
    public bool IsDestroyed { get; private set; }

    private int _damage;

    public void SetEnvMaterial(Material[] materials)
    {
        GetComponent<Renderer>().materials = materials;
    }

    public void TakeDamage(int damage)
    {
        // With maxScore 100 and 90 already taken, a hit of 30 deals and credits 10.
        int dealt = Math.Min(damage, maxScore - _damage);
        _damage += dealt;
        GameManager.Instance.activePlayer.AddScore(dealt, "+伤害 " + dealt);
        IsDestroyed = _damage >= maxScore;
    }
}
