/*
 * Publishes the scene's bullet list through Instance, which is set when Awake runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDB : MonoBehaviour
{
    public static GameDB Instance;
    public List<Bullet> bullets;

    void Awake()
    {
        Instance = this;
    }
}
