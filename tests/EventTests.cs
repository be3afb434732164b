using System;
using UnityEngine;
using Xunit;

// Jobs 22 to 25: named events, the inspector's event caller and receiver, date cooldowns, scene reload
// and the random animation start.
public class EventTests : GameTest
{
    [Fact]
    public void NamedEventsCarryDataOnlyToTheirOwnType()
    {
        int plain = 0;
        float data = 0;
        Action listener = () => plain++;
        EventManager.Subscribe("on_Test", listener);
        EventManager.Subscribe<float>("on_Data", value => data = value);
        EventManager.Trigger("on_Test");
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
        Host.Step();
        var caller = Make<SimpleEventCaller>();
        caller.CallEvent("on_Ping");
        Assert.Equal(1, pings);
        EventManager.LevelExit();
        Assert.Equal(1, exits);
        bool over = false;
        EventManager.main.onGameOver += () => over = true;
        caller.CallEvent("GameOver");
        Host.Step();
        Assert.True(over);
    }

    [Fact]
    public void DateCooldownsAreKeptInPrefs()
    {
        var clock = Make<TimeManager>();
        Assert.Same(clock, TimeManager.main);
        Assert.True(clock.CheckDate("gift", 1, 0));
        Assert.False(clock.CheckDate("gift", 1, 0));
        PlayerPrefs.SetString("gift", (DateTime.Now.Ticks - 1).ToString());
        Assert.True(clock.CheckDate("gift", 1, 0));
        clock.SetDate("later", 0, 1);
        Assert.InRange(long.Parse(PlayerPrefs.GetString("later")) - DateTime.Now.Ticks, TimeSpan.FromSeconds(55).Ticks, TimeSpan.FromMinutes(1).Ticks);
    }

    [Fact]
    public void TheSceneReloads()
    {
        var loader = Make<SceneLoader>();
        Host.Step();
        ArcadeController before = Game;
        loader.Reload();
        Host.Step();
        Assert.False(before);
        Assert.NotSame(before, Game);
        Assert.Equal("Intro_Farm", Game.gameLevel.name);
    }

    [Fact]
    public void AnAnimatorStartsAtARandomPoint()
    {
        var animator = Make<Animator>();
        animator.gameObject.AddComponent<AnimatorRandomizer>();
        Host.Step();
        Assert.NotEqual(0, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }
}
