/*
 * Registers Build as scene 0 and drives the game from Main, frame by frame. Build creates hidden
 * environments and buildings under two spawn transforms, a GameDB with four bullets, and a
 * GameManager whose serialized fields are filled through Load's reflection. It keeps the buildings
 * in _buildings. Bomb then aims at the first building the game has made visible. Run and RunUntil
 * advance Engine frames until some game time has passed or a condition holds. Build must have run,
 * through SceneManager.LoadScene, before Target or Bomb is used.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds the game's scene in code, as Unity's editor would load it, and plays it on the engine stand-in.
public static class GameScene
{
    /// <summary>
    /// Set by Build and read by Target; each scene load replaces it with the new scene's buildings.
    /// </summary>
    private static Building[] _buildings;

    // Plays N levels: a bomb each turn, then Next.
    static void Main(string[] args)
    {
        SceneManager.scenes.Add(Build);
        SceneManager.LoadScene(0);
        // The level count is the first argument, or 1 when there is none.
        for (int i = 0; i < int.Parse(args.FirstOrDefault() ?? "1"); i++)
        {
            if (i > 0)
            {
                // Level 1 comes from LoadScene; each later level is started through LoadNext.
                GameManager.Instance.LoadNext();
            }
            RunUntil(() => GameManager.Instance.IsPlaying);
            while (GameManager.Instance.IsPlaying)
            {
                // Damage is 10 to 59, since Range's upper bound is exclusive.
                Bomb(UnityEngine.Random.Range(10, 60));
                Run(0.6f);
            }
            // After the result, waits for IsPhysics to clear before the next level begins.
            RunUntil(() => !GameManager.Instance.IsPhysics);
        }
    }

    public static void Build()
    {
        var envSpawn = New<Transform>("envSpawn");
        for (int i = 0; i < 4; i++)
        {
            // Load fills the private fogColor and materials. The fog's red rises by 0.2 per
            // environment, while lightValue falls from 1 to 0.4.
            var env = Load(New<Enviroment>("env" + i, envSpawn), ("fogColor", new Color(0.2f * i, 0.5f, 0.7f, 1)), ("materials", new[] { new Material() }));
            env.lightValue = 1 - 0.2f * i;
            env.gameObject.SetActive(false);
        }
        var buildingSpawn = New<Transform>("buildingSpawn");
        _buildings = new Building[5];
        for (int i = 0; i < _buildings.Length; i++)
        {
            var b = _buildings[i] = New<Building>("building" + i, buildingSpawn);
            // maxScore runs 100, 150, 200, 250, 300.
            b.maxScore = 100 + 50 * i;
            // SetEnvMaterial needs the Renderer, and Bomb hits the Collider.
            b.gameObject.AddComponent<Renderer>();
            b.gameObject.AddComponent<Collider>();
            b.gameObject.SetActive(false);
        }
        New<GameDB>("GameDB").bullets = Enumerable.Range(0, 4).Select(i => new Bullet()).ToList();
        var manager = New<GameManager>("GameManager");
        manager.audio = New<AudioSource>("audio");
        Load(manager, ("light", New<Light>("light")), ("shoot", New<Shoot>("shoot")), ("player", Score("player")), ("enemy", Score("enemy")),
            ("topScore", Score("topScore")), ("toplevel", Tmp("toplevel")), ("winsText", Tmp("winsText")), ("topNextLevel", Tmp("topNextLevel")),
            ("win", Load(New<Victory>("win"), ("winPanel", Panel("winPanel")), ("losePanel", Panel("losePanel")), ("stars", new[] { Panel("star1"), Panel("star2"), Panel("star3") }))),
            ("loading", Panel("loading")), ("confetti", Panel("confetti")), ("buildingSpawn", buildingSpawn), ("envSpawn", envSpawn),
            ("message", New<Text>("message")), ("img", New<Image>("img")), ("yourColor", new Color(0, 0.6f, 1, 1)), ("enemyColor", new Color(1, 0.3f, 0.2f, 1)),
            ("winSound", Clip("winSound")), ("loseLose", Clip("loseLose")), ("start", Clip("start")), ("turnChange", Clip("turnChange")));
    }

    /// <summary>
    /// First throws if the game has shown no building.
    /// </summary>
    public static Building Target => _buildings.First(b => b.gameObject.activeSelf);

    public static void Bomb(int damage)
    {
        var bomb = New<BombTrigger>("bomb");
        bomb.damage = damage;
        // Calls the new bomb's OnTriggerEnter directly with the target's collider; the trigger
        // then destroys the bomb.
        bomb.gameObject.SendMessage("OnTriggerEnter", Target.GetComponent<Collider>());
    }

    public static void Run(float seconds)
    {
        // The lambda counts the captured seconds down by each frame's deltaTime. At the default
        // 0.02 s step, 0.6 s takes about 30 frames.
        RunUntil(() => (seconds -= Time.deltaTime) <= 0);
    }

    public static void RunUntil(Func<bool> done)
    {
        // At least one frame runs, even when done is already true.
        do
        {
            Engine.Frame();
        }
        while (!done());
    }

    private static T New<T>(string name, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    private static TextMeshProUGUI Tmp(string name) => New<TextMeshProUGUI>(name);

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    private static PlayerScore Score(string name)
    {
        return Load(New<PlayerScore>(name), ("nameText", Tmp(name + " name")), ("scoreText", Tmp(name + " score")), ("addText", Tmp(name + " add")));
    }

    // Sets serialized fields, as Unity's scene loader does.
    private static T Load<T>(T target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // Each name must match a field of the target's type exactly: otherwise GetField gives
            // null and SetValue throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}
