/*
 * Drives the player's motion, life and level components through input, direct calls and contacts,
 * checking exact speeds, timers and stats. The expected starting values are the ones Respawn
 * restores: level 1, speedUp 8, damage 1 and 3 life.
 */
using UnityEngine;
using Xunit;

// The player runs, jumps, lands, takes and heals life, levels up and respawns.
public class PlayerTests : GameTest
{
    [Fact]
    public void RunsJumpsWithinCoyoteTimeCutsTheJumpAndLands()
    {
        var motion = Player.motion;
        Input.SetAxis("Horizontal", 1);
        Input.SetButton("Horizontal", true);
        Host.Step(30);
        // Thirty steps at full right input keep x speed between 1 and 1.2 times speedUp.
        Assert.InRange(motion.rigi.velocity.x, 1, motion.speedUp * 1.2f);
        Input.SetButton("Horizontal", false);

        motion.rigi.velocity = Vector2.zero;
        // A jumptime just past coyoTime blocks the jump. At 0 the next step jumps at full speed,
        // and releasing Jump then cuts y to at most half of it.
        motion.jumptime = motion.coyoTime + 0.1f;
        Input.SetButton("Jump", true);
        Host.Step();
        Assert.Equal(0, motion.rigi.velocity.y);
        motion.jumptime = 0;
        Host.Step();
        Assert.Equal(motion.jump, motion.rigi.velocity.y);
        Input.SetButton("Jump", false);
        Host.Step();
        Assert.InRange(motion.rigi.velocity.y, 0.1f, motion.jump * 0.5f);

        var floor = Game.gameLevel.plats[0];
        // The contact is one unit below the player with an upward normal, which counts as landing:
        // jumptime resets and Land is set.
        Touch(Player, floor, default, new ContactPoint2D(Player.transform.position + Vector3.down, Vector2.up));
        Assert.Equal(0, motion.jumptime);
        Assert.True(motion.anim.GetBool("Land"));
    }

    [Fact]
    public void ASwipeMovesOnceAirTimeIsInSecondsAndANoughtSpeedStaysOne()
    {
        var motion = Player.motion;
        motion.rigi.velocity = Vector2.zero;
        motion.jumptime = 0;
        Input.SetAxis("Horizontal", 0.5f);
        EventManager.InputHoldSwipe();
        Assert.Equal(4, motion.rigi.velocity.x);
        Input.SetAxis("Horizontal", 0);

        motion.rigi.velocity = Vector2.zero;
        // The player is placed high so it stays airborne; after 1 s jumptime is 1 to two decimals,
        // so it counts seconds rather than steps.
        Player.transform.position = new Vector3(0, 40);
        motion.jumptime = 0;
        Run(1);
        Assert.Equal(1, motion.jumptime, 2);

        var still = Make<PlayerMotionControl>();
        still.anim = still.gameObject.AddComponent<Animator>();
        still.bod = still.transform;
        still.gameObject.AddComponent<Rigidbody2D>();
        Host.Step();
        // On a bare motion component, ReStat leaves speedUp at 1, not 0.
        still.ReStat();
        Assert.Equal(1, still.speedUp);
    }

    [Fact]
    public void LifeTakesHitsWithACooldownHealsToTheMaxPushesAndDies()
    {
        var life = Player.life;
        // Back-to-back hits cost only one point because of the hit cooldown; after 1.1 s a third
        // hit lands.
        life.Hurt(1, Vector3.zero);
        life.Hurt(1, Vector3.zero);
        Assert.Equal(2, life.life.x);
        Run(1.1f);
        life.Hurt(1, Vector3.zero);
        Assert.Equal(1, life.life.x);
        // Healing over time gives a point a second.
        life.HealOverTime();
        Run(1.1f);
        Assert.Equal(3, life.life.x);
        // Heal(10) stops at the maximum of 5.
        life.Heal(10);
        Assert.Equal(5, life.life.x);
        Player.motion.rigi.velocity = Vector2.zero;
        life.Push(1, Player.transform.position + Vector3.right);
        // A force acts for one fixed step: (-20, 300) * 0.02.
        Assert.Equal(-0.4f, Player.motion.rigi.velocity.x, 4);
        Assert.Equal(6, Player.motion.rigi.velocity.y, 4);
        life.Kill();
        Assert.Equal(ArcadeController.GameState.Pause, Game.gameState);
        Assert.False(life.enabled);
    }

    [Fact]
    public void ExpFillsALevelAndRespawnResetsThePlayer()
    {
        Player.expNow = 5;
        // 5 of 10 exp fills half. LevelUp to level 2 empties exp and raises the maximum to about
        // 22.19.
        Assert.Equal(0.5f, Player.ExpFill);
        Player.LevelUp();
        Assert.Equal(2, Player.level);
        Assert.Equal(0, Player.expNow);
        Assert.Equal(22.19f, Player.ExpMax, 2);
        // Speed, damage and life are changed first so Respawn's reset shows on each one.
        Player.motion.speedUp = 20;
        Player.shooter.UpdateDamage(3, true, false);
        Player.life.Hurt(2, Vector3.zero);
        Player.Respawn();
        Assert.Equal(1, Player.level);
        Assert.Equal(8, Player.motion.speedUp);
        Assert.Equal(1, Player.shooter.damage);
        Assert.Equal(1, Player.shooter.gunNow.buffData.damage);
        Assert.Equal(3, Player.life.life.x);
    }
}
