/*
 * Runs one turn-based level. Start reads the saved level number, turns on one environment and one
 * building from children of the spawn transforms, and gives both players a starting score equal to
 * the building's total max score. A coroutine then waits until every building is destroyed.
 * Meanwhile each BombTrigger.Exploded call flips the turn through SwitchTurn. When the buildings
 * are gone it awards a final-blow bonus, compares scores, saves the next level on a win and opens
 * the victory or defeat screen. Physics is stepped here only while IsPhysics is set, and moving on
 * reloads the scene, so a fresh instance repeats the whole sequence.
 */
using AINamesGenerator;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    [SerializeField] private Building testBuilding;
    [SerializeField] private Enviroment testEnv;
    [SerializeField] private Light light;
    [SerializeField] private Shoot shoot;
    [SerializeField] private Color yourColor;
    [SerializeField] private Color enemyColor;
    [SerializeField] private List<Building> buildings;
    [SerializeField] private PlayerScore player;
    [SerializeField] private PlayerScore enemy;
    [SerializeField] private PlayerScore topScore;
    [SerializeField] private TextMeshProUGUI toplevel;
    [SerializeField] private TextMeshProUGUI winsText;
    [SerializeField] private TextMeshProUGUI topNextLevel;
    [SerializeField] private Victory win;
    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject confetti;
    [Space(10)]
    [SerializeField] private Transform buildingSpawn;
    [SerializeField] private Transform envSpawn;
    [Space(10)]
    [SerializeField] private Text message;
    [SerializeField] private Image img;
    [Space]
    [SerializeField] private AudioClip winSound;
    [SerializeField] private AudioClip loseLose;
    [SerializeField] private AudioClip start;
    [SerializeField] private AudioClip turnChange;
    public AudioSource audio;

    public static bool firstTime = true;
    public PlayerScore activePlayer;
    public int CurrentLevel { get; private set; }
    public bool IsWinner { get; private set; }
    public Enviroment CurrentEnv { get; private set; }
    public bool IsPlaying { get; private set; }
    public bool IsPhysics { get; private set; }
    public Shoot Shooter { get { return shoot; } }

    private int _maxScore;

    void Awake()
    {
        // A second instance destroys its own GameObject, so the first one stays in Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        loading.SetActive(true);
        // The list is replaced before Start, so LoadBuilding appends to an empty list and any
        // entries set in the Inspector are dropped.
        buildings = new List<Building>();
        Application.targetFrameRate = 60;

        if (firstTime)
        {
            firstTime = false;
        }
    }

    /// <summary>
    /// Level 1 needs 1 star, levels 2 to 9 need 7, and level 10 and above need 10.
    /// </summary>
    public int GetNubStarsToUnlock()
    {
        if (CurrentLevel == 1)
            return 1;
        if (CurrentLevel < 10)
            return 7;
        return 10;
    }

    void Start()
    {
        // The saved level must be known before LoadLevel, and LoadLevel must fill buildings and
        // CurrentEnv before Init adds up _maxScore.
        CurrentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);
        LoadLevel();
        Init();
        audio.PlayOneShot(start);
    }

    public void LoadNext()
    {
        ReloadScene();
    }

    void Init()
    {
        // This is a plain assignment, so it replaces any handler already set; OnDestroy removes
        // SwitchTurn again.
        BombTrigger.Exploded = SwitchTurn;
        message.text = "关卡 " + CurrentLevel;
        Color startColor = Color.gray;
        message.color = startColor;
        message.transform.localScale = Vector3.zero;
        // The label pops from zero to full size in 0.3 s, then fades to transparent over 0.7 s.
        message.transform.DOScale(1, 0.3f).OnComplete(() => message.DOColor(new Color(startColor.r, startColor.g, startColor.b, 0), 0.7f));
        _maxScore = 0;

        foreach (var b in buildings)
        {
            _maxScore += b.maxScore;
        }
        player.SetScore(_maxScore);
        player.SetName(PlayerPrefs.GetString("PlayerName", "Player1"));
        enemy.SetScore(_maxScore);
        // One time in five, a number from 0 to 99 is added after the random name.
        enemy.SetName(Utils.GetRandomName() + (UnityEngine.Random.value > 0.8f ? UnityEngine.Random.Range(0, 100).ToString() : ""));
        topScore.SetScore(_maxScore);
        toplevel.text = CurrentLevel.ToString();
        topNextLevel.text = (CurrentLevel + 1).ToString();
        // On level 1 the player always shoots first; on later levels the player has about a 70%
        // chance to start, otherwise the enemy starts.
        shoot.interactable = CurrentLevel == 1 || UnityEngine.Random.value < 0.7;
        shoot.Init(shoot.interactable);
        StartCoroutine(WinCheck());
        loading.SetActive(false);
    }

    void LoadLevel()
    {
        LoadEnviroment();
        LoadBuilding();
    }

    private void LoadEnviroment()
    {
        if (testEnv)
        {
            CurrentEnv = testEnv;
        }
        else
        {
            // The environment changes every three levels and cycles through the children; with 4
            // children, level 7 gives 7/3=2, then 2%4=2, and level 13 gives 4%4=0.
            int index = CurrentLevel / 3 % envSpawn.childCount;
            CurrentEnv = envSpawn.GetChild(index).GetComponent<Enviroment>();
        }
        CurrentEnv.gameObject.SetActive(true);
        CurrentEnv.SetFog();
        light.intensity = CurrentEnv.lightValue;
    }

    void LoadBuilding()
    {
        if (testBuilding)
        {
            buildings.Add(testBuilding);
        }
        else
        {
            int index = GetNextLevelId();
            Building building = buildingSpawn.GetChild(index).GetComponent<Building>();

            building.SetEnvMaterial(CurrentEnv.GetEnvMaterials());
            building.gameObject.SetActive(true);
            buildings.Add(building);
        }
    }

    int GetNextLevelId()
    {
        List<int> indexes = new List<int>();
        for (int i = 0; i < buildingSpawn.childCount; i++)
        {
            indexes.Add(i);
        }

        // shuffleCount grows by one for each full pass through the children; with 5 children it is
        // 0 for levels 1 to 5 and 1 for levels 6 to 10.
        int shuffleCount = (CurrentLevel - 1) / buildingSpawn.childCount;
        Extentions.ResetRandom();
        for (int i = 0; i < shuffleCount; i++)
        {
            indexes.Shuffle();
        }
        // This picks the level's position within the current pass; with 5 children, level 7 gives
        // 7%5-1=1, and level 5 gives -1, which maps to the last index, 4.
        int id = CurrentLevel % buildingSpawn.childCount - 1 < 0 ? buildingSpawn.childCount - 1 : CurrentLevel % buildingSpawn.childCount - 1;
        return indexes[id];
    }

    public Dictionary<Bullet, int> GetRewards()
    {
        Dictionary<Bullet, int> d = new Dictionary<Bullet, int>();
        // Random.Range with ints excludes its max, so later levels get 2 to 4, 1 to 2 and 0 to 1
        // of bullets 1 to 3, while level 1 always gets 4, 2 and 1.
        d.Add(GameDB.Instance.bullets[1], CurrentLevel == 1 ? 4 : UnityEngine.Random.Range(2, 5));
        d.Add(GameDB.Instance.bullets[2], CurrentLevel == 1 ? 2 : UnityEngine.Random.Range(1, 3));
        d.Add(GameDB.Instance.bullets[3], CurrentLevel == 1 ? 1 : UnityEngine.Random.Range(0, 2));
        return d;
    }

    public Bullet GertRandomBullet()
    {

        // val runs from 0 to 100; index 1 covers 0 to 55 (56 values), index 2 covers 56 to 84 (29
        // values), and index 3 covers 85 to 100 (16 values).
        var val = UnityEngine.Random.Range(0, 101);
        var index = 1;
        if (val > 55 && val < 85)
        {
            index = 2;
        }
        else if (val >= 85)
        {
            index = 3;
        }

        return GameDB.Instance.bullets[index];
    }

    IEnumerator WinCheck()
    {
        bool finished = false;
        yield return new WaitForSeconds(1);
        // The first shooter is chosen from the interactable flag that Init set.
        activePlayer = shoot.interactable ? player : enemy;
        IsPlaying = true;
        IsPhysics = true;
        message.text = activePlayer.GetName() + "的回合";
        if (shoot.interactable)
        {
            audio.PlayOneShot(turnChange);
        }
        Color startColor = shoot.interactable ? yourColor : enemyColor;
        message.color = startColor;
        message.transform.localScale = Vector3.zero;
        message.transform.DOScale(1, 0.3f).OnComplete(() => message.DOColor(new Color(startColor.r, startColor.g, startColor.b, 0), 1f));
        img.DOColor(startColor, .5f).OnComplete(() => img.DOColor(new Color(startColor.r, startColor.g, startColor.b, 0.3f), 1f));

        // The loop polls every half second and ends once every building reports IsDestroyed; an
        // empty list ends after the first wait.
        while (!finished)
        {
            yield return new WaitForSeconds(.5f);
            finished = true;
            foreach (var b in buildings)
            {
                if (!b.IsDestroyed)
                {
                    finished = false;
                    break;
                }
            }
        }
        IsPlaying = false;
        // The bonus goes to activePlayer, whom SwitchTurn last set to whoever was shooting when
        // the final explosion came; integer division means a _maxScore of 100 gives 14.
        activePlayer.AddScore(_maxScore / 7, string.Format("+伤害 {0} 给与最后一击", _maxScore / 7));
        // A tie counts as a player win.
        IsWinner = player.GetScore >= enemy.GetScore;
        var winnerName = IsWinner ? player.GetName() : enemy.GetName();
        winsText.text = winnerName + " 胜利";
        message.text = IsWinner ? "完美胜利" : "失败了";
        Color endColor = IsWinner ? yourColor : enemyColor;
        message.DOPause();
        message.color = endColor;
        message.transform.localScale = Vector3.zero;
        message.transform.DOScale(1.5f, 0.3f).OnComplete(() =>
        {
            message.color = endColor;
            message.transform.DOPause();
            message.DOPause();
        });
        yield return new WaitForSeconds(.7f);
        if (IsWinner)
        {
            audio.PlayOneShot(winSound);
            yield return new WaitForSeconds(.1f);
            confetti.SetActive(IsWinner);
            if (!testBuilding)
            {
                // Progress is saved only for real levels, never while a test building is set.
                PlayerPrefs.SetInt("CurrentLevel", CurrentLevel + 1);
            }
        }
        Time.timeScale = shoot.time;
        yield return new WaitForSeconds(.7f);

        if (IsWinner)
        {
            // The star count is the integer ratio of scores clamped to 1 to 3; 250 against 100
            // gives 2, and an enemy score of 0 or less is treated as 1.
            win.Win(Mathf.Clamp(player.GetScore / (enemy.GetScore <= 0 ? 1 : enemy.GetScore), 1, 3));
        }
        else
        {
            audio.PlayOneShot(loseLose);
            win.Lose();
        }
        // Clearing IsPhysics stops FixedUpdate from stepping the simulation after the result is
        // shown.
        IsPhysics = false;
    }

    public void ShowLoadingScreen()
    {
        loading.SetActive(true);
    }

    public void ReloadScene()
    {
        ShowLoadingScreen();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    void SwitchTurn()
    {
        // The side recorded here is the one whose turn was active when the bomb went off, before
        // the delayed flip.
        activePlayer = shoot.interactable ? player : enemy;
        StartCoroutine(SwitchDelayedTurn());
    }

    IEnumerator SwitchDelayedTurn()
    {
        yield return new WaitForSeconds(.5f);
        // If the level ended during the half-second wait, the turn is left as it is, so no turn
        // banner shows over the result.
        if (!IsPlaying)
        {
            yield break;
        }
        shoot.interactable = !shoot.interactable;
        message.text = (shoot.interactable ? player.GetName() : enemy.GetName()) + "的回合";
        Color startColor = shoot.interactable ? yourColor : enemyColor;
        message.color = startColor;
        message.transform.localScale = Vector3.zero;
        message.transform.DOScale(1, 0.3f).OnComplete(() => message.DOColor(new Color(startColor.r, startColor.g, startColor.b, 0), 1f));
        img.DOColor(startColor, .5f).OnComplete(() => img.DOColor(new Color(startColor.r, startColor.g, startColor.b, 0.3f), 1f));
        if (shoot.interactable)
        {
            audio.PlayOneShot(turnChange);
        }
    }

    void FixedUpdate()
    {
        if (IsPhysics)
        {
            // The simulation moves forward only while IsPhysics is true, which runs from the first
            // turn until the result screen.
            Physics.Simulate(Time.fixedDeltaTime);
        }
    }

    void OnDestroy()
    {
        BombTrigger.Exploded -= SwitchTurn;
    }

    public void HideWin()
    {
        message.gameObject.SetActive(false);
    }

    public void ShowWin()
    {
        message.gameObject.SetActive(true);
    }
}
