/*
 * Spawns pickups and touches or enters them with the player to check the life, coins and exp they
 * give and how long drops last. It also checks how a power-up pickup tests and takes its price
 * before granting its power-up. Priced steps once after spawning, then sets the price type, the
 * value and Damage_Up as the power-up.
 */
using UnityEngine;
using Xunit;

// Pickups for life, exp and coins, and power-ups priced in exp, coins, life, items or stats.
public class PickupTests : GameTest
{
    static PickUpPowerUp Priced(PickUpPowerUp.PickType price, int value)
    {
        var pickup = Spawn<PickUpPowerUp>("PickUpPowerUp");
        Host.Step();
        pickup.typePick = price;
        pickup.pickValue = value;
        pickup.powerUp = PowerUpManager.allPowups.Find(p => p.name == "Damage_Up");
        return pickup;
    }

    [Fact]
    public void HeartCoinAndExpPickupsGiveTheirValue()
    {
        // One point is lost first so the heart has room; the heart brings x back to 3 and is
        // deactivated once taken.
        Player.life.Hurt(1, Vector3.zero);
        var heart = Spawn<PickupControl>("PickUpHeart");
        Touch(heart, Player);
        Assert.Equal(3, Player.life.life.x);
        Assert.False(heart.gameObject.activeSelf);
        Touch(Spawn<PickupControl>("PickUpCoins"), Player);
        Assert.Equal("<sprite name=DogCoin>\n1", Hud("CoinsTxt"));
        var exp = Make<PickUpExp>();
        exp.rigi = exp.gameObject.AddComponent<Rigidbody2D>();
        exp.type = PickupControl.pickType.exp;
        exp.value = 2;
        exp.pickTarget = "Player";
        Touch(exp, Player);
        Assert.Equal(4, Player.expNow);
        // A body that is not the player leaves the coin uncollected, so the count stays at 1.
        Touch(Spawn<PickupControl>("PickUpCoins"), Make<Rigidbody2D>());
        Assert.Equal(1, Game.coins);
    }

    [Fact]
    public void DropsScatterAndDespawnAfterHalfAMinute()
    {
        var coin = Spawn<PickupControl>("PickUpCoins");
        // Drops start moving, are still active after 29 s and are gone by 35 s.
        Assert.NotEqual(Vector2.zero, coin.rigi.velocity);
        Run(29);
        Assert.True(coin.gameObject.activeSelf);
        Run(6);
        Assert.False(coin.gameObject.activeSelf);
    }

    [Fact]
    public void APowerUpPickupTakesItsPriceInItsCurrency()
    {
        // 2 coins cannot pay a price of 3; 5 coins pay on entering, leaving 2, and Damage_Up is
        // then held.
        Game.coins = 2;
        var coin = Priced(PickUpPowerUp.PickType.coin, 3);
        Assert.False(coin.CheckPick());
        Game.coins = 5;
        Enter(coin, Player);
        Assert.Equal(2, Game.coins);
        Assert.True(PowerUpManager.HasPowUp(PowerUpManager.allPowups.Find(p => p.name == "Damage_Up")));

        // Paying 2 life takes x from 3 to 1.
        Assert.True(Priced(PickUpPowerUp.PickType.life, 2).CheckPick());
        Assert.Equal(1, Player.life.life.x);

        Player.expNow = 4;
        // An exp price equal to the exp held is accepted and takes all of it, 4 to 0; a price of 5
        // against 4 is refused.
        Assert.False(Priced(PickUpPowerUp.PickType.exp, 5).CheckPick());
        Assert.True(Priced(PickUpPowerUp.PickType.exp, 4).CheckPick());
        Assert.Equal(0, Player.expNow);

        // Priced in power-ups held: two are held.
        PowerUpObj oldest = PowerUpManager.main.activePowups[0].powObj;
        // With two held, a price of 3 is refused with one Tap_Wrong sound. A price of 2 succeeds
        // and the oldest held power-up is gone. With none held, even a price of 0 is refused.
        int wrong = Plays("Tap_Wrong");
        Assert.False(Priced(PickUpPowerUp.PickType.item, 3).CheckPick());
        Assert.Equal(wrong + 1, Plays("Tap_Wrong"));
        Assert.True(Priced(PickUpPowerUp.PickType.item, 2).CheckPick());
        Assert.False(PowerUpManager.HasPowUp(oldest));
        PowerUpManager.main.UnLoadAll();
        Assert.False(Priced(PickUpPowerUp.PickType.item, 0).CheckPick());
    }

    [Fact]
    public void AStatPickupMakesRoomForAStatPowerUp()
    {
        PowerUpObj damage = PowerUpManager.allPowups.Find(p => p.name == "Damage_Up");
        PowerUpManager.main.statPowups = new System.Collections.Generic.List<PowerUpObj> { damage };
        // Four blank power-ups are added and the pickup's power-up is set to the one held at index
        // 4. After the pick five are still held, and Damage_Up, the only stat power-up, is among
        // them.
        for (int i = 0; i < 4; i++) PowerUpManager.AddPowUp(ScriptableObject.CreateInstance<PowerUpObj>());
        // A combo above the number of stat power-ups still picks one.
        Game.combo = 3;
        var stat = Priced(PickUpPowerUp.PickType.stat, 0);
        stat.powerUp = PowerUpManager.main.activePowups[4].powObj;
        Assert.True(stat.CheckPick());
        Assert.Equal(5, PowerUpManager.main.activePowups.Count);
        Assert.True(PowerUpManager.HasPowUp(damage));
    }

    [Fact]
    public void EndTypesShuffleOrHideUntilTheNextLevel()
    {
        var shuffle = Priced(PickUpPowerUp.PickType.basic, 0);
        shuffle.endType = PickUpPowerUp.EndType.shuffle;
        // A shuffle pickup stays active and still has a power-up after picking. An off pickup,
        // given no power-up beforehand, hides until LevelEnter, which shows it again with a
        // power-up.
        Assert.True(shuffle.CheckPick());
        Assert.True(shuffle.gameObject.activeSelf);
        Assert.NotNull(shuffle.powerUp);

        var off = Make<PickUpPowerUp>("Shelf");
        off.rigi = off.gameObject.AddComponent<Rigidbody2D>();
        off.icon = off.gameObject.AddComponent<SpriteRenderer>();
        off.endType = PickUpPowerUp.EndType.off;
        Host.Step();
        Assert.True(off.CheckPick());
        Assert.False(off.gameObject.activeSelf);
        EventManager.main.LevelEnter();
        Assert.True(off.gameObject.activeSelf);
        Assert.NotNull(off.powerUp);
    }
}
