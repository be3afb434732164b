/*
 * Tests the EventManager's string-keyed event bus and the components built on it: the inspector
 * caller and receiver, the TimeManager's PlayerPrefs date cooldowns, a full scene reload through
 * SceneLoader, and AnimatorRandomizer. The reload test first leaves the old scene with pooled
 * enemies, an open shop and an active checkpoint. It then checks that the new scene neither sees
 * nor duplicates them.
 */
using System;
using UnityEngine;
using Xunit;

// Named events, the inspector's event caller and receiver, date cooldowns, scene reload
// and the random animation start.
public class EventTests : GameTest
{
    [Fact]
    public void NamedEventsCarryDataOnlyToTheirOwnType()
    {
        int plain = 0;
        float data = 0;
        // The listener is held in a variable so that Unsubscribe receives the same delegate
        // instance.
        Action listener = () => plain++;
        EventManager.Subscribe("on_Test", listener);
        EventManager.Subscribe<float>("on_Data", value => data = value);
        EventManager.Trigger("on_Test");
        // A float payload reaches the float listener. An int payload, a missing payload and an
        // event with no listeners must all do nothing and must not throw.
        EventManager.Trigger("on_Data", 2f);
        EventManager.Trigger("on_Data", 3);
        EventManager.Trigger("on_Data");
        EventManager.Trigger("on_Nobody");
        Assert.Equal(1, plain);
        Assert.Equal(2, data);
        EventManager.Unsubscribe("on_Test", listener);
        EventManager.Trigger("on_Test");
        Assert.Equal(1, plain);
    }

    [Fact]
    public void TheCallerTriggersAndInvokesByNameAndTheReceiverResponds()
    {
        int pings = 0, exits = 0;
        var receiver = Make<SimpleEventReceiver>();
        receiver.events = new[] { new EventReceiverClass { eventName = "on_Ping", Response = new UnityEngine.Events.UnityEvent() },
            new EventReceiverClass { eventName = "LevelExit", Response = new UnityEngine.Events.UnityEvent() } };
        receiver.events[0].Response.AddListener(() => pings++);
        receiver.events[1].Response.AddListener(() => exits++);
        // The step lets the receiver register its named events before anything is triggered.
        Host.Step();
        var caller = Make<SimpleEventCaller>();
        caller.CallEvent("on_Ping");
        Assert.Equal(1, pings);
        EventManager.LevelExit();
        Assert.Equal(1, exits);
        bool over = false;
        EventManager.main.onGameOver += () => over = true;
        // Invoking "GameOver" by name must reach onGameOver, but only after a frame.
        caller.CallEvent("GameOver");
        Host.Step();
        Assert.True(over);
    }

    [Fact]
    public void DateCooldownsAreKeptInPrefs()
    {
        var clock = Make<TimeManager>();
        // The first check passes and stores a time. A second check within the cooldown fails.
        // Storing DateTime ticks just before now makes it pass again.
        Assert.True(clock.CheckDate("gift", 1, 0));
        Assert.False(clock.CheckDate("gift", 1, 0));
        PlayerPrefs.SetString("gift", (DateTime.Now.Ticks - 1).ToString());
        Assert.True(clock.CheckDate("gift", 1, 0));
        // Arguments 0 and 1 must store a time between 55 seconds and one minute ahead, as ticks in
        // a string.
        clock.SetDate("later", 0, 1);
        Assert.InRange(long.Parse(PlayerPrefs.GetString("later")) - DateTime.Now.Ticks, TimeSpan.FromSeconds(55).Ticks, TimeSpan.FromMinutes(1).Ticks);
    }

    [Fact]
    public void TheSceneReloadsAsAFreshStart()
    {
        var loader = Make<SceneLoader>();
        var checkPoint = Make<CheckPointControl>("CheckPoint");
        checkPoint.mainanim = checkPoint.gameObject.AddComponent<Animator>();
        SpawnManager.Despawn(SpawnManager.main.RespawnObj("Enemy"));
        Game.StoreOpen();
        Host.Step();
        checkPoint.Activate();
        ArcadeController before = Game;
        loader.Reload();
        Host.Step();
        // The old controller is destroyed, so Unity's bool conversion reads false. A new one is
        // running on Intro_Farm.
        Assert.False(before);
        Assert.NotSame(before, Game);
        Assert.Equal("Intro_Farm", Game.gameLevel.name);

        // The old scene's listeners and pooled objects are gone: the shop opens once, its first
        // reroll free, and an enemy is reused.
        Game.coins = 10;
        EventManager.Trigger("ExpGate");
        Assert.Equal(10, Game.coins);
        Assert.Equal(2, Player.level);
        Assert.True(PowerUpOption.main.gameObject.activeSelf);
        // The popup registry must point at the new scene's shop, not the destroyed one.
        Assert.Same(PowerUpOption.main, PopupClass.pops["PowerUpOption"]);
        EventManager.LevelExit();
        // The checkpoint activated before the reload keeps its Active flag through a LevelExit.
        Assert.True(checkPoint.mainanim.GetBool("Active"));
        var enemy = SpawnManager.main.RespawnObj("Enemy");
        SpawnManager.Despawn(enemy);
        Assert.Same(enemy, SpawnManager.main.RespawnObj("Enemy"));
    }

    [Fact]
    public void AnimatorsStartAtRandomPoints()
    {
        var animators = new[] { Make<Animator>(), Make<Animator>() };
        foreach (var animator in animators) animator.gameObject.AddComponent<AnimatorRandomizer>();
        // After one frame, each animator must sit at a normalized time between 0 and 1, and the
        // two must differ.
        Host.Step();
        float first = animators[0].GetCurrentAnimatorStateInfo(0).normalizedTime;
        Assert.InRange(first, 0, 1);
        Assert.NotEqual(first, animators[1].GetCurrentAnimatorStateInfo(0).normalizedTime);
    }
}
