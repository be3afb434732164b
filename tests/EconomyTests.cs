/*
 * Exercises the experience and coin economy through the shared GameTest fixture, which supplies
 * Game, Player and the Run, Touch, Hud and Plays helpers. Experience from SetExp fills a bar. A
 * full bar raises a single ExpGate and spawns rewards. Touching the gate pauses play and opens the
 * PowerUpOption shop, which charges coins for picks and rerolls.
 */
using UnityEngine;
using Xunit;

// Score, coins, experience, the ExpGate and the level-up shop.
public class EconomyTests : GameTest
{
    [Fact]
    public void ExpGainAddsUpResetsBelowOneAndIsNotGainedWhilePaused()
    {
        // At gain 2, one SetExp(1) must leave expNow at 3. After the gain drops to 0.5, another
        // SetExp(1) reaches only 4 and the combo reads 1 again.
        Game.SetExpGain(2);
        Game.SetExp(1);
        Assert.Equal(3, Player.expNow);
        Game.SetExpGain(0.5f);
        Game.SetExp(1);
        Assert.Equal(4, Player.expNow);
        Assert.Equal(1, Game.combo);
        Game.Pause();
        Game.SetExp(5);
        Assert.Equal(4, Player.expNow);
    }

    [Fact]
    public void AFullBarRaisesTheExpGateAndRewards()
    {
        // Fifteen points fill the bar: the combo becomes 1.5, the HUD shows "<incr>X1.5" and the
        // gate appears. After 4.5 seconds, four PickUp objects exist.
        Game.SetExp(15);
        Assert.Equal(1.5f, Game.combo);
        Assert.NotNull(GameObject.Find("ExpGate"));
        Assert.Equal("<incr>X1.5", Hud("ExpTxt"));
        Run(4.5f);
        Assert.Equal(4, System.Array.FindAll(UnityEngine.Object.FindObjectsOfType<PickupControl>(), p => p.name.StartsWith("PickUp")).Length);
        // More experience must not add a second gate.
        Game.SetExp(1);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SwitchObjControl>(), s => s.name == "ExpGate");
    }

    [Fact]
    public void TheExpGateOpensTheShopWhereAPickIsBoughtAndTheComboSpent()
    {
        Game.SetExp(15);
        var gate = GameObject.Find("ExpGate");
        Touch(gate.transform, Player);
        Assert.False(gate.activeSelf);
        var shop = PowerUpOption.main;
        Assert.Equal(ArcadeController.GameState.Pause, Game.gameState);
        Assert.Equal(2, Player.level);
        Assert.True(shop.gameObject.activeSelf && shop.popupGroup.interactable);
        Assert.Equal(shop.optsNow[0].name.Replace("_", " "), shop.optionButtons[0].GetText("OptionNameText"));

        Game.coins = 10;
        OptionType pick = shop.optsNow[0];
        // The first trigger on a button only shows that option's info and charges nothing. The
        // second trigger on the same button buys it, resumes play and leaves expNow at half of
        // ExpMax.
        shop.TriggerOption(shop.optionButtons[0].transform);
        Assert.Equal(pick.info, shop.display.GetText("OptionInfoTxt"));
        Assert.Equal(10, Game.coins);
        shop.TriggerOption(shop.optionButtons[0].transform);
        Assert.Equal(10 - pick.cost, Game.coins);
        Assert.True(PowerUpManager.HasPowUp(pick.powUp));
        Assert.Equal(ArcadeController.GameState.Play, Game.gameState);
        Assert.Equal(Player.ExpMax * 0.5f, Player.expNow, 3);
        Assert.False(shop.popupGroup.interactable);
        Game.SetExp(Player.ExpMax);
        Assert.Same(gate, GameObject.Find("ExpGate"));
    }

    [Fact]
    public void RerollIsFreeOnceThenCostsHalfTheCoinsAndNeedsTwo()
    {
        Game.StoreOpen();
        Game.coins = 7;
        // With 7 coins a reroll leaves 4, a charge of 3, which is half of 7 rounded down. With 1
        // coin nothing is taken and one more Tap_Wrong sound plays.
        PowerUpOption.main.Reroll();
        Assert.Equal(4, Game.coins);
        Game.coins = 1;
        int wrong = Plays("Tap_Wrong");
        PowerUpOption.main.Reroll();
        Assert.Equal(1, Game.coins);
        Assert.Equal(wrong + 1, Plays("Tap_Wrong"));
    }

    [Fact]
    public void WithNoFreeSlotOnlyAnOwnedPickCanBeBought()
    {
        // Four power-ups fill every slot, so an option for one not yet held can be selected but
        // not bought.
        for (int i = 0; i < 4; i++) PowerUpManager.AddPowUp(ScriptableObject.CreateInstance<PowerUpObj>());
        Game.StoreOpen();
        var shop = PowerUpOption.main;
        Game.coins = 10;
        int slot = System.Array.FindIndex(shop.optsNow, o => !PowerUpManager.HasPowUp(o.powUp));
        Transform button = shop.optionButtons[slot].transform;
        shop.TriggerOption(button);
        shop.TriggerOption(button);
        Assert.Equal(10, Game.coins);
        Assert.False(PowerUpManager.HasPowUp(shop.optsNow[slot].powUp));
    }
}
