using UnityEngine;
using Xunit;

// Job 7: power-ups held, upgraded, sold, charged by events, and every effect EffectTrigger runs.
public class PowerUpTests : GameTest
{
    static PowerUpObj Power(string name) => PowerUpManager.allPowups.Find(p => p.name == name);
    static PowerUpManager Manager => PowerUpManager.main;

    // Runs one effect of a new power-up named name; the power-up is not held.
    static EventEffect Fire(string effect, float power = 1, string name = "Test")
    {
        var obj = ScriptableObject.CreateInstance<PowerUpObj>();
        obj.name = name;
        obj.vfx = "Gun2";
        obj.cost = 4;
        obj.effectTypes[0] = new EventEffect { effect = effect, power = power, chance = 1, chargeType = "", triggerType = "" };
        EventEffect fired = obj.NewPowerUp().effectTypes[0];
        PowerUpManager.EffectTrigger(fired);
        return fired;
    }

    [Fact]
    public void PowerUpsAreAddedUpgradedLimitedAndRemoved()
    {
        Assert.True(PowerUpManager.HasPowUp(Power("Heart_Drop")));
        Assert.True(PowerUpManager.AddPowUp(Power("Gun_Charge")));
        Assert.Equal(2, Manager.activePowups.Count);
        Assert.Equal("Jumping charges the gun\n<b>Gun_Charge</b>", Manager.extraDisplay.GetText("InfoTxt"));
        Assert.True(PowerUpManager.AddPowUp(Power("Gun_Charge")));
        EventEffect upgraded = Manager.activePowups[1].effectTypes[0];
        Assert.Equal(2, upgraded.power);
        Assert.Equal(1.15f, upgraded.chance, 3);
        Assert.Equal("Gun_Charge\nUPGRADE!", Manager.extraDisplay.GetText("InfoTxt"));
        for (int i = 0; i < 3; i++) Assert.True(PowerUpManager.AddPowUp(ScriptableObject.CreateInstance<PowerUpObj>()));
        Assert.Equal(0, PowerUpManager.PowLimit);
        Assert.False(PowerUpManager.AddPowUp(Power("Damage_Up")));
        Assert.Equal("No Space!", Manager.extraDisplay.GetText("InfoTxt"));
        PowerUpManager.RemovePowUp(0);
        Assert.False(PowerUpManager.HasPowUp(Power("Heart_Drop")));
        Assert.Equal(4, Manager.activePowups.Count);
        Assert.False(Manager.displays[4].gameObject.activeSelf);
    }

    [Fact]
    public void APausedSlotIsSelectedThenSoldForHalfItsCost()
    {
        Game.Pause();
        Manager.ShowInfo(Manager.displays[0].transform);
        Assert.Equal("<sprite name=DogCoin> 2", Manager.extraDisplay.GetText("SellTxt"));
        Manager.Sell();
        Assert.Equal(1.5f, Game.coins);
        Assert.Empty(Manager.activePowups);
    }

    [Fact]
    public void AChargedPowerUpDropsHeartsOnTime()
    {
        Run(6.2f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PickUpLife>(), p => p.name == "PickUpHeart");
    }

    [Fact]
    public void ATriggeredPowerUpFiresOnItsEventAndConsumeSpendsUses()
    {
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        Player.shooter.enabled = false;
        Player.shooter.charge = 0;
        EventManager.Trigger("on_PlayerJump");
        Assert.Equal(Player.shooter.cooldown, Player.shooter.charge);

        var consumed = new EventEffect { effect = "CoinMult", power = 2, chance = 1, use = EventEffect.Usage.Consume, timeUse = 2 };
        var obj = ScriptableObject.CreateInstance<PowerUpObj>();
        obj.effectTypes[0] = consumed;
        obj.effectTypes[0].triggerType = "Pay";
        PowerUpManager.AddPowUp(obj);
        Game.coins = 1;
        EventManager.Trigger("on_Pay");
        EventManager.Trigger("on_Pay");
        Assert.Equal(4, Game.coins);
        Assert.False(PowerUpManager.HasPowUp(obj));
    }

