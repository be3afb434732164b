/*
 * Runs the level-up shop: each level up opens the popup, plays its theme and draws three power-up
 * offers from opts. One tap on an offer selects it and shows its info, and a second tap on it buys
 * it and spends one combo point. Later rolls in the same shop cost half the coins. When combo
 * drops below 1 the shop closes, turns leftover combo into experience and resumes the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PowerUpOption : PopupClass {

    public static PowerUpOption main;
    public GenericUIDisplay[] optionButtons;
    public GameObject effectTarget;
    IActivable effectTrigger;
    public OptionType[] opts;
    public string theme;
    public bool multi, used;
    public OptionType[] optsNow = new OptionType[3];
    public OptionType optsSelected = new OptionType();
    /// <summary>
    /// Scratch pool shared by every instance; SetOptions clears and refills it on each roll.
    /// </summary>
    static List<OptionType> typesToSet = new List<OptionType>();

    string text;

    public override void Start() {
        base.Start();

        main = this;
        effectTrigger = effectTarget.GetComponent<IActivable>();

        // OnMenu is subscribed before Reroll, so on level up the popup opens first and then the
        // free first roll fills it.
        EventManager.onLevelUp += OnMenu;
        EventManager.onLevelUp += Reroll;
    }

    public override void OnMenu() {
        base.OnMenu();
        AudioPlayer.main.FadeLoopIn(theme, 0.12f);
    }

    public void Reroll() {
        // used stays false until the first roll of a shop, so that roll is free; EndShop clears it
        // again.
        if(used) {
            // With fewer than 2 coins, half would round down to 0, so the reroll is refused.
            if (ArcadeController.manager.coins < 2) {
                AudioPlayer.main.Play("Tap_Wrong");
                return;
            } else {
                ArcadeController.manager.SetCurrency(-(int)(ArcadeController.manager.coins * 0.5f));
                EventManager.Updatetxt();
                AudioPlayer.main.Play("Tap_Good");
            }
        }

        SetOptions();
        used = true;
        
    }

    public void SetOptions() {
        gameObject.SetActive(true);

        typesToSet.Clear();
        foreach (OptionType opt in opts) typesToSet.Add(opt);

        for (int x = 0; x < optsNow.Length; x++) {
            optsNow[x] = typesToSet[UnityEngine.Random.Range(0, typesToSet.Count)];
            // Without multi, each pick leaves the pool, so the offers differ and opts needs at
            // least three entries.
            if (!multi) typesToSet.Remove(optsNow[x]);
        }

        foreach (var opt in optionButtons) {
            opt.gameObject.SetActive(true);
            if(opt.GetComponent<UnityEngine.UI.Button>()) opt.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }

        //SetOptions
        for (int x = 0; x < optionButtons.Length; x++) TypeToDisplay(x, optsNow[x], optionButtons[x].name);

        //Misc
        SetTxt("OptionInfoTxt", "Wha'chu gonna pick Boss?");
        SetTxt("ComboTxt", "X" + ArcadeController.manager.combo.ToString("F1"));
        // The shown price is the charge: half the coins, rounded toward zero, so 7 coins shows -3.
        SetTxt("RerollTxt", $"<sprite name=DogCoin>{-(int)(ArcadeController.manager.coins * 0.5f)}\nReroll");
    }

    void TypeToDisplay(int id, OptionType type, string name) {
        // Underscores in the name become spaces, and a cost of 0 or less reads FREE.
        optionButtons[id].SetImg(type.icon, "OptionIcon");
        optionButtons[id].SetText(type.name.Replace("_", " "), "OptionNameText");
        optionButtons[id].SetText(type.cost > 0 ? string.Format("<sprite name=DogCoin> {0}",type.cost) : "FREE", "OptionCostText");
    }

    public void TriggerOption(Transform option) {

        // The button's sibling index picks its offer, so buttons must sit in optsNow order. The
        // comparison is by reference: a first tap selects and a repeat tap on the same offer tries
        // to buy.
        if (optsSelected != optsNow[option.transform.GetSiblingIndex()]) {
            optsSelected = optsNow[option.transform.GetSiblingIndex()];
            SetTxt("OptionInfoTxt", optsSelected.info);
            ParticleManager.main.Play("OptionPuff", option.position, Vector2.zero);
            AudioPlayer.main.Play("Pop");
        } else  if (ArcadeController.manager.coins >= optsSelected.cost && optsSelected.cost > -1) {

            // With no power-up slots left, only a power-up already held can be bought.
            if (PowerUpManager.PowLimit <= 0 && !PowerUpManager.HasPowUp(optsSelected.powUp)) {
                AudioPlayer.main.Play("Tap_Wrong");
                return;
            }

            option.gameObject.SetActive(false);
            ArcadeController.manager.SetCurrency(-optsSelected.cost);

            ParticleManager.main.Play("OptionPuff", option.position, Vector2.zero);

            PowerUpManager.AddPowUp(optsSelected.powUp);
            // With combo 2.5, buys happen at 2.5 and 1.5, and the one that leaves 0.5 ends the
            // shop.
            ArcadeController.manager.combo--;
            SetTxt("OptionInfoTxt", "Wha'chu gonna pick Boss?");
            SetTxt("ComboTxt", ArcadeController.manager.combo>0 ? "X" + ArcadeController.manager.combo.ToString("F1") : "");
            AudioPlayer.main.Play("Tap_Good");
            EventManager.Updatetxt();

            if (ArcadeController.manager.combo < 1) { EndShop(); }
        }
        else  AudioPlayer.main.Play("Tap_Wrong");
    }
    public void EndShop() {
        used = false;
        EventManager.Trigger("on_ShopOff");
        AudioPlayer.main.FadeLoopOut(theme, 0.12f);

        AudioPlayer.main.FadeLoopIn(ArcadeController.manager.gameLevel.data.loopTheme, 0.12f);
        // Leftover combo becomes experience: with combo 0.5 the bar is set to half of ExpMax.
        ArcadeController.manager.player.expNow = ArcadeController.manager.player.ExpMax*ArcadeController.manager.combo;
        ArcadeController.manager.LevelWave(true);
        ArcadeController.manager.UnPause();

        OffMenu();
    }
}

[System.Serializable]
public class OptionType {
    /// <summary>
    /// Each property below falls back to "?", no icon or cost 0 while powUp is unset.
    /// </summary>
    public PowerUpObj powUp;

    public string name
    { get { return powUp != null ? powUp.nameFx : "?"; } }
    public Sprite icon
    { get { return powUp != null ? powUp.icon : null; } }
    public string info
    { get { return powUp != null ? powUp.TagInfo() : "?"; } }
    public int cost
    { get { return powUp != null ? powUp.cost : 0; } }
}
