/*
 * Tests the game by loading scene 0 afresh in each test and reading the text it prints. Start
 * sends the console to _screen, registers GameScene.Build once and saves the wanted level under
 * CurrentLevel before loading, so the new scene starts on that level; it then runs 0.1 s. Sees
 * checks that each given line was printed whole. Result plays a level out with one bomb per turn
 * for the given damages. PlayerPrefs live in one file and the engine's state is static, so each
 * test relies on its own Start to reload the scene and set the level.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class: the engine's state is static. The console is the screen.
public class GameTests
{
    private readonly StringWriter _screen = new StringWriter();
    private GameManager _game;

    private GameManager Start(int level)
    {
        Console.SetOut(_screen);
        // The scene list is static and outlives each test, so Build is added only once.
        if (SceneManager.scenes.Count == 0)
        {
            SceneManager.scenes.Add(GameScene.Build);
        }
        // Saved before loading so the new scene starts on this level, as StartsTheSavedLevel
        // shows.
        PlayerPrefs.SetInt("CurrentLevel", level);
        SceneManager.LoadScene(0);
        GameScene.Run(0.1f);
        return _game = GameManager.Instance;
    }

    private void Sees(params string[] lines)
    {
        // The appended newline makes each line match whole, so "player score: 30" does not match
        // "player score: 300".
        Assert.All(lines, l => Assert.Contains(l + "\n", _screen.ToString()));
    }

    private void Result(params int[] damages)
    {
        // The first second lets the level reach its first turn before any bomb falls.
        GameScene.Run(1);
        foreach (var damage in damages)
        {
            GameScene.Bomb(damage);
            GameScene.Run(0.6f);
        }
        GameScene.RunUntil(() => !_game.IsPhysics);
    }

    [Fact]
    public void StartsTheSavedLevel()
    {
        // Level 5: environment 5 / 3 = 1, and the last of the 5 buildings of the first pass.
        Start(5);
        Assert.Equal("env1", _game.CurrentEnv.gameObject.name);
        Assert.Equal("building4", GameScene.Target.gameObject.name);
        // The target building holds the very array of the current environment's materials.
        Assert.Same(_game.CurrentEnv.GetEnvMaterials(), GameScene.Target.GetComponent<Renderer>().materials);
        Sees("message: 关卡 5", "player score: 300", "enemy score: 300", "topScore score: 300",
            "player name: Player1", "toplevel: 5", "topNextLevel: 6", "♪ start", "loading: hidden");
        GameScene.Run(1);
        Sees("message: " + _game.activePlayer.GetName() + "的回合");
    }

    [Fact]
    public void StarsToUnlock()
    {
        Assert.Equal(new[] { 1, 7, 7, 10 }, new[] { 1, 2, 9, 10 }.Select(l => Start(l).GetNubStarsToUnlock()));
    }

    [Fact]
    public void Rewards()
    {
        Assert.Equal(new[] { 4, 2, 1 }, Start(1).GetRewards().Values);
        var rewards = Start(2).GetRewards();
        var bullets = GameDB.Instance.bullets;
        // Bullet 0 is never a reward; bullets 1 to 3 are the keys, in list order.
        Assert.Equal(bullets.Skip(1), rewards.Keys);
        Assert.InRange(rewards[bullets[1]], 2, 4);
        Assert.InRange(rewards[bullets[2]], 1, 2);
        Assert.InRange(rewards[bullets[3]], 0, 1);
    }

    [Fact]
    public void RandomBulletIsOneOfBullets1To3()
    {
        Start(1);
        Assert.All(Enumerable.Range(0, 200), _ => Assert.Contains(_game.GertRandomBullet(), GameDB.Instance.bullets.Skip(1)));
    }

    [Fact]
    public void PhysicsStepsFromTheFirstTurnToTheResult()
    {
        float before = Physics.simulated;
        Start(1);
        // Loading and the first 0.1 s simulate no physics, while running into the first turn does.
        Assert.Equal(before, Physics.simulated);
        GameScene.Run(1);
        Assert.True(Physics.simulated > before);
        Result(1000);
        before = Physics.simulated;
        GameScene.Run(1);
        // After the result, no more physics steps are simulated.
        Assert.Equal(before, Physics.simulated);
    }

    [Fact]
    public void HidesAndShowsTheBanner()
    {
        Start(1).HideWin();
        _game.ShowWin();
        Sees("message: hidden", "message: shown");
    }

    [Fact]
    public void TurnSwitchCreditsTheShooter()
    {
        Start(1);
        GameScene.Run(1);
        GameScene.Bomb(10);
        GameScene.Run(0.6f);
        // After the first shot and its 0.6 s the shooter is locked; it is freed again 0.6 s after
        // the second shot.
        Assert.False(_game.Shooter.interactable);
        GameScene.Bomb(20);
        // Both scores start at 100 here, so 110 and 120 show the first bomb credited to the player
        // and the second to the enemy.
        Sees("player score: 110", "player add: +伤害 10", "enemy score: 120", "enemy add: +伤害 20", "message: " + _game.activePlayer.GetName() + "的回合");
        GameScene.Run(0.6f);
        Assert.True(_game.Shooter.interactable);
        // Player1's turn followed by the turnChange clip shows twice: at the first turn and when
        // play returns after the enemy's shot.
        Assert.Equal(3, _screen.ToString().Split("Player1的回合\n♪ turnChange").Length);
    }

    [Fact]
    public void WinGivesTheBonusAndStarsAndSavesTheLevel()
    {
        Start(1);
        // 100 + 100 dealt + 100 / 7 for the last blow, against 100: 2 stars.
        Result(1000);
        Assert.True(_game.IsWinner);
        Sees("player add: +伤害 14 给与最后一击", "player score: 214", "winsText: Player1 胜利", "message: 完美胜利", "♪ winSound",
            "confetti: shown", "winPanel: shown\nstar1: shown\nstar2: shown\nstar3: hidden");
        // The switch pending at the result is dropped.
        Assert.Equal(2, _screen.ToString().Split("的回合").Length);
        // A win saves the next level.
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel", 0));
    }

    [Fact]
    public void LossSavesNothing()
    {
        Start(1);
        // The player deals 1. The enemy's 1000 is then capped at the 99 left, plus 14 for the last
        // blow: 100 + 99 + 14 = 213.
        Result(1, 1000);
        Assert.False(_game.IsWinner);
        Sees("enemy score: 213", "message: 失败了", "♪ loseLose", "losePanel: shown");
        // A loss leaves the saved level at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel", 0));
    }

    [Fact]
    public void LoadNextStartsTheSavedLevelWithANewManager()
    {
        var old = Start(1);
        PlayerPrefs.SetInt("CurrentLevel", 2);
        old.LoadNext();
        // Lets the new scene's behaviours wake before the checks.
        GameScene.Run(0.1f);
        // The old manager was destroyed with the old scene, and a destroyed Object compares equal
        // to null.
        Assert.True(old == null);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Sees("message: 关卡 2");
    }
}