    [Fact]
    public void LifeEffectsHurtHealAndProtectThePlayer()
    {
        var life = Player.life;
        Fire("PlayerHurt");
        Assert.Equal(2, life.life.x);
        Fire("PlayerHeal");
        Assert.Equal(3, life.life.x);
        Fire("PlayerMaxHealth", 2);
        Assert.Equal(new Vector3(4, 3, 7), life.life);
        Fire("PlayerSetHealth", 5);
        Assert.Equal(5, life.life.z);
        life.life.x = 1;
        Fire("FullHealth", 3);
        Assert.Equal(4, life.life.x);
        Fire("MaxHealthUp", 1);
        Assert.Equal(new Vector3(5, 3, 6), life.life);
        Run(1.1f);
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
        Fire("GunCharge");
        Assert.Equal(gun.cooldown, gun.charge);
        Fire("ShootOverTime", 2);
        Assert.Equal(gun.cooldown - gun.cooldown * 2, gun.charge, 3);
        Fire("AddGun");
        Fire("AddGun");
        Assert.Equal(3, gun.guns.Count);
        Fire("RemoveGun");
        Assert.Equal(2, gun.guns.Count);
        Fire("ResetGuns");
        Assert.Single(gun.guns);
        float before = gun.gunNow.buffData.damage * gun.gunNow.buffData.speed * gun.gunNow.buffData.lifeTime * gun.gunNow.buffData.minCount * gun.gunNow.buffData.maxCount;
        Fire("GunMutation", 2);
        Assert.Equal(before * 2, gun.gunNow.buffData.damage * gun.gunNow.buffData.speed * gun.gunNow.buffData.lifeTime * gun.gunNow.buffData.minCount * gun.gunNow.buffData.maxCount, 3);
    }

    [Fact]
    public void MotionEconomyAndOtherEffects()
    {
        var motion = Player.motion;
        Fire("SpeedUp", 2);
        Fire("JumpUp", 3);
        Fire("SlowerFall", 1);
        Fire("FasterFall", 3);
        Assert.Equal(new[] { 10f, 15, 4 }, new[] { motion.speedUp, motion.jump, motion.gravity });
        Game.coins = 10;
        Fire("CoinMult", 2);
        Fire("CoinToExp", 4);
        Assert.Equal(5, Game.coins);
        Game.SetExp(1);
        Assert.Equal(21, Player.expNow);
        Fire("ExpUp", 0.5f);
        Game.SetExp(1);
        Assert.Equal(22, Player.expNow);
        Assert.Equal(8, Fire("ItemValue", 2).powUp.cost);
        PowerUpManager.RemovePowUp(0);
        Fire("RandomPowerUp");
        Assert.Single(Manager.activePowups);
        EventEffect chance = Fire("ChanceBreak");
        Assert.Equal(0, chance.useNow);
        Fire("PlayerParticle");
        Fire("DropHearts", 1);
        Run(1.5f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PickUpLife>(), p => p.name == "PickUpHeart");
    }

    [Fact]
    public void TriggerAndResetEffectsAndTheLeechComponent()
    {
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        PowerUpManager.AddPowUp(Power("Gun_Charge"));
        Player.shooter.charge = 0;
        var first = Manager.activePowups[0];
        first.effectTypes[0].effect = "Trigger";
        PowerUpManager.EffectTrigger(first.effectTypes[0]);
        Assert.Equal(Player.shooter.cooldown, Player.shooter.charge);
        var charged = Manager.activePowups[1];
        charged.effectTypes[0].effect = "Reset";
        PowerUpManager.EffectTrigger(charged.effectTypes[0]);
        Assert.Equal(1, charged.effectTypes[0].power);

        Fire("ComponentPlayer", 1, "LifeLeech");
        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(3, 0));
        Host.Step();
        Player.life.Hurt(1, Vector3.zero);
        Touch(Player, enemy);
        Assert.Equal(3, Player.life.life.x);
        Assert.Equal(2, enemy.GetComponent<LifeControl>().life.x);
    }
}
