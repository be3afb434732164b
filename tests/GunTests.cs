/*
 * Drives the player's shooter through its gun particle systems, charge and cooldown. It covers
 * fire rate, a charged shot via the on_PlayerCharge event, the effect of a damage power-up on
 * particle hits, adding and removing an extra gun, and timed bursts.
 */
using UnityEngine;
using Xunit;

// The player's gun charges and fires, takes upgrades, adds and drops guns; particle hits hurt.
public class GunTests : GameTest
{
    // Shots leave particles that live long enough to be counted.
    static ParticleSystem LongShots()
    {
        var gun = Player.shooter.gunNow;
        // A long particle lifetime keeps every shot alive, so particleCount equals the number of
        // shots fired.
        gun.SetBuff("lifeTime", 50);
        return gun.ps;
    }

    [Fact]
    public void TheGunFiresOncePerCooldownAndAtOnceWhenCharged()
    {
        var shots = LongShots();
        // From zero charge, 2.05 seconds must fire four shots, one per cooldown. A charge event
        // worth a full cooldown fires a fifth at once, and pausing stops further shots.
        Player.shooter.charge = 0;
        Run(2.05f);
        Assert.Equal(4, shots.particleCount);
        Player.shooter.charge = 0;
        EventManager.Trigger("on_PlayerCharge", Player.shooter.cooldown);
        Host.Step();
        Assert.Equal(5, shots.particleCount);
        Game.Pause();
        Run(1);
        Assert.Equal(5, shots.particleCount);
    }

    [Fact]
    public void DamageUpgradesRaiseWhatParticleHitsTake()
    {
        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(5, 0));
        Host.Step();
        // With Damage_Up, one particle hit must bring the enemy to 1 life.
        PowerUpManager.AddPowUp(PowerUpManager.allPowups.Find(p => p.name == "Damage_Up"));
        Player.shooter.gunNow.SendMessage("OnParticleCollision", enemy.gameObject);
        Assert.Equal(1, enemy.GetComponent<LifeControl>().life.x);
    }

    [Fact]
    public void AGunPowerUpAddsItsGunAndTakesItBackWhenRemoved()
    {
        var gun = Player.shooter;
        var extra = PowerUpManager.allPowups.Find(p => p.name == "Extra_Gun");
        PowerUpManager.AddPowUp(extra);
        Assert.Equal(2, gun.guns.Count);
        Assert.Same(Player.transform, gun.guns[1].transform.parent);
        // Removal takes the active entry for Extra_Gun. Afterwards one gun remains and it must be
        // active.
        PowerUpManager.RemovePowUp(PowerUpManager.main.activePowups.Find(p => p.powObj == extra));
        Assert.Single(gun.guns);
        Assert.True(gun.gunNow.gameObject.activeSelf);
    }

    [Fact]
    public void ShootOverTimeFiresShotsInTurn()
    {
        var shots = LongShots();
        var gun = Player.shooter;
        // Disabling the shooter stops its own fire, so only CallShootOverTime(3) adds shots: one
        // at once and the other two within a second.
        gun.enabled = false;
        gun.CallShootOverTime(3);
        Assert.Equal(1, shots.particleCount);
        Run(1);
        Assert.Equal(3, shots.particleCount);
    }
}
