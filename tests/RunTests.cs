/*
 * Plays whole runs and reads the HUD texts to check the first level and the countdown with its
 * wave, gate and danger alerts. It also covers pause, game over, saving the best score and moving
 * between levels. Load sets PlayerPrefs before the game loads. Timer parses the timer text as
 * minutes and seconds, and ParseExact throws on any other form.
 */
using System;
using UnityEngine;
using Xunit;

// Starting a run, the timer and waves, pause, game over and clearing a level.
public class RunTests : GameTest
{
    static TimeSpan Timer() => TimeSpan.ParseExact(Hud("TimerTxt"), @"mm\:ss", null);

    [Fact]
    public void AFirstRunStartsTheIntroWithTheHud()
    {
        // With no best score, the run opens Intro_Farm with the HUD at 3/5 life, 0 coins and 0/10
        // exp.
        Run(1);
        Assert.Equal("Intro_Farm", Game.gameLevel.name);
        Assert.Equal("<sprite name=Heart>\n3/5", Hud("LifeTxt"));
        Assert.Equal("<sprite name=DogCoin>\n0", Hud("CoinsTxt"));
        Assert.Equal("0/10", Hud("ExpTxt"));
        Assert.Matches(@"^\d\d:\d\d$", Hud("TimerTxt"));
    }

    [Fact]
    public void AStoredBestScoreStartsInTheHub()
    {
        Load(() => PlayerPrefs.SetInt("Score", 40));
        Assert.Equal("HUB", Game.gameLevel.name);
    }

    [Fact]
    public void TheTimerCountsDownThroughTheWavesToTheGateAndDanger()
    {
        // The times add up: wave 2 and more than two enemies by 9 s, the gate at 17 s, and danger
        // 1 at 24 s.
        TimeSpan start = Timer();
        Run(2);
        Assert.Equal(start - TimeSpan.FromSeconds(2), Timer());
        Run(7);
        Assert.Equal(2, Game.wave);
        Assert.EndsWith("Wave 2", Hud("AlertTxt"));
        Assert.True(Count<EnemyControl>() > 2);
        Run(8);
        Assert.EndsWith("Gate Open!", Hud("AlertTxt"));
        Assert.NotNull(GameObject.Find("ExitGate"));
        Run(7);
        Assert.EndsWith("Danger Up", Hud("AlertTxt"));
        Assert.Equal(1, EnemyControl.danger);
    }

    [Fact]
    public void PauseHoldsTheTimerPlayerEnemiesAndZoomUntilUnpause()
    {
        Run(3);
        // The zoom target is read before pausing, which halves it; unpausing puts back that same
        // value.
        float zoom = CameraControl.main.zoomTarget;
        Game.Pause();
        string timer = Hud("TimerTxt");
        Run(3);
        Assert.Equal(timer, Hud("TimerTxt"));
        Assert.False(Player.motion.enabled);
        Assert.All(UnityEngine.Object.FindObjectsOfType<EnemyControl>(), e => Assert.False(e.enabled));
        Assert.Equal(zoom * 0.5f, CameraControl.main.zoomTarget);
        Game.UnPause();
        Run(2);
        Assert.NotEqual(timer, Hud("TimerTxt"));
        Assert.True(Player.life.enabled);
        Assert.All(UnityEngine.Object.FindObjectsOfType<EnemyControl>(), e => Assert.True(e.enabled));
        Assert.Equal(zoom, CameraControl.main.zoomTarget);
    }

    [Fact]
    public void DeathShowsTheHighScoreAndRestartSavesItAndReturnsToTheHub()
    {
        bool over = false, closed = false;
        EventManager.main.onGameOver += () => over = true;
        EventManager.Subscribe("CloseGameOver", () => closed = true);
        // With no best stored, 30 is a high score. Kill pauses the game, and game-over fires
        // within 2.1 s. Revive closes the screen and Restart saves 30 and clears the score. 4 s
        // later the run is in HUB, in Play, with 3 life.
        Game.scoreValue = 30;
        Player.life.Kill();
        Assert.Equal("HighScore!\n30", Hud("ScoreTxt"));
        Assert.Equal(ArcadeController.GameState.Pause, Game.gameState);
        Run(2.1f);
        Assert.True(over);
        Game.Revive();
        Assert.True(closed);
        Game.Restart();
        Assert.Equal(30, PlayerPrefs.GetInt("Score"));
        Assert.Equal(0, Game.scoreValue);
        Run(4);
        Assert.Equal("HUB", Game.gameLevel.name);
        Assert.Equal(ArcadeController.GameState.Play, Game.gameState);
        Assert.Equal(3, Player.life.life.x);
    }

    [Fact]
    public void ABestAboveTheScoreShowsTheScore()
    {
        Load(() => PlayerPrefs.SetInt("Score", 50));
        // A best of 50 over 30 shows the plain Score text, and Restart keeps 50.
        Game.scoreValue = 30;
        Game.GameOver();
        Assert.Equal("Score\n30", Hud("ScoreTxt"));
        Game.Restart();
        Assert.Equal(50, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void TheExitGateClearsTheLevelShakingTheCameraAndLoadsTheNextAtWaveOne()
    {
        Run(9);
        var enemy = Spawn<EnemyControl>("Enemy", (Vector2)Player.transform.position);
        Host.Step();
        Assert.True(enemy.visible);
        // The camera is stopped first, so any move after touching the gate comes from the shake.
        // Fart plays once and enemies are gone 1 s later. After 5 s more, HUB is loaded at wave 1
        // with no enemies and the wipe finished.
        CameraControl.main.SetStop();
        Vector3 camera = CameraControl.main.transform.position;
        Touch(SpawnManager.main.RespawnObj("ExitGate", Game.gameLevel.enemies).transform, Player);
        Host.Step(4);
        Assert.NotEqual(camera, CameraControl.main.transform.position);
        Assert.Equal(1, Plays("Fart"));
        Run(1);
        Assert.False(enemy.gameObject.activeSelf);
        Run(5);
        Assert.Equal("HUB", Game.gameLevel.name);
        Assert.Equal(1, Game.wave);
        Assert.Equal(0, Count<EnemyControl>());
        Assert.False(TransitionManager.main.wiping);
        Assert.Equal(ArcadeController.GameState.Play, Game.gameState);

        // Entered again, the level starts with no gate and raises it at its last wave.
        Game.GameWin();
        Run(5);
        Assert.Equal("Intro_Farm", Game.gameLevel.name);
        Assert.Null(GameObject.Find("ExitGate"));
        Run(17);
        Assert.EndsWith("Gate Open!", Hud("AlertTxt"));
        Assert.NotNull(GameObject.Find("ExitGate"));
    }

    [Fact]
    public void WithoutANextLevelGameWinIsFired()
    {
        bool won = false;
        EventManager.main.onGameWin += () => won = true;
        // An unknown next level fires onGameWin within 0.5 s and keeps Intro_Farm loaded.
        Game.gameLevel.data.nextLevel = "Nowhere";
        Game.GameWin();
        Run(0.5f);
        Assert.True(won);
        Assert.Equal("Intro_Farm", Game.gameLevel.name);
    }
}
