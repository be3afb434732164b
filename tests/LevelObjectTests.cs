/*
 * Covers interactive level pieces built on bare game objects and driven by Touch, Enter and Run:
 * breakable blocks and switches priced in hits, coins, life, experience, score, power-ups or time,
 * plus platforms, pegs, hazards, checkpoints, bounce pads, carrying lifts and waypoint travellers.
 * Blocks and switches are created by helpers that set their type and value before their set-up
 * runs, so those values take effect. Prices are checked by how much the player has before and
 * after a touch, and whether the object is still active.
 */
using TMPro;
using UnityEngine;
using Xunit;

// Breakable blocks, switches, custom platforms, pegs, hazards, checkpoints, bounce, snap and waypoints.
public class LevelObjectTests : GameTest
{
    static BreakableObjControl Block(BreakableObjControl.BreakType type, int hits)
    {
        var block = Make<BreakableObjControl>("Block");
        block.type = type;
        block.hits = hits;
        // The step runs the block's start-up after type and hits are set.
        Host.Step();
        return block;
    }

    static SwitchObjControl Switch(SwitchObjControl.SwitchType type, int value)
    {
        var button = Make<SwitchObjControl>("Switch");
        button.switchType = type;
        button.value = value;
        // Reset reapplies the switch's state from the new type and value.
        button.Reset();
        return button;
    }

    [Fact]
    public void BlocksBreakAfterTheirHitsOrOnceTheirPriceIsPaid()
    {
        var basic = Block(BreakableObjControl.BreakType.basic, 2);
        // Two hits: the first touch leaves the block, the second breaks it.
        Touch(basic, Player);
        Assert.True(basic.gameObject.activeSelf);
        Touch(basic, Player);
        Assert.False(basic.gameObject.activeSelf);

        var life = Block(BreakableObjControl.BreakType.life, 2);
        // Price 2 in life takes the player from 3 to 1 and breaks at once.
        Touch(life, Player);
        Assert.Equal(1, Player.life.life.x);
        Assert.False(life.gameObject.activeSelf);

        var coin = Block(BreakableObjControl.BreakType.coin, 2);
        // With 1 coin the price of 2 cannot be paid. With 5 coins it is paid, leaving 3.
        Game.coins = 1;
        Touch(coin, Player);
        Assert.True(coin.gameObject.activeSelf);
        Game.coins = 5;
        Touch(coin, Player);
        Assert.Equal(3, Game.coins);
        Assert.False(coin.gameObject.activeSelf);

        var exp = Block(BreakableObjControl.BreakType.exp, 2);
        // Two experience points pay the price exactly, leaving 0.
        Player.expNow = 2;
        Touch(exp, Player);
        Assert.Equal(0, Player.expNow);
        Assert.False(exp.gameObject.activeSelf);

        // Priced in power-ups held: one is held, then two.
        var item = Block(BreakableObjControl.BreakType.item, 2);
        Touch(item, Player);
        Assert.True(item.gameObject.activeSelf);
        PowerUpManager.AddPowUp(ScriptableObject.CreateInstance<PowerUpObj>());
        Touch(item, Player);
        Assert.Single(PowerUpManager.main.activePowups);
        Assert.False(item.gameObject.activeSelf);
        // A price of none still takes one power-up, so with none held the block stays.
        PowerUpManager.main.UnLoadAll();
        var gift = Block(BreakableObjControl.BreakType.item, 0);
        Touch(gift, Player);
        Assert.True(gift.gameObject.activeSelf);

        // After the touch, a timed block with value 3 is still there at 1.5 seconds and gone by
        // 2.5. LevelEnter brings it back.
        var timed = Block(BreakableObjControl.BreakType.timed, 3);
        Touch(timed, Player);
        Run(1.5f);
        Assert.True(timed.gameObject.activeSelf);
        Run(1);
        Assert.False(timed.gameObject.activeSelf);
        EventManager.main.LevelEnter();
        Assert.True(timed.gameObject.activeSelf);
    }

    [Fact]
    public void SwitchesFlipOrTurnOnOncePaid()
    {
        var flip = Switch(SwitchObjControl.SwitchType.flip, 0);
        Touch(flip, Player);
        Assert.True(flip.isOn);
        Touch(flip, Player);
        Assert.False(flip.isOn);

        Game.coins = 3;
        var coin = Switch(SwitchObjControl.SwitchType.coin, 2);
        var price = new GameObject("TextDisplay").AddComponent<TMP_Text>();
        coin.gameObject.AddComponent<GenericUIDisplay>().text = new[] { price };
        EventManager.main.LevelEnter();
        // LevelEnter fills the attached display with the coin sprite tag and the price.
        Assert.Equal("<sprite name=DogCoin>\n2", price.text);
        Touch(coin, Player);
        // Two touches with 3 coins must charge once and leave 1.
        Touch(coin, Player);
        Assert.True(coin.isOn);
        Assert.Equal(1, Game.coins);

        var life = Switch(SwitchObjControl.SwitchType.life, 2);
        // A price of 2 life takes the player from 3 to 1.
        Touch(life, Player);
        Assert.True(life.isOn);
        Assert.Equal(1, Player.life.life.x);
        // Another body with a life pays with its own.
        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(3, 0));
        Host.Step();
        Touch(Switch(SwitchObjControl.SwitchType.life, 2), enemy);
        Assert.Equal(1, enemy.GetComponent<LifeControl>().life.x);
        // The enemy pays from 2 life down to 1; the player's life is untouched.
        Assert.Equal(1, Player.life.life.x);

