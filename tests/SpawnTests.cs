/*
 * Checks the spawn manager's pool of despawned objects and the two spawners that draw from it.
 * Coins counts the active objects named PickUpCoins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The pool, and the spawners.
public class SpawnTests : GameTest
{
    static int Coins() => UnityEngine.Object.FindObjectsOfType<PickupControl>().Count(p => p.name == "PickUpCoins");

    [Fact]
    public void TheyPoolDespawnedObjectsForReuse()
    {
        var coin = SpawnManager.main.RespawnObj("PickUpCoins");
        SpawnManager.Despawn(coin);
        Assert.False(coin.activeSelf);
        Assert.True(SpawnManager.main.CheckSpawned("PickUpCoins"));
        // Despawn deactivates and pools the coin. RespawnObj hands back that same object at the
        // given position and parent and leaves nothing pooled, while SpawnObj adds a second coin.
        // Unknown names give false and null.
        var again = SpawnManager.main.RespawnObj("PickUpCoins", Game.gameLevel.enemies, new Vector3(2, 3));
        Assert.Same(coin, again);
        Assert.True(again.activeSelf);
        Assert.Equal(new Vector3(2, 3), again.transform.position);
        Assert.Same(Game.gameLevel.enemies, again.transform.parent);
        Assert.False(SpawnManager.main.CheckSpawned("PickUpCoins"));
        SpawnManager.SpawnObj("PickUpCoins", null, Vector3.zero);
        Assert.Equal(2, Coins());
        Assert.True(SpawnManager.main.CheckSpawns("Enemy"));
        Assert.False(SpawnManager.main.CheckSpawns("Dragon"));
        Assert.Null(SpawnManager.main.RespawnObj("Dragon"));
    }

    [Fact]
    public void ASpawnerBurstsAndSpawnsOverTimeOnlyInPlay()
    {
        var spawner = Make<SpawnerControl>("Spawner");
        spawner.transform.position = new Vector3(5, 0);
        spawner.spawnNames = new[] { "PickUpCoins" };
        // A burst of 2 plus one quick spawn make 3. Nothing spawns over time while paused; after
        // unpausing, two more come within 3 s.
        spawner.BurstSpawn(2);
        spawner.QuickSpawn();
        Assert.Equal(3, Coins());
        Game.Pause();
        spawner.StartCoroutine(spawner.SpawnOverTime(spawner.spawnNames, new[] { Vector2.zero }, 2, 0.5f, false, false, false));
        Run(2);
        Assert.Equal(3, Coins());
        Game.UnPause();
        Run(3);
        Assert.Equal(5, Coins());
    }

    [Fact]
    public void AWorldSpawnerStartsWhenSeen()
    {
        var spawner = new GameObject("WorldSpawner");
        spawner.transform.position = new Vector3(500, 0);
        spawner.AddComponent<SpriteRenderer>();
        var control = spawner.AddComponent<SpawnerWorldControl>();
        control.spawnNames = new[] { "PickUpCoins" };
        control.spawnPoints = new[] { Vector2.up };
        control.amount = 2;
        control.time = 5;
        // At x 500 the world spawner spawns nothing. Moved to the camera, it spawns its 2 and
        // stops by 1.5 s later. After LevelExit it adds none over 6 s, which is past its time of
        // 5.
        Run(2);
        Assert.Equal(0, Coins());
        spawner.transform.position = CameraControl.main.transform.position;
        Run(4);
        Assert.Equal(2, Coins());
        Run(1.5f);
        Assert.False(control.spawning);
        EventManager.LevelExit();
        Run(6);
        Assert.Equal(2, Coins());
    }
}
