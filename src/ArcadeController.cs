/*
 * Runs one arcade session: it loads level prefabs through SpawnManager, counts a level clock once
 * a second, starts enemy waves, and turns enemy deaths and experience into score, combo and
 * pickups. Event handlers are hooked up in Start. Level changes go from GameWin, a boss kill or
 * Restart into a wipe that ends in NextLevel. Pause and UnPause flip gameState, which LevelTimer
 * and every spawn coroutine check before doing work. LevelWave cancels all invokes and coroutines
 * on this component, so any call to it also ends running spawn routines before it rearms the
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

//ArcadeController = Game Manager for diferents game sections

#region Game Manager
public class ArcadeController : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; WorldControl reaches the session through it.
    /// </summary>
    public static ArcadeController manager;
    public GenericUIDisplay mainDisplay;

    public LevelBGControl bg;

    public GameState gameState;
    public int scoreValue;
    public float coins;
    public int wave = 0;

    public WorldControl gameLevel;
    string nextLevelSet;
    public PlayerControl player;
    public float combo = 1;

    /// <summary>
    /// Seconds counted by LevelTimer in the current level. Waves advance when it passes wave *
    /// waveTime, and LevelTime subtracts it from the total level length for the clock.
    /// </summary>
    public float waveLerp = 0;

    [Range(0.1f, 1000)] public float waveTime = 8f;
    public List<Vector2> spawnPoints = new List<Vector2>();
    public LevelSpawns[] levelWaves => gameLevel.data.levelWaves;
    public string nextLevel => gameLevel.data.nextLevel;
    public LifeControl playerLife => player.life;
    public ShooterControl playerGun => player.shooter;
    public PlayerMotionControl playerMotion => player.motion;
    IEnumerator spawnRoutine;



    public float ExpByTarget() => player.ExpFill / player.ExpMax;
    /// <summary>
    /// Grows slower than the level: at level 8 it is about 4.29 times baseExp.
    /// </summary>
    float ExpByLevel() => player.baseExp * Mathf.Pow(player.level, 0.7f);
    int enemyCount;
    /// <summary>
    /// Multiplier on gained experience, stacked by SetExpGain and reset to 1 by Restart.
    /// </summary>
    float expExtra = 1;
    /// <summary>
    /// Seconds left before the last wave's share runs out: with waveTime 8 and three waves,
    /// waveLerp 10 leaves 14. Once it reaches zero, LevelTimer raises the danger level.
    /// </summary>
    float LevelTime()
    {
        if (levelWaves == null) return 0;
        return waveTime * levelWaves.Length - waveLerp;
    }

    #region StartUps
    private void Awake()
    {
        manager = this;
        // Seeds Unity's random generator from the hash of today's UTC date, so every run started
        // on the same day begins from the same seed.
        UnityEngine.Random.InitState(System.DateTime.UtcNow.Date.GetHashCode());
    }
    void Start()
    {
        // An inspector-set player is kept, otherwise the first PlayerControl in the scene is used;
        // the subscriptions below dereference it.
        player = player == null ? FindFirstObjectByType<PlayerControl>() : player;
        EventManager.Subscribe<float>("on_PlayerHeal", playerLife.Heal);
        EventManager.Subscribe<float>("on_PlayerCharge", playerGun.Charge);
        EventManager.main.onExp += SetExp;
        EventManager.main.onPlayerHeal += Heal;
        EventManager.main.onBossKill += BossKill;
        EventManager.main.onNextLevel += GameWin;
        EventManager.main.onPlayerDeath += GameOver;
        EventManager.main.onEnemyDeath += SetScore;
        EventManager.main.onUpdatetxt += UpdateTxt;
        EventManager.main.onCurrency += SetCurrency;
        EventManager.main.onPlayerDamage += UpdateTxt;

        // An inspector-set level is reloaded by its object name. A first run with no saved Score
        // goes to Intro_Farm, and any later run goes to HUB and raises SkipOff.
        if ((gameLevel != null)) NextLevel(gameLevel.name);
        else
        if (!PlayerPrefs.HasKey("Score")) NextLevel("Intro_Farm");
        else
        {
            NextLevel("HUB");
            EventManager.Trigger("SkipOff");
        }

        InvokeRepeating("LevelTimer", 0, 1f);
        // Starts at wave 1 with one second already counted, the same values NextLevel resets to.
        waveLerp = wave = 1;
        LevelWave();
        UpdateTxt();
    }
    #endregion

    #region Timer Level and Display Txt
    /// <summary>
    /// Counts only while playing in a level with waves. Each tick adds one second while waves
    /// remain. After the last wave, wave sits one past the count and each tick adds that number, so
    /// the clock drains faster. With waveTime 8 and three waves, waves change as waveLerp passes 8,
    /// 16 and 24. Then each tick adds 4, and Danger Up fires with a reset whenever 24 is reached.
    /// The LevelWave call rearms this timer with no delay, so a wave change brings an early extra
    /// tick.
    /// </summary>
    void LevelTimer()
    {
        if (gameState == GameState.Play && levelWaves.Length != 0)
        {
            waveLerp += wave <= levelWaves.Length ? 1 : wave;
            if (levelWaves.Length > 1 && wave <= levelWaves.Length && waveLerp > wave * waveTime)
            {
                wave++;
                LevelWave();
            }
            if (LevelTime() <= 0 && levelWaves.Length != 0)
            {
                waveLerp = 0;
                mainDisplay.SetText("{sidein}{#sideout}<danger>Danger Up", "AlertTxt");
                EnemyControl.SetDanger(1);
            }
            // Minutes and seconds of LevelTime: 75 seconds shows 01:15.
            mainDisplay.SetText((levelWaves.Length != 0) ? string.Format("{0:00}:{1:00}", Mathf.FloorToInt(LevelTime() / 60), Mathf.FloorToInt(LevelTime() % 60)) : "", "TimerTxt");
        }
    }

    public void UpdateTxt()
    {
        // Life shows current over maximum, taken from the x and z of the life vector.
        mainDisplay.SetText(playerLife != null ? "<sprite name=Heart>\n" + playerLife.life.x.ToString("F0") + "/" + playerLife.life.z.ToString("F0") : "error", "LifeTxt");
        mainDisplay.SetText("<sprite name=DogCoin>\n" + coins.ToString("F0"), "CoinsTxt");
        mainDisplay.SetFill("ExpBar", player.ExpFill);
        // Past the exp cap the flame's cutout is ExpMax / expNow, so 150 of 100 gives about 0.67;
        // below the cap it is 1.1.
        mainDisplay.SetMat("ExpFlame", "_CutOut", player.expNow > player.ExpMax ? player.ExpMax / player.expNow : 1.1f);
        // Below the cap this reads like 40/100; at or above it, it shows the multiple, so 150 of
        // 100 reads X1.5.
        mainDisplay.SetText(player.expNow < player.ExpMax ? player.expNow.ToString("F0") + "/" + player.ExpMax.ToString("F0") : "<incr>" + "X" + (player.expNow / player.ExpMax).ToString("F1"), "ExpTxt");
        // Rewrites the timer with its own text, so it only changes when the level has no waves,
        // which blanks it.
        mainDisplay.SetText(levelWaves.Length != 0 ? mainDisplay.GetText("TimerTxt") : "", "TimerTxt");
    }
    #endregion

    #region Player Status
    /// <summary>
    /// EventManager's GameOver method runs by name two seconds later. A tie with the stored Score
    /// is labelled HighScore!, and saving the score is left to Restart.
    /// </summary>
    public void GameOver()
    {
        Pause();
        EventManager.main.Invoke("GameOver", 2f);
        EventManager.Trigger("on_PlayerDeath");
        mainDisplay.SetText((PlayerPrefs.GetInt("Score") > scoreValue ? "Score" : "HighScore!") + "\n" + scoreValue.ToString("F0"), "ScoreTxt");
        // Vertical speed gains 5 and horizontal speed flips, since vx plus -2vx leaves -vx.
        playerMotion.rigi.velocity += Vector2.up * 5 + playerMotion.rigi.velocity.x * Vector2.left * 2;
    }

    public void BossKill(GameObject obj)
    {
        GameWin();
    }

    public void GameWin()
    {
        Pause();
        // Pause rearms LevelTimer through LevelWave(false), so these two calls must come after it
        // to leave nothing running during the exit.
        CancelInvoke();
        StopAllCoroutines();
        StartCoroutine(GameWin(gameLevel.data.nextLevel));
    }

    /// <summary>
    /// Clears the board one visible enemy at a time, with effects and 0.1 s between each, and
    /// returns the exit gate to the pool. If SpawnManager has no next level, it fires GameWin on
    /// the hub and stops there. Otherwise it wipes to the next level and resumes at wave 1.
    /// </summary>
    IEnumerator GameWin(string nextLevel)
    {
        EventManager.LevelExit();
        // Stored for the parameterless NextLevel, which prefers it over the level's own nextLevel
        // and clears it after use.
        nextLevelSet = nextLevel;
        bool next = SpawnManager.main.CheckSpawns(nextLevel);
        foreach (EnemyControl hit in FindObjectsOfType<EnemyControl>())
        {
            // Only on-screen enemies get effects and the 0.1 s delay; the rest are despawned at
            // once.
            if (hit.visible)
            {
                AudioPlayer.main.Play("Fart");
                ParticleManager.main.Play("Blood", hit.transform.position);
                CameraControl.main.StartCoroutine(CameraControl.main.Shake(2, 8));
                yield return new WaitForSeconds(0.1f);
            }
            hit.Despawn();
        }
        GameObject gate = GameObject.Find("ExitGate");
        if (gate != null) SpawnManager.Despawn(gate);

        // With no next level, EventManager's GameWin runs by name after 0.25 s and the session
        // stays paused.
        if (!next) { EventManager.main.Invoke("GameWin", 0.25f); yield break; }
        TransitionManager.main.WipeConfig(0.1f, 2, playerMotion.transform);
        TransitionManager.main.CallBack += NextLevel;
        while (TransitionManager.main.wiping) yield return new WaitForSeconds(0.1f);

        mainDisplay.SetText("", "TimerTxt");
        wave = 1;
        waveLerp = 0;
        UnPause();
        LevelWave();
    }
    #endregion

    #region World Spawn and Level Management
    public void NextLevel()
    {
        // An empty stored target falls back to the loaded level's own nextLevel.
        NextLevel(nextLevelSet != "" ? nextLevelSet : gameLevel.data.nextLevel);
    }

    /// <summary>
    /// Swaps level prefabs. The old one is despawned and the new one is taken from SpawnManager by
    /// name. Music only fades out when the two levels use different loops, while the new loop is
    /// always faded in.
    /// </summary>
    public void NextLevel(string levelToLoad)
    {
        waveLerp = wave = 1;
        nextLevelSet = "";
        player.transform.parent = null;
        CameraControl.main.SetTarget(player.transform);
        if (gameLevel != null) SpawnManager.Despawn(gameLevel?.gameObject);
        // Read before gameLevel is replaced; with no previous level it is empty.
        string loopT = gameLevel == null ? "" : gameLevel.data.loopTheme;

        gameLevel = SpawnManager.main.RespawnObj(levelToLoad).GetComponent<WorldControl>();
        if (gameLevel.data.loopTheme != loopT) AudioPlayer.main.FadeLoopOut(loopT, 0.12f);
        AudioPlayer.main.FadeLoopIn(gameLevel.data.loopTheme, 0.12f);
        EventManager.main.LevelEnter();
        EventManager.Trigger("LevelEnter");
        mainDisplay.OnGroup();
    }
    #endregion

    #region Scores and Spawns
    public void Heal(float value)
    {
        playerLife.Heal(value);
        UpdateTxt();
    }

    public void SetCurrency(float value, string type = "")
    {
        coins += value;
        UpdateTxt();
    }
    /// <summary>
    /// A value under 1 resets the multiplier to 1, anything else stacks on it: 1 then 1 gives 3,
    /// and 0.5 then drops it back to 1.
    /// </summary>
    public void SetExpGain(float value) => expExtra = value < 1 ? 1 : expExtra + value;
    public void SetExp(float value)
    {
        EventManager.Trigger("on_Exp");
        // Experience only counts while playing.
        player.expNow += gameState == GameState.Play ? value * expExtra : 0;
        // The Find check keeps a second ExpGate from appearing while one is still in the scene.
        if (player.expNow >= player.ExpMax && GameObject.Find("ExpGate") == null)
        {
            Spawn("ExpGate", playerMotion.rigi.position + Vector2.up * 1.5f);
            // Amount 3 with random picks gives four pickups at random spawn points, about 1.2 s
            // apart (0.7 s warning plus 0.5 s). Each one is a coin pack with chance 3 in 4.
            StartCoroutine(SpawnOverTime(new string[] { "PickUpCoins", "PickUpCoins", "PickUpCoins", "PickUpHeart" }, 3, 0.5f, false, true, false, false));
        }

        // Combo is the exp fill ratio while playing, never below 1: 250 of 100 gives 2.5, which
        // SetScore rounds up to 3.
        combo = gameState == GameState.Play ? player.expNow / player.ExpMax : combo;
        combo = combo < 1 ? 1 : combo;
        UpdateTxt();
    }

    public void SetScore(Transform obj, int value)
    {
        // Refreshes the count that SpawnOverTime uses to lengthen its waits.
        enemyCount = FindObjectsOfType<EnemyControl>().Length;
        scoreValue += value * Mathf.CeilToInt(combo);
        Drops(obj.position, value);
    }

    public void Drops(Vector2 pos, int amount)
    {
        // The loop bound is drawn again on each pass, so the drop count varies, and an amount of 0
        // drops nothing. The integer Random.Range excludes its upper bound, so the last two names
        // in drops are never picked.
        for (int i = 0; i < UnityEngine.Random.Range(amount * 0.3f, amount); i++)
            SpawnManager.main.RespawnObj(gameLevel.data.drops[UnityEngine.Random.Range(0, gameLevel.data.drops.Count - 2)], null, pos);
    }

    [ContextMenu("LevelUp")]
    public void StoreOpen()
    {
        Pause();
        player.LevelUp();
        StopAllCoroutines();
        EventManager.Trigger("on_LevelUp");
        AudioPlayer.main.Play("CheckPoint");
        EventManager.LevelUp();
        AudioPlayer.main.FadeLoopOut(manager.gameLevel.data.loopTheme, 0.1f);
        foreach (EnemyControl hit in FindObjectsOfType<EnemyControl>()) hit.Despawn();
        LevelWave(false);
    }

    /// <summary>
    /// LevelTimer keeps firing after this through LevelWave(false) but does nothing while gameState
    /// is Pause. Spawn coroutines end because LevelWave stops them all.
    /// </summary>
    public void Pause()
    {
        CancelInvoke();
        gameState = GameState.Pause;
        player.SetEnable(false);
        foreach (EnemyControl hit in FindObjectsOfType<EnemyControl>()) hit.enabled = false;
        foreach (var hit in FindObjectsOfType<ShooterParticle>()) hit.StopShoot();
        CameraControl.main.NewZoom(0.5f);
        CameraControl.main.offset = Vector3.zero;
        EventManager.Pause();
        LevelWave(false);
        UpdateTxt();
    }
    /// <summary>
    /// Does not restart spawning; callers that want waves call LevelWave afterwards, as GameWin
    /// does.
    /// </summary>
    public void UnPause()
    {
        EventManager.UnPause();
        gameState = GameState.Play;
        player.SetEnable(true);
        playerLife.check = true;
        CameraControl.main.PrevZoom();
        if (!IsInvoking("LevelTimer"))
            InvokeRepeating("LevelTimer", 0, 1);
        foreach (EnemyControl hit in FindObjectsOfType<EnemyControl>()) hit.enabled = true;
        UpdateTxt();
    }

    public void Revive() { EventManager.Trigger("CloseGameOver"); }

    /// <summary>
    /// Saves the score only if it beats the stored one and resets coins, score, waves and the exp
    /// multiplier. It despawns every ISpawnable, inactive ones included, then reuses the GameWin
    /// coroutine to wipe into HUB.
    /// </summary>
    public void Restart()
    {
        if (scoreValue > PlayerPrefs.GetInt("Score")) PlayerPrefs.SetInt("Score", scoreValue);
        Debug.Log("Restart");
        coins = waveLerp = scoreValue = 0;
        expExtra = wave = 1;
        CancelInvoke();
        StopAllCoroutines();
        foreach (var hit in FindObjectsOfType<MonoBehaviour>(true).OfType<ISpawnable>()) hit.Despawn();
        EnemyControl.SetDanger(0, true);
        player.Respawn();
        StartCoroutine(GameWin("HUB"));
        EventManager.Restart();
    }
    #endregion

    #region Level Enemy Spawner
    void LevelWave() { LevelWave(true); }
    /// <summary>
    /// Clearing spawnRoutine along with the coroutines lets SpawnRandom start anew. LevelTimer is
    /// always rearmed because CancelInvoke has just removed it. Levels with zero or one wave get no
    /// spawns or alerts.
    /// </summary>
    public void LevelWave(bool activate)
    {
        CancelInvoke();
        spawnRoutine = null;
        StopAllCoroutines();
        if (!IsInvoking("LevelTimer"))
            InvokeRepeating("LevelTimer", 0, 1);
        if (activate && levelWaves.Length > 1)
        {
            Invoke("SpawnRandom", 3);
            SpawnOverTimeLvl();
            // Before the last wave only an alert shows. On the last wave an ExitGate appears at a
            // random spawn point, but only if the level names a next level and no gate exists yet.
            if (wave < levelWaves.Length)
                mainDisplay.SetText("{sidein}{#sideout}<danger>Wave " + (wave).ToString(), "AlertTxt");
            else
            if (nextLevel != "" && wave == levelWaves.Length && GameObject.Find("ExitGate") == null)
            {
                mainDisplay.SetText("{sidein}{#sideout}<danger>" + $"Gate Open!", "AlertTxt");
                Spawn("ExitGate", spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)]);
            }
        }
    }

    [ContextMenu("Set Spawns")]
    public void SetSpawnPos()
    {
        // One point per platform, 2 units above its EdgePoint; WorldControl.SetUp calls this after
        // rebuilding its platform list.
        spawnPoints.Clear();
        for (int i = 0; i < gameLevel.plats.Count; i++) spawnPoints.Add(gameLevel.plats[i].EdgePoint() + Vector2.up * 2);
    }
    public void Spawn(string spawn, Vector2 pos)
    {
        // Spawns go under the level's enemies transform, or get no parent when no level is loaded.
        SpawnManager.main.RespawnObj(spawn, gameLevel?.enemies, pos);
    }

    /// <summary>
    /// Per-level settings kept on each WorldControl; SetUp copies waveTime into the controller.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        [Range(0.1f, 1000)] public int waveTime;
        public LevelTheme theme;
        public string nextLevel;
        public string loopTheme;
        public LevelSpawns[] levelWaves = new LevelSpawns[0];
        public List<string> drops = new List<string>();
    }

    /// <summary>
    /// Prefab names for one wave. List 0 feeds SpawnRandom, and the wave number picks the list for
    /// SpawnOverTimeLvl.
    /// </summary>
    [Serializable]
    public class LevelSpawns
    {
        public string[] spawns;
    }

    public enum GameState
    {
        Play,
        Pause
    }

    /// <summary>
    /// Parameterless target for the delayed Invoke in LevelWave.
    /// </summary>
    public void SpawnRandom() { SpawnRandom(1); }
    /// <summary>
    /// Only one random routine runs at a time. The interval is 1 / wave seconds: 1 on wave 1, 0.5
    /// on wave 2. It picks from wave 0's list, limited by the wave number.
    /// </summary>
    public void SpawnRandom(int ammount)
    {
        if (spawnRoutine != null) return;
        // Endless and counting enemies: the routine never finishes by itself and waits 0.2 s
        // longer per enemy in the scene. It ends only when coroutines are stopped.
        spawnRoutine = SpawnOverTime(levelWaves[0].spawns, ammount, 1f / wave, true, true, true, true);
        StartCoroutine(spawnRoutine);
    }

    [Tooltip("Spawns current Level")]
    public void SpawnOverTimeLvl()
    {
        // Wave n uses list n, clamped to the last list. Amount Length - 1 without random picks
        // spawns each entry once in reverse: a list of three gives entries 2, 1, 0, one second
        // apart.
        int waveId = Mathf.Clamp(wave, 0, levelWaves.Length - 1);
        StartCoroutine(SpawnOverTime(levelWaves[waveId].spawns, levelWaves[waveId].spawns.Length - 1, 0.3f, false, false, false));
    }

    /// <summary>
    /// Spawns amount + 1 objects, since the loop runs while amount is zero or more. While paused it
    /// neither spawns nor counts down. Each spawn shows a SpawnPoint particle, waits 0.7 s, then
    /// spawns at that same point. The index comes from the counter or a random pick, clamped by
    /// wave when asked and always by list length.
    /// </summary>
    public IEnumerator SpawnOverTime(string[] spawns, int amount, float time = 0, bool limitByWave = false, bool random = false, bool countEnemy = false, bool endless = false)
    {
        int spawnId = amount;
        while (amount >= 0)
        {
            if (gameState == GameState.Play)
            {
                enemyCount = FindObjectsOfType<EnemyControl>().Length;
                int posId = UnityEngine.Random.Range(0, spawnPoints.Count);
                spawnId = random ? UnityEngine.Random.Range(0, spawns.Length) : spawnId;
                spawnId = limitByWave ? Mathf.Clamp(spawnId, 0, wave - 1) : spawnId;
                spawnId = Mathf.Clamp(spawnId, 0, spawns.Length - 1);
                ParticleManager.main.Play("SpawnPoint", spawnPoints[posId], Vector2.zero);
                yield return new WaitForSeconds(0.7f);
                AudioPlayer.main.Play("Bop");
                Spawn(spawns[spawnId], spawnPoints[posId]);

                // Endless mode pins the counter at 1 so the loop never ends; otherwise the counter
                // also becomes the next index.
                spawnId = amount = endless == true ? 1 : amount - 1;
                UpdateTxt();
            }
            // With countEnemy, five enemies in the scene add 1 s to the wait.
            yield return new WaitForSeconds(countEnemy == true ? time + enemyCount * 0.2f : time);
        }
        spawnRoutine = null;
    }
    #endregion

    #region OnDrawGizmos
    /// <summary>
    /// Editor view of the spawn points as red dots.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        foreach (var hit in spawnPoints) Gizmos.DrawSphere(hit, 0.2f);
    }
    #endregion
}
#endregion
