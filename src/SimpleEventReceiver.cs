/*
 * Connects named game events to UnityEvent responses set in the inspector. At Start each
 * EventReceiverClass entry subscribes itself, and every later firing of that event invokes its
 * Response. Known names attach to a dedicated EventManager delegate, some on the static class and
 * some on its main instance; any other name goes through EventManager.Subscribe.
 */
using System;
using UnityEngine;

public class SimpleEventReceiver : MonoBehaviour
{
    public EventReceiverClass[] events = new EventReceiverClass[0];

    void Start()
    {
        foreach (EventReceiverClass getEvent in events)
        {
            getEvent.Add();
        }
    }
}

[System.Serializable]
public class EventReceiverClass
{
    public string eventName;
    public UnityEngine.Events.UnityEvent Response;

    public void Add()
    {
        // Names must match exactly, case included; "levelup", for instance, falls to the generic
        // Subscribe instead of onLevelUp.
        switch (eventName)
        {
            default:
                EventManager.Subscribe(eventName, EventCall);
                break;
            case "Updatetxt":
                EventManager.main.onUpdatetxt += EventCall;
                break;
            case "LevelUp":
                EventManager.onLevelUp += EventCall;
                break;
            case "SpawnDamage":
                EventManager.main.onSpawnDamage += EventCall;
                break;
            case "SpawnDeath":
                EventManager.main.onSpawnDeath += EventCall;
                break;
            case "PlayerDamage":
                EventManager.main.onPlayerDamage += EventCall;
                break;
            case "PlayerDeath":
                EventManager.main.onPlayerDeath += EventCall;
                break;
            case "LevelEnter":
                EventManager.main.onLevelEnter += EventCall;
                break;
            case "LevelExit":
                EventManager.onLevelExit += EventCall;
                break;
            case "GameOver":
                EventManager.main.onGameOver += EventCall;
                break;
            case "GameWin":
                EventManager.main.onGameWin += EventCall;
                break;
            case "BossKill":
                EventManager.main.onBossKill += EventCall;
                break;
        }
    }

    /// <summary>
    /// This overload takes the payload of delegates that carry one and drops it, so both delegate
    /// shapes reach the same Response.
    /// </summary>
    void EventCall(object obj)
    {
        EventCall();
    }

    void EventCall()
    {
        Response?.Invoke();
    }
}
