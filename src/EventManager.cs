/*
 * Global event hub with two channels. One is a static dictionary from event name to delegate,
 * filled by Subscribe and fired by Trigger, where a name only fires listeners stored with the same
 * signature. The other is a set of C# events: static ones raised from anywhere, and instance ones
 * reached through main, the last EventManager to wake. Awake wipes the dictionary and every static
 * event, so listeners must subscribe again after a new manager wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Holds one combined delegate per name; after every listener is removed the name stays with a
    /// null value.
    /// </summary>
    public static Dictionary<string, System.Delegate> eventDictionary = new();
    public static EventManager main;

    private void Awake()
    {
        main = this;
        // A new scene's manager drops the listeners of the scene that went before it.
        eventDictionary.Clear();
        // Instance events start empty on the new object, so only the static ones need resetting.
        onInputDown = onInputHold = onInputHoldSwipe = onInputTap = onMenuOn = onMenuOff = onPause = onUnPause = null;
        onSaveData = onLevelUp = onLevelExit = onRestart = onCombo = onToolChange = null;
        onInputDir = null;
        onInputUp = null;
    }

    private void Start()
    {
        main = this;
    }

    #region Generics
    /// <summary>
    /// Subscribing an existing name with a different signature makes the cast throw
    /// InvalidCastException. A name left with a null value accepts a new listener, since null plus
    /// a listener is that listener.
    /// </summary>
    public static void Subscribe<T>(string eventName, System.Action<T> listener)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            // Event already exists, add listener to existing event
            eventDictionary[eventName] = (System.Action<T>)eventDelegate + listener;
        }
        else
        {
            // Event doesn't exist, create a new one
            eventDictionary[eventName] = listener;
        }
    }

    public static void Subscribe(string eventName, System.Action listener)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            // Event already exists, add listener to existing event
            eventDictionary[eventName] = (System.Action)eventDelegate + listener;
        }
        else
        {
            // Event doesn't exist, create a new one
            eventDictionary[eventName] = listener;
        }
    }

    /// <summary>
    /// Removing a listener that was never added leaves the stored delegate as it was.
    /// </summary>
    public static void Unsubscribe<T>(string eventName, System.Action<T> listener)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            // Remove listener from event
            eventDictionary[eventName] = (System.Action<T>)eventDelegate - listener;
        }
    }

    public static void Unsubscribe(string eventName, System.Action listener)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            // Remove listener from event
            eventDictionary[eventName] = (System.Action)eventDelegate - listener;
        }
    }

    /// <summary>
    /// Fires only when the stored delegate is an Action&lt;T&gt;. A name subscribed without an
    /// argument or with another type is ignored without error, as is a name nobody subscribed.
    /// </summary>
    public static void Trigger<T>(string eventName, T eventData)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            if (eventDelegate is System.Action<T> typedEventDelegate)
            {
                // Trigger event with data
                typedEventDelegate?.Invoke(eventData);
            }
        }
    }

    /// <summary>
    /// Likewise ignores names registered with an argument.
    /// </summary>
    public static void Trigger(string eventName)
    {
        if (eventDictionary.TryGetValue(eventName, out System.Delegate eventDelegate))
        {
            if (eventDelegate is System.Action typedEventDelegate)
            {
                // Trigger event without data
                typedEventDelegate?.Invoke();
            }
        }
    }
    #endregion

    public event System.Action onUpdatetxt;
    /// <summary>
    /// Static wrappers that go through main throw if no manager has woken yet.
    /// </summary>
    public static void Updatetxt() => main.onUpdatetxt?.Invoke();
    public static event System.Action onInputDown;
    public static void InputDown() => onInputDown?.Invoke();
    public static event System.Action<Vector2> onInputDir;
    public static void InputDir(Vector2 dir) => onInputDir?.Invoke(dir);
    public static event System.Action onInputHold;
    public static void InputHold() => onInputHold?.Invoke();

    public static event System.Action onInputHoldSwipe;
    public static void InputHoldSwipe() => onInputHoldSwipe?.Invoke();

    public static event System.Action<float> onInputUp;
    public static void InputUp(float time) => onInputUp?.Invoke(time);
    public static event System.Action onInputTap;
    public static void InputTap() => onInputTap?.Invoke();
    public static event System.Action onMenuOn;
    public static void MenuOn() => onMenuOn?.Invoke();
    public static event System.Action onMenuOff;
    public static void MenuOff() => onMenuOff?.Invoke();
    public static event System.Action onPause;
    public static void Pause() => onPause?.Invoke();
    public static event System.Action onUnPause;
    public static void UnPause() => onUnPause?.Invoke();
    public static event System.Action onSaveData;
    public static void SaveData() => onSaveData?.Invoke();
    public static event System.Action onLevelUp;
    public static void LevelUp() => onLevelUp?.Invoke();
    public event System.Action onLevelEnter;
    public void LevelEnter() => onLevelEnter?.Invoke();
    public event System.Action onNextLevel;
    public void NextLevel() => onNextLevel?.Invoke();
    public static event System.Action onLevelExit;
    public static void LevelExit() => onLevelExit?.Invoke();
    public static event System.Action onRestart;
    public static void Restart() => onRestart?.Invoke();
    public event System.Action onGameOver;
    /// <summary>
    /// ArcadeController also runs GameOver and GameWin by name through a delayed Invoke, so those
    /// calls depend on these method names.
    /// </summary>
    public void GameOver() => onGameOver?.Invoke();
    public event System.Action onGameWin;
    public void GameWin() => onGameWin?.Invoke();
    public event System.Action<float, string> onCurrency;
    /// <summary>
    /// Default coin event: one unit of basic currency.
    /// </summary>
    public static void Currency() => Currency(1, "basic");
    public static void Currency(float value, string coin)
    {
        main.onCurrency?.Invoke(value, coin);
    }
    public event System.Action<float> onExp;
    /// <summary>
    /// Adds no experience but still makes ArcadeController.SetExp refresh the HUD.
    /// </summary>
    public static void Exp() => Exp(0);
    public static void Exp(float value) { main.onExp?.Invoke(value); }
    public event System.Action<Transform, int> onEnemyDeath;
    /// <summary>
    /// Default enemy death carries no transform and value 1.
    /// </summary>
    public void EnemyDeath() => EnemyDeath(null, 1);
    public void EnemyDeath(Transform enemy, int enemyValue) => onEnemyDeath?.Invoke(enemy, enemyValue);
    public static event System.Action onCombo;
    public static void Combo() => onCombo?.Invoke();
    public static event System.Action onToolChange;
    public static void ToolChange() => onToolChange?.Invoke();
    public event System.Action<float> onPlayerHeal;
    /// <summary>
    /// Default heal amount is 0.
    /// </summary>
    public void PlayerHeal() => PlayerHeal(0);
    public void PlayerHeal(float value) => onPlayerHeal?.Invoke(value);
    public event System.Action onPlayerDamage;
    public void PlayerDamage() => onPlayerDamage?.Invoke();
    public event System.Action onPlayerFall;
    public void PlayerFall() => onPlayerFall?.Invoke();
    public event System.Action onPlayerDeath;
    public void PlayerDeath() => onPlayerDeath?.Invoke();
    public event System.Action<GameObject> onSpawnObj;
    public void SpawnObj(GameObject obj) => onSpawnObj?.Invoke(obj);
    public event System.Action<GameObject> onDespawnObj;
    public void DespawnObj(GameObject obj) => onDespawnObj?.Invoke(obj);
    public event System.Action<GameObject> onBossKill;
    public void BossKill(GameObject obj) => onBossKill?.Invoke(obj);
    public event System.Action<GameObject> onSpawnDamage;
    public void SpawnDamage() => SpawnDamage(null);
    public void SpawnDamage(GameObject  spawnName) => onSpawnDamage?.Invoke(spawnName);
    public event System.Action<GameObject> onSpawnDeath;
    public void SpawnDeath() => SpawnDeath(null);
    public void SpawnDeath(GameObject spawnName) => onSpawnDeath?.Invoke(spawnName);

}
