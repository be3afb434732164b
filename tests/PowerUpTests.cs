/*
 * Checks the power-up manager's held slots, upgrades, limit, selling and event hookups, and runs
 * each named effect once through EffectTrigger. Fire builds a throwaway power-up with one sure
 * effect, copies it with NewPowerUp and triggers the copy, so nothing is held. Hold adds a
 * power-up whose effects always pass their chance. Each test starts with Heart_Drop held, so held
 * counts begin at one and stats begin at the player's base values.
 */
using UnityEngine;
using Xunit;

// Power-ups held, upgraded, sold, charged by events, and every effect EffectTrigger runs.
public class PowerUpTests : GameTest
{
    static PowerUpObj Power(string name) => PowerUpManager.allPowups.Find(p => p.name == name);
    static PowerUpManager Manager => PowerUpManager.main;

    // Runs one effect of a new power-up named name; the power-up is not held.
    static EventEffect Fire(string effect, float power = 1, string name = "Test", string vfx = "Gun2")
    {
        var obj = ScriptableObject.CreateInstance<PowerUpObj>();
        obj.name = name;
        obj.vfx = vfx;
        obj.cost = 4;
        obj.effectTypes[0] = new EventEffect { effect = effect, power = power, chance = 1, chargeType = "", triggerType = "" };
        // The copy's effect is triggered and returned, so a test can trigger it again or read its
        // useNow.
        EventEffect fired = obj.NewPowerUp().effectTypes[0];
        PowerUpManager.EffectTrigger(fired);
        return fired;
    }

    // Holds a new power-up with these effects, sure to fire, on the events they name.
    static PowerUpObj Hold(params EventEffect[] effects)
    {
        var obj = ScriptableObject.CreateInstance<PowerUpObj>();
        obj.vfx = "Gun2";
        foreach (var effect in effects)
        {
            effect.chance = 1;
            // ??= keeps any charge and trigger names the caller gave and turns null into an empty
            // name.
            effect.chargeType ??= "";
            effect.triggerType ??= "";
        }
        obj.effectTypes = effects;
        PowerUpManager.AddPowUp(obj);
        return obj;
    }

    [Fact]
    public void PowerUpsAreAddedUpgradedLimitedAndRemoved()
    {
        Assert.True(PowerUpManager.HasPowUp(Power("Heart_Drop")));
        Assert.True(PowerUpManager.AddPowUp(Power("Gun_Charge")));
        Assert.Equal(2, Manager.activePowups.Count);
        Assert.Equal("Jumping charges the gun\n<b>Gun_Charge</b>", Manager.extraDisplay.GetText("InfoTxt"));
        // Adding a held power-up again upgrades it instead of taking a slot: power becomes 2,
        // chance becomes 1.15, and the info text says UPGRADE!
        Assert.True(PowerUpManager.AddPowUp(Power("Gun_Charge")));
        EventEffect upgraded = Manager.activePowups[1].effectTypes[0];
        Assert.Equal(2, upgraded.power);
        Assert.Equal(1.15f, upgraded.chance, 3);
        Assert.Equal("Gun_Charge\nUPGRADE!", Manager.extraDisplay.GetText("InfoTxt"));
        for (int i = 0; i < 3; i++) Assert.True(PowerUpManager.AddPowUp(ScriptableObject.CreateInstance<PowerUpObj>()));
        // Heart_Drop, Gun_Charge and three blanks make five held and PowLimit 0, so Damage_Up is
        // refused with No Space!
        Assert.Equal(0, PowerUpManager.PowLimit);
        Assert.False(PowerUpManager.AddPowUp(Power("Damage_Up")));
        Assert.Equal("No Space!", Manager.extraDisplay.GetText("InfoTxt"));
        // Removing slot 0 drops Heart_Drop; four remain, and display 4, the slot now empty, is
        // hidden.
        PowerUpManager.RemovePowUp(0);
        Assert.False(PowerUpManager.HasPowUp(Power("Heart_Drop")));
        Assert.Equal(4, Manager.activePowups.Count);
        Assert.False(Manager.displays[4].gameObject.activeSelf);
    }

    [Fact]
    public void APausedSlotPopsAndSellsForHalfTheCostItemValueRaised()
    {
        PowerUpManager.EffectTrigger(new EventEffect { effect = "ItemValue", power = 2, chance = 1, powUp = Manager.activePowups[0] });
        Game.Pause();
        Transform slot = Manager.displays[0].transform;
        // ItemValue 2 is applied to the held Heart_Drop. While paused, its slot grows when shown,
        // it sells for 3 coins, and the held list ends empty.
        Manager.ShowInfo(slot);
        Assert.True(slot.localScale.x > 1);
        Assert.Equal("<sprite name=DogCoin> 3", Manager.extraDisplay.GetText("SellTxt"));
        Manager.Sell();
        Assert.Equal(3, Game.coins);
        Assert.Empty(Manager.activePowups);
    }

    [Fact]
    public void AChargedPowerUpDropsHeartsOnTime()
    {
        // Heart_Drop charges over time and has dropped a PickUpHeart by 6.2 s.
        Run(6.2f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PickUpLife>(), p => p.name == "PickUpHeart");
    }

