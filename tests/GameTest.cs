using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's statics are shared: tests run one at a time, each from a cleared scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does, on a cleared engine, and fails if a script threw.
public abstract class GameTest : IDisposable
{
    protected static ArcadeController Game => ArcadeController.manager;
    protected static PlayerControl Player => Game.player;

    protected GameTest() => Load();

    // A new run: engine and game statics cleared (as entering play mode does), assets and scene loaded.
    protected static void Load(Action before = null)
    {
        Host.Clear();
        foreach (var type in typeof(ArcadeController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<')))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                object value = f.GetValue(null);
                f.SetValue(null, value is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length)
                    : value is ICollection ? Activator.CreateInstance(value.GetType()) : null);
            }
        GameScene.Setup();
        before?.Invoke();
        SceneManager.LoadScene(GameScene.Name);
        // The game seeds its random draws with today's date; a fixed seed keeps each test's run the same.
        UnityEngine.Random.InitState(1);
        Host.Step();
    }

    public void Dispose() => Assert.Empty(Host.errors);

    protected static void Run(float seconds) => Host.Run(seconds);
    protected static void Touch(Component target, Component other, Vector2 relativeVelocity = default, params ContactPoint2D[] contacts)
        => target.SendMessage("OnCollisionEnter2D", new Collision2D(other.gameObject, relativeVelocity, contacts));
    protected static void Enter(Component target, Component other) => target.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
    protected static T Spawn<T>(string prefab, Vector2 position = default) => SpawnManager.main.RespawnObj(prefab, null, position).GetComponent<T>();
    protected static T Make<T>(string name = "Test") where T : Component => new GameObject(name).AddComponent<T>();
    protected static string Hud(string name) => Game.mainDisplay.GetText(name);
    protected static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;
    protected static int Plays(string sound) => AudioPlayer.main.players[sound].playCount;
}