        Touch(Switch(SwitchObjControl.SwitchType.maxLife, 2), Player);
        // The player's life.z must then read 3.
        Assert.Equal(3, Player.life.life.z);

        Game.scoreValue = 300;
        Touch(Switch(SwitchObjControl.SwitchType.score, 100), Player);
        // A switch with value 100 must take 300 down to 150.
        Assert.Equal(150, Game.scoreValue);

        Game.SetExp(5);
        var exp = Switch(SwitchObjControl.SwitchType.exp, 3);
        Touch(exp, Player);
        // From 5 experience, a price of 3 leaves 2. A second switch priced 3 then cannot be paid
        // and stays off.
        Assert.Equal(2, Player.expNow);
        var dear = Switch(SwitchObjControl.SwitchType.exp, 3);
        Touch(dear, Player);
        Assert.False(dear.isOn);

        Touch(Switch(SwitchObjControl.SwitchType.item, 1), Player);
        // Price 1 with no power-ups held must stay unpaid; price 0 must still leave the switch
        // off.
        Assert.Empty(PowerUpManager.main.activePowups);
        var free = Switch(SwitchObjControl.SwitchType.item, 0);
        Touch(free, Player);
        Assert.False(free.isOn);
    }

    [Fact]
    public void TimedAndHoldSwitchesTurnOffByThemselves()
    {
        var timed = Switch(SwitchObjControl.SwitchType.timed, 2);
        timed.gameObject.AddComponent<BoxCollider2D>();
        // A mask of all layers lets the switch detect the player standing on it.
        timed.objMask = ~0;
        timed.transform.position = Player.transform.position;
        Touch(timed, Player);
        Assert.True(timed.isOn);
        // Entering again restarts the count.
        Run(0.5f);
        Touch(timed, Player);
        // Counting from the second touch, it is on at 0.7 seconds and off by 2.0, which fits a
        // value of 2 seconds.
        Run(0.7f);
        Assert.True(timed.isOn);
        Run(1.3f);
        Assert.False(timed.isOn);

        var hold = Switch(SwitchObjControl.SwitchType.hold, 0);
        // Placed far away, the switch does not overlap the player, so only the explicit exit turns
        // it off.
        hold.transform.position = new Vector3(300, 0);
        hold.gameObject.AddComponent<BoxCollider2D>();
        Touch(hold, Player);
        Assert.True(hold.isOn);
        hold.SendMessage("OnCollisionExit2D", new Collision2D(Player.gameObject));
        Assert.False(hold.isOn);
    }

    [Fact]
    public void CustomPlatformsTurnOnFlipOffAndFlicker()
    {
        var basic = Make<CustomPlatformControl>("Basic");
        Touch(basic, Player);
        // A basic platform turns on when touched.
        Assert.True(basic.active);
        var flip = Make<CustomPlatformControl>("Flip");
        flip.type = CustomPlatformControl.PlatType.Flip;
        flip.value = 1;
        flip.active = true;
        Touch(flip, Player);
        // A flip platform with value 1 that starts active goes off about a second after it is
        // touched.
        Run(1.1f);
        Assert.False(flip.active);
        var flicker = Make<CustomPlatformControl>("Flicker");
        flicker.type = CustomPlatformControl.PlatType.Flicker;
        flicker.value = 1;
        Host.Step();
        // A flicker platform is on after start-up and off a second later. After LevelExit it stays
        // off.
        Assert.True(flicker.active);
        Run(1);
        Assert.False(flicker.active);
        EventManager.LevelExit();
        Run(1);
        Assert.False(flicker.active);
    }

    [Fact]
    public void APegBouncesBodiesComingDownAndBreaksAfterItsHits()
    {
        var peg = new GameObject("Peg");
        peg.AddComponent<Rigidbody2D>();
        var control = peg.AddComponent<PegControl>();
        control.pushForce = 10;
        control.hits = 2;
        control.bounceTime = 0.1f;
        var ball = Make<Rigidbody2D>("Ball");
        Host.Step();
        ball.velocity = new Vector2(0, 5);
        // A ball moving up at 5 keeps its velocity. A falling ball is sent up at 5.
        Touch(control, ball);
        Assert.Equal(5, ball.velocity.y);
        ball.velocity = new Vector2(0, -5);
        Touch(control, ball);
        Assert.Equal(5, ball.velocity.y);
        // The ball already moves up, so this touch changes nothing.
        Touch(control, ball);
        Assert.Equal(5, ball.velocity.y);
        Run(0.2f);
        ball.velocity = new Vector2(0, -5);
        // Once bounceTime has passed, a second downward hit uses up both hits and removes the peg.
        Touch(control, ball);
        Assert.False(peg.activeSelf);
    }

    [Fact]
    public void HazardsHurtFromTheirSideKillAndShoot()
    {
        var spikes = Make<HazardControl>("Spikes");
        spikes.type = HazardControl.HazardType.directional;
        spikes.angleCutoff = 45;
        // With a 45° cutoff, contact from above leaves life at 3 and contact from below costs 1.
        Touch(spikes, Player, Vector2.up);
        Assert.Equal(3, Player.life.life.x);
        Touch(spikes, Player, Vector2.down);
        Assert.Equal(2, Player.life.life.x);

        var pit = Make<HazardControl>("Pit");
        pit.type = HazardControl.HazardType.Kill;
        // The player is moved clear, and the run lets time pass before the pit touch.
        Player.transform.position = new Vector3(40, 40);
        Run(1.1f);
        Touch(pit, Player);
        Run(1.1f);
        // The pit costs one life and, after 1.1 seconds, puts the player back at the level's start
        // point.
        Assert.Equal(1, Player.life.life.x);
        Assert.Equal((Vector3)Game.gameLevel.startpoint, Player.transform.position);
        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(3, 0));
        Host.Step();
        Touch(pit, enemy);
        Assert.False(enemy.gameObject.activeSelf);

        var turret = new GameObject("Turret");
        Spawn<ShooterParticle>("Gun2").transform.parent = turret.transform;
        // The turret's own shooter starts disabled; touching the hazard must aim it at the player
        // and start its gun.
        turret.AddComponent<ShooterControl>().enabled = false;
        turret.AddComponent<HazardControl>().type = HazardControl.HazardType.shooter;
        Host.Step();
        Touch(turret.transform, Player);
        Assert.Same(Player.transform, turret.GetComponent<ShooterControl>().target);
        Assert.True(turret.GetComponentsInChildren<ShooterParticle>()[0].ps.isPlaying);
    }

    [Fact]
    public void OneCheckpointIsActiveAndCatchesAFall()
    {
        var first = Make<CheckPointControl>("First");
        first.mainanim = first.gameObject.AddComponent<Animator>();
        var second = Make<CheckPointControl>("Second");
        second.mainanim = second.gameObject.AddComponent<Animator>();
        second.transform.position = new Vector3(5, 0);
        Host.Step();
        Enter(first, Player);
        // Entering the second checkpoint deactivates the first.
        Enter(second, Player);
        Assert.False(first.mainanim.GetBool("Active"));
        Assert.True(second.mainanim.GetBool("Active"));
        Player.transform.position = new Vector3(0, -50);
        var pit = Make<HazardControl>("Pit");
        pit.type = HazardControl.HazardType.Kill;
        Touch(pit, Player);
        Run(1.1f);
        // After the fall, the player must respawn one unit above the active checkpoint at (5, 0).
        Assert.Equal(new Vector3(5, 1), Player.transform.position);
    }

    [Fact]
    public void BouncePadsPlatformsThatCarryAndWaypoints()
    {
        var pad = Make<BounceEffect>("Pad");
        pad.bounce = 10;
        var body = Make<Rigidbody2D>("Body");
        body.velocity = new Vector2(3, -2);
        Touch(pad, body);
        // A pad with bounce 10 hit at (3, -2) sets y to 10 and x to -10 times the normalized x,
        // reversing the horizontal direction.
        Assert.Equal(new Vector2(-10 * new Vector2(3, -2).normalized.x, 10), body.velocity);

        var lift = Make<PlatformSnap>("Lift");
        Touch(lift, Player);
        // The lift parents the player on contact and unparents on exit.
        Assert.Same(lift.transform, Player.transform.parent);
        lift.SendMessage("OnCollisionExit2D", new Collision2D(Player.gameObject));
        Assert.Null(Player.transform.parent);

        var path = Make<WaypointTool>("Path");
        path.traveler = new GameObject("Traveler");
        path.waypoints = new[] { Vector2.zero, new Vector2(2, 0) };
        path.speed = 4;
        // At speed 4, a quarter second covers 1 of the 2 units. By 0.75 seconds it has gone 2 out
        // and 1 back, so x is near 1.
        Run(0.25f);
        Assert.Equal(1, path.traveler.transform.localPosition.x, 1);
        Run(0.5f);
        Assert.InRange(path.traveler.transform.localPosition.x, 0, 1.5f);
    }
}