    [Fact]
    public void EventsFirePowerUpsThatConsumeOrDepleteTheirUsesAndAreRemovedOnce()
    {
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        // The shooter is disabled and its charge zeroed first, so the charge seen after
        // on_PlayerJump comes from Gun_Charge alone.
        Player.shooter.enabled = false;
        Player.shooter.charge = 0;
        EventManager.Trigger("on_PlayerJump");
        Assert.Equal(Player.shooter.cooldown, Player.shooter.charge);

        Game.coins = 1;
        // Consume with timeUse 2: each on_Pay doubles the coins, 1 to 2 to 4, and after the second
        // use the power-up is removed.
        var consumed = Hold(new EventEffect { effect = "CoinMult", power = 2, use = EventEffect.Usage.Consume, timeUse = 2, triggerType = "Pay" });
        EventManager.Trigger("on_Pay");
        EventManager.Trigger("on_Pay");
        Assert.Equal(4, Game.coins);
        Assert.False(PowerUpManager.HasPowUp(consumed));

        // Deplete with chargeType Tick: the first tick only charges, so coins stay at 4. The
        // second tick fires, taking coins from 4 to 8, and the power-up is removed.
        var depleted = Hold(new EventEffect { effect = "CoinMult", power = 2, use = EventEffect.Usage.Deplete, timeUse = 2, chargeType = "Tick" });
        EventManager.Trigger("on_Tick");
        Assert.Equal(4, Game.coins);
        EventManager.Trigger("on_Tick");
        Assert.Equal(8, Game.coins);
        Assert.False(PowerUpManager.HasPowUp(depleted));

        // A used-up power-up gives back the one gun it added.
        Player.shooter.AddGun("Gun2");
        // The Sub effect runs when the power-up is added, raising the guns from 2 to 3. on_Break
        // fires ChanceBreak, the power-up is removed, and its UnSub effect takes one gun back.
        var used = Hold(new EventEffect { effect = "ChanceBreak", triggerType = "Break" },
            new EventEffect { effect = "AddGun", use = EventEffect.Usage.Sub }, new EventEffect { effect = "RemoveGun", use = EventEffect.Usage.UnSub });
        Assert.Equal(3, Player.shooter.guns.Count);
        EventManager.Trigger("on_Break");
        Assert.False(PowerUpManager.HasPowUp(used));
        Assert.Equal(2, Player.shooter.guns.Count);
    }

    [Fact]
    public void LifeEffectsHurtHealAndProtectThePlayer()
    {
        var life = Player.life;
        // Starting from 3 life, PlayerHurt and PlayerHeal each move x by one.
        Fire("PlayerHurt");
        Assert.Equal(2, life.life.x);
        Fire("PlayerHeal");
        Assert.Equal(3, life.life.x);
        Fire("PlayerMaxHealth", 2);
        Assert.Equal(new Vector3(4, 3, 7), life.life);
        Fire("PlayerSetHealth", 5);
        Assert.Equal(5, life.life.z);
        life.life.x = 1;
        // FullHealth 3 at 1 life heals to 4.
        EventEffect full = Fire("FullHealth", 3);
        Assert.Equal(4, life.life.x);
        // Above 1 life it neither heals nor spends a use.
        full.use = EventEffect.Usage.Consume;
        PowerUpManager.EffectTrigger(full);
        Assert.Equal(4, life.life.x);
        Assert.Equal(1, full.useNow);
        // MaxHealthUp 1 raises x by one and sets z to 6, up from the 5 that PlayerSetHealth left.
        Fire("MaxHealthUp", 1);
        Assert.Equal(new Vector3(5, 3, 6), life.life);
        Run(1.1f);
        // The wait clears the hit cooldown. PlayerDamageOff 2 then blocks a hit at once, but 2.1 s
        // later hits land again.
        Fire("PlayerDamageOff", 2);
        life.Hurt(1, Vector3.zero);
        Assert.Equal(5, life.life.x);
        Run(2.1f);
        life.Hurt(1, Vector3.zero);
        Assert.Equal(4, life.life.x);
    }

    [Fact]
    public void ReviveCancelsTheGameOverAndRestoresThePlayer()
    {
        bool over = false;
        EventManager.main.onGameOver += () => over = true;
        Player.life.Kill();
        // Revive right after Kill keeps the game-over event from firing and returns the game to
        // Play with 3 life.
        Fire("PlayerRevive");
        Run(3.2f);
        Assert.False(over);
        Assert.Equal(3, Player.life.life.x);
        Assert.Equal(ArcadeController.GameState.Play, Game.gameState);
    }

    [Fact]
    public void GunEffectsChangeDamageCooldownBulletsAndGuns()
    {
        var gun = Player.shooter;
        // Add is applied before multiply on base damage 1: (1 + 2) * 2 = 6, on both the shooter
        // and the current gun. Cooldown likewise ends at 0.8.
        Fire("PlayerDamageAdd", 2);
        Fire("PlayerDamageMult", 2);
        Assert.Equal(6, gun.damage);
        Assert.Equal(6, gun.gunNow.buffData.damage);
        Fire("PlayerCooldownAdd", 0.1f);
        Fire("PlayerCooldownMult", 2);
        Assert.Equal(0.8f, gun.cooldown, 3);
        Assert.Equal(0.8f, gun.gunNow.buffData.cooldown, 3);
        Fire("DamageUp", 1);
        Assert.Equal(7, gun.damage);
        Fire("CooldownUp", 0.3f);
        Assert.Equal(0.25f, gun.cooldown, 3);
        Fire("BulletSpeed", 1);
        Fire("BulletLife", 1);
        Fire("BulletMax", 1);
        Fire("BulletOrbit", 1);
        Assert.Equal(new[] { 12f, 3, 3, 2 }, new[] { gun.gunNow.buffData.speed, gun.gunNow.buffData.lifeTime, gun.gunNow.buffData.maxCount, gun.gunNow.buffData.orbit });
        gun.charge = 0;
        Fire("ShootOverTime", 2);
        Assert.Equal(-0.5f, gun.charge, 3);
        // Guns go from 1 to 2 to 3, then back to 2 after RemoveGun; ResetGuns leaves one.
        Fire("AddGun");
        Fire("AddGun");
        Assert.Equal(3, gun.guns.Count);
        Fire("RemoveGun");
        Assert.Equal(2, gun.guns.Count);
        Fire("ResetGuns");
        Assert.Single(gun.guns);
        // Only the product of damage, speed, lifetime and both counts is checked, so GunMutation 2
        // must double that product as a whole.
        float before = gun.gunNow.buffData.damage * gun.gunNow.buffData.speed * gun.gunNow.buffData.lifeTime * gun.gunNow.buffData.minCount * gun.gunNow.buffData.maxCount;
        Fire("GunMutation", 2);
        Assert.Equal(before * 2, gun.gunNow.buffData.damage * gun.gunNow.buffData.speed * gun.gunNow.buffData.lifeTime * gun.gunNow.buffData.minCount * gun.gunNow.buffData.maxCount, 3);
    }

    [Fact]
    public void MotionEconomyAndOtherEffects()
    {
        var motion = Player.motion;
        // SpeedUp 2 on the base speed of 8 gives 10.
        Fire("SpeedUp", 2);
        Fire("JumpUp", 3);
        Fire("SlowerFall", 1);
        Fire("FasterFall", 3);
        Assert.Equal(new[] { 10f, 15, 4 }, new[] { motion.speedUp, motion.jump, motion.gravity });
        Game.coins = 10;
        // The 10 coins end at 5. One more exp then brings expNow to 21, and after ExpUp 0.5 the
        // same single exp adds one, to 22.
        Fire("CoinMult", 2);
        Fire("CoinToExp", 4);
        Assert.Equal(5, Game.coins);
        Game.SetExp(1);
        Assert.Equal(21, Player.expNow);
        Fire("ExpUp", 0.5f);
        Game.SetExp(1);
        Assert.Equal(22, Player.expNow);
        // Heart_Drop is removed first, so RandomPowerUp's pick is the only held power-up.
        PowerUpManager.RemovePowUp(0);
        Fire("RandomPowerUp");
        Assert.Single(Manager.activePowups);
        Fire("PlayerParticle", vfx: "Hearts");
        // The particle system is found by the vfx name and is placed at the player's x.
        var hearts = GameObject.Find("Hearts").GetComponent<ParticleSystem>();
        Assert.True(hearts.isPlaying);
        Assert.Equal(Player.transform.position.x, hearts.transform.position.x);
    }

    [Fact]
    public void ResetTriggerAndJumpEffectsAndTheLeechComponent()
    {
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        // The second Gun_Charge upgrades the first, so slot 1 has power 2; Reset brings it back to
        // 1.
        var next = Manager.activePowups[1];
        next.effectTypes[0].effect = "Reset";
        PowerUpManager.EffectTrigger(next.effectTypes[0]);
        Assert.Equal(1, next.effectTypes[0].power);
        // Trigger fires the next slot, whose PlayerJump at chance 1 jumps.
        var first = Manager.activePowups[0];
        first.effectTypes[0].effect = "Trigger";
        next.effectTypes[0].effect = "PlayerJump";
        Player.motion.rigi.velocity = Vector2.zero;
        Player.motion.jumptime = 0;
        PowerUpManager.EffectTrigger(first.effectTypes[0]);
        Assert.Equal(Player.motion.jump, Player.motion.rigi.velocity.y);

        // With the LifeLeech component, touching the enemy after a hit takes the player from 2
        // back to 3 and leaves the enemy at 2.
        Fire("ComponentPlayer", 1, "LifeLeech");
        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(3, 0));
        Host.Step();
        Player.life.Hurt(1, Vector3.zero);
        Touch(Player, enemy);
        Assert.Equal(3, Player.life.life.x);
        Assert.Equal(2, enemy.GetComponent<LifeControl>().life.x);
    }
}
