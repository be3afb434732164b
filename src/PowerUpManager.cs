/*
 * Keeps a capped list of held power-ups, each a runtime copy of a PowerUpObj asset, and links
 * their effects to game events. AddPowUp either upgrades a copy that is already held or makes a
 * new one with NewPowerUp, adds it to the list and subscribes it. Subscribe hooks Use and Trigger
 * to "on_" events from EventManager. Use moves each effect's counter and calls Trigger at its
 * threshold, and Trigger runs EffectTrigger for each effect and removes spent power-ups through
 * RemovePowUp. The static main must be set by Awake before any static member is used, and
 * UpdateDisplays keeps the UI slots in step with list order. A hold-to-confirm button and an
 * animator start-time randomizer sit alongside.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using TMPro;
using UnityEngine.UI;

public class PowerUpManager : MonoBehaviour
{
    /// <summary>
    /// Single instance that every static member reads; set in Awake and again in Start.
    /// </summary>
    public static PowerUpManager main;
    public GenericUIDisplay extraDisplay;
    public GenericUIDisplay displaySelect;
    /// <summary>
    /// Cap on held power-ups, set back to 5 in Start and UnLoadAll.
    /// </summary>
    private int powLimit = 5;
    /// <summary>
    /// Assets granted one by one through AddPowUp when Awake runs.
    /// </summary>
    public List<PowerUpObj> powerObjToSet = new List<PowerUpObj>();
    /// <summary>
    /// Pool for AddPowUpStat; its order matters, because a higher max cuts entries from the end.
    /// </summary>
    public List<PowerUpObj> statPowups = new List<PowerUpObj>();
    /// <summary>
    /// List index matches the index in displays; UpdateDisplays writes that index into each entry's
    /// display field.
    /// </summary>
    public List<PowerUpClass> activePowups = new List<PowerUpClass>();
    /// <summary>
    /// Scratch slot used inside AddPowUp only, and null again before it returns.
    /// </summary>
    public PowerUpClass selectedPowUp = new PowerUpClass();
    /// <summary>
    /// UI slots; the first one is the template that UpdateDisplays clones when more slots are
    /// needed.
    /// </summary>
    public List<GenericUIDisplay> displays = new List<GenericUIDisplay>();
    /// <summary>
    /// Every power-up asset found at load, used by the RandomPowerUp effect; being static, it
    /// outlives this component.
    /// </summary>
    public static List<PowerUpObj> allPowups = new List<PowerUpObj>();
    /// <summary>
    /// Free slots left: the fixed cap minus the power-ups held now. Reads main, so it fails before
    /// Awake has set main.
    /// </summary>
    public static int PowLimit => main.powLimit - main.activePowups.Count;

    private static ArcadeController gameManager { get => ArcadeController.manager; }

    [ContextMenu("Load PowUps")]
    void Awake()
    {
        main = this;
        // The static list persists across scene loads, so it is emptied before refilling, and the
        // Contains check skips assets already added.
        allPowups.Clear();

        foreach(PowerUpObj powobj in Resources.LoadAll("PowerUps",typeof(PowerUpObj)))
            if(!allPowups.Contains(powobj))
                allPowups.Add(powobj);

        // These AddPowUp calls go through the static main, set at the top of Awake.
        foreach(PowerUpObj powobj in powerObjToSet)
            AddPowUp(powobj);
    }

    // Start is called before the first frame update
    void Start()
    {
        main = this;
        powLimit = 5;

        // The first display refresh waits 0.1 seconds; TimeCount then runs once a second, starting
        // after one second.
        Invoke("UpdateDisplays", 0.1f);
        InvokeRepeating("TimeCount", 1, 1);

        extraDisplay.SetText("", "InfoTxt");

        EventManager.onUnPause += ResetDisplayItems;
        EventManager.onRestart += UnLoadAll;

        // No slot starts selected, so Sell does nothing useful until ShowInfo picks one.
        displaySelect = null;
    }
    /// <summary>
    /// Same value as PowLimit: remaining free slots, 0 when full.
    /// </summary>
    public static int ActiveOpenSlots()
    {
        return main.powLimit - main.activePowups.Count;
    }
    /// <summary>
    /// Matches by asset reference, so two different assets with the same name count as different
    /// power-ups.
    /// </summary>
    public static bool HasPowUp(PowerUpObj powerUp)
    {
        return main.activePowups.Find(obj => obj.powObj == powerUp) != null;
    }
    /// <summary>
    /// RandomStat passes the current combo as max.
    /// </summary>
    public static bool AddPowUpStat(float max)
    {
        // The pick range shrinks by max, so a higher combo removes the last entries of statPowups.
        // Example: 6 stats with max 2 picks from indices 0 to 3. If max reaches or passes the
        // count, the range collapses to index 0.
        return AddPowUp(main.statPowups[Mathf.FloorToInt(UnityEngine.Random.Range(0, Mathf.Max(main.statPowups.Count - max, 0)))]);
    }
    /// <summary>
    /// Returns true after an upgrade or a new add, and false for a null asset or when no slot is
    /// free; an upgrade needs no free slot.
    /// </summary>
    public static bool AddPowUp(PowerUpObj powerUp)
    {
        if (powerUp == null)
            return false;

        // Null here means the asset is not held yet, which picks the new-copy branch below.
        main.selectedPowUp = main.activePowups.Find(obj => obj.powObj == powerUp);

        if (main.selectedPowUp != null)
        {
            foreach (EventEffect eve in main.selectedPowUp.effectTypes)
            {
                eve.power += 1;
                // Chance grows by 15 percent per upgrade: 0.5 becomes 0.575, and after five
                // upgrades about 1.006, past the 0.9 ceiling of the roll in EffectTrigger.
                eve.chance *= 1.15f;
                // Only the target grows, not useNow, so a Deplete effect gets one more use while
                // its fill ratio drops.
                eve.timeUse += eve.use == EventEffect.Usage.Deplete ? 1 : 0;
                
                // Sub effects fire once when subscribed and again on every upgrade.
                if (eve.use == EventEffect.Usage.Sub)
                    EffectTrigger(eve);
            }

            EventManager.Trigger("on_Upgrade");

            main.extraDisplay?.SetText(main.selectedPowUp.powObj.nameFx+"\nUPGRADE!", "InfoTxt");
            // Pulses the slot icon at the copy's current display index.
            main.selectedPowUp.Jump();
        }
        else
        {
            // Full once the count reaches the cap: with 5 held and powLimit 5, the add is refused.
            if (powerUp == null || main.activePowups.Count >= main.powLimit)
            {
                main.extraDisplay.SetText("No Space!", "InfoTxt");
                return false;
            }

            // The copy holds its own EventEffect objects, so upgrades change the copy and not the
            // asset.
            main.selectedPowUp = powerUp.NewPowerUp();
            
            main.activePowups.Add(main.selectedPowUp);
            // Subscribe draws its fill at display 0, the value NewPowerUp gives; UpdateDisplays
            // below sets the real index and redraws every fill.
            main.selectedPowUp.Subscribe();
            
            main.extraDisplay.SetText(main.selectedPowUp.tagInfo() ?? "", "InfoTxt");
        }

        main.selectedPowUp = null;
        main.UpdateDisplays();
        return true;
    }
    
    /// <summary>
    /// The id is clamped into range: with 3 held, -1 removes index 0 and 9 removes index 2.
    /// </summary>
    public static void RemovePowUp(int id)
    {
        RemovePowUp(main.activePowups[Mathf.Clamp(id,0,main.activePowups.Count - 1)]);
    }
    /// <summary>
    /// Calling this for a power-up not in the list does nothing, so repeated removal of the same
    /// copy is harmless.
    /// </summary>
    public static void RemovePowUp(PowerUpClass powerUp)
    {
        if(main.activePowups.Contains(powerUp))
        {
            main.activePowups.Remove(powerUp);
            // UnSubscribe runs after removal and fires any UnSub effects.
            powerUp.UnSubscribe();

            main.UpdateDisplays();
        }
    }

    /// <summary>
    /// The clicked slot's sibling index under its parent is used as the list index, so slot order
    /// in the hierarchy must match displays and activePowups.
    /// </summary>
    public void ShowInfo(Transform display)
    {
        StartCoroutine(TriggerDisplay(display));

        if(gameManager.gameState == ArcadeController.GameState.Pause)
        {
            // Clicking the selected slot again clears the selection and hides the sell panel.
            if(displaySelect != null && displaySelect.transform == display)
            {
                displaySelect.SetColor(Color.clear,"Select");
                extraDisplay.images[0].gameObject.GetComponent<Animator>().SetBool("Active",false);
                displaySelect = null;
            }
            else
            {
                // Clears every highlight first so only the new selection stays marked.
                ResetDisplayItems();
                displaySelect = displays[display.GetSiblingIndex()];
                displaySelect.SetColor(new Color(0.89f,0.5f,0.17f,1f),"Select");
                extraDisplay.images[0].gameObject.GetComponent<Animator>().SetBool("Active",true);
                
                // The sell price shown is half the held power-up's cost, rounded to a whole number.
                // Example: cost 25 shows 13.
                extraDisplay.SetText(
                    "<sprite name=DogCoin> " +
                    (activePowups[display.GetSiblingIndex()].cost * 0.5f).ToString("F0"),"SellTxt"
                );
            }
        }
        else
        {
            if(display != null)
                extraDisplay?.SetText(activePowups[display.GetSiblingIndex()].tagInfo(),"InfoTxt");
        }
    }

    /// <summary>
    /// Runs on unpause; it clears highlights and the sell panel animation but leaves displaySelect
    /// as it is.
    /// </summary>
    public void ResetDisplayItems()
    {
        foreach(GenericUIDisplay display in displays)
            display.SetColor(Color.clear,"Select");
        
        extraDisplay.images[0].gameObject.GetComponent<Animator>().SetBool("Active",false);
    }

    /// <summary>
    /// Works only while paused and needs a slot chosen through ShowInfo. The slot's position in
    /// displays gives the list index.
    /// </summary>
    public void Sell()
    {
        if(gameManager.gameState == ArcadeController.GameState.Pause)
        {
            AudioPlayer.main.Play("Coins");
            ParticleManager.main.Play("CoinSplash",displaySelect.transform.position,Vector2.zero);
            // The unrounded half is credited: cost 25 adds 12.5 while the panel showed 13. The
            // index is read before removal, because RemovePowUp shifts later entries down.
            gameManager.coins += (activePowups[displays.IndexOf(displaySelect)].cost * 0.5f);
            RemovePowUp(activePowups[displays.IndexOf(displaySelect)]);
            extraDisplay.images[0].gameObject.GetComponent<Animator>().SetBool("Active",false);
            displaySelect = null;
            UpdateDisplays();
            EventManager.Trigger("on_ItemSell");
            EventManager.Updatetxt();
        }
    }

    /// <summary>
    /// Power-ups whose chargeType or triggerType is "Time" react to the once-a-second on_Time
    /// event, which is not sent while paused.
    /// </summary>
    public void TimeCount()
    {
        if(ArcadeController.manager.gameState != ArcadeController.GameState.Pause)
            EventManager.Trigger("on_Time");
    }
    /// <summary>
    /// Subscribe runs SetUp again, so use counters restart from their starting values.
    /// </summary>
    public void LoadAll()
    {
        foreach(PowerUpClass powUp in activePowups)
            powUp.Subscribe();
        
        main.UpdateDisplays();
    }
    /// <summary>
    /// Runs on restart: each power-up is unsubscribed, which fires UnSub effects, then the list is
    /// replaced and the cap restored.
    /// </summary>
    public void UnLoadAll()
    {
        for(int k = 0; k < activePowups.Count;k++)
            activePowups[k].UnSubscribe();
        
        activePowups = new List<PowerUpClass>();
        main.UpdateDisplays();

        powLimit = 5;
    }
    
    /// <summary>
    /// Indices past the last slot are ignored.
    /// </summary>
    public static void UpdateDisplay(int i, float fillSet)
    {
        if(i < main.displays.Count)
            main.displays[i].SetFill("IconFill", fillSet);
    }
    public void TriggerDisplay(int i)
    {
        // The third child of the slot is the icon that gets pulsed.
        StartCoroutine(TriggerDisplay(main.displays[i].transform.GetChild(2)));
    }
    /// <summary>
    /// Static, but the calling instance starts it as a coroutine; a null transform ends it at once.
    /// </summary>
    static IEnumerator TriggerDisplay(Transform obj)
    {
        if(obj == null)
            yield break;

        // The icon starts at five times its size and eases back toward 1 by 10 percent every 0.03
        // seconds. The loop ends once the magnitudes match within float precision.
        obj.transform.localScale = Vector3.one * 5;

        while(!Mathf.Approximately(obj.transform.localScale.magnitude, Vector3.one.magnitude))
        {               
            obj.transform.localScale = Vector3.Lerp(
                obj.transform.localScale, 
                Vector3.one, 
                0.1f
            );
            yield return new WaitForSeconds(0.03f);
        }
    }
    /// <summary>
    /// When more power-ups are held than slots exist, clones of the first slot are added under the
    /// same parent. Only the first activePowups.Count slots are shown.
    /// </summary>
    public void UpdateDisplays()
    {
        if(activePowups.Count > displays.Count)
            for(int j = 0; j < activePowups.Count; j++)
                displays.Add(
                    Instantiate(displays[0], displays[0].transform.parent).GetComponent<GenericUIDisplay>()
                );
        
        if(displays.Count >= activePowups.Count)
            for(int k = 0; k < displays.Count; k++)
                displays[k].gameObject.SetActive(k < activePowups.Count);

        for(int i = 0; i < displays.Count && i < activePowups.Count; i++)
        {
            // Display, Jump and the "Trigger" effect all find the slot or the neighbour through
            // this index.
            activePowups[i].display = i;
            displays[i].name = $"PowUp_{i}";

            displays[i].SetFill("IconFill", activePowups[i].fill);
            displays[i].SetImg(activePowups[i].powObj?.icon,"IconFill");
            displays[i].SetImg(activePowups[i].powObj?.icon,"IconImg");
        }
    }

    /// <summary>
    /// Plays a pop effect every 0.3 seconds while a counter climbs by 0.35 up to max; max 1 gives
    /// pops at 0, 0.35 and 0.7, so three. Then a stat power-up is granted using the combo, not max.
    /// </summary>
    public void CallRandomStat(float max, Vector3 pos)
    {
        StartCoroutine(RandomStat(max,pos));
    }
    IEnumerator RandomStat(float max,Vector3 pos)
    {
        for(float time = 0; time < max; time+=0.35f)
        {
            AudioPlayer.main.Play("Pop");
            ParticleManager.main.Play("RandomItem",pos,Vector2.zero);
            yield return new WaitForSeconds(0.3f);
        }
        AudioPlayer.main.Play("PartyHorn");
        ParticleManager.main.Play("Confetti",pos,Vector2.zero);

        AddPowUpStat(ArcadeController.manager.combo);
    }


    /// <summary>
    /// Rolls first: it returns unless chance is at least a random value in 0 to 0.9, so chance 0.9
    /// or more always passes, and ComponentPlayer skips the roll. An early return also skips the
    /// Consume count at the end. Effect names with no case only play the sound.
    /// </summary>
    public static void EffectTrigger (EventEffect effect)
    {
        Debug.Log("trigg pow "+ effect.effect);

        if(effect.chance < UnityEngine.Random.Range(0f,0.9f) && effect.effect != "ComponentPlayer")
            return;

        AudioPlayer.main.Play(effect.powUp.powObj.sfx);

        switch(effect.effect)
        {
            case "Reset":
                // Restores each runtime effect from the asset's matching effect, by index, and sets
                // useNow to 0.
                if(effect.powUp.powObj != null)
                    for(int k = 0; k < effect.powUp.effectTypes.Length;k++)
                        effect.powUp.effectTypes[k].Reset(effect.powUp.powObj.effectTypes[k]);
            break;
            case "Trigger":
                // Fires the next power-up in list order; the last one in the list chains to
                // nothing.
                if(effect.powUp.display + 1 < main.activePowups.Count)
                    main.activePowups[effect.powUp.display + 1].Trigger();
            break;
            case "PlayerJump":
                // A second roll on top of the first: chance 0.5 passes the first with odds
                // 0.5/0.9, about 0.56, then this one at 0.5, about 0.28 overall.
                if(UnityEngine.Random.Range(0f,1f) < effect.chance)
                    ArcadeController.manager.playerMotion.Jump();
            break;
            case "PlayerDamageAdd":
                ArcadeController.manager.playerGun.UpdateDamage(effect.power,true,false);
            break;
            case "PlayerDamageMult":
                ArcadeController.manager.playerGun.UpdateDamage(effect.power,false,true);
            break;
            case "PlayerCooldownAdd":
                ArcadeController.manager.playerGun.UpdateCooldown(effect.power,true,false);
            break;
            case "PlayerCooldownMult":
                ArcadeController.manager.playerGun.UpdateCooldown(effect.power,false,true);
            break;
            case "PlayerHurt":
                ArcadeController.manager.playerLife.Hurt(effect.power,Vector2.zero);
            break;
            case "PlayerParticle":
                ParticleManager.main.Play(
                    effect.powUp.powObj.vfx,
                    ArcadeController.manager.playerMotion.rigi.position,Vector2.zero
                );
            break;
            case "PlayerHeal":
                ArcadeController.manager.playerLife.Heal(effect.power);
            break;
            case "PlayerRevive":
                // Acts only when life.x is 0 or less. The scheduled calls run at 1, 2.5 and 3
                // seconds, and useNow 0 makes Trigger remove the power-up unless it is a Charge
                // effect.
                if(ArcadeController.manager.playerLife.life.x <= 0)
                {
                    EventManager.main.CancelInvoke("GameOver");
                    ArcadeController.manager.Invoke("UnPause",2.5f);
                    ArcadeController.manager.playerMotion.Invoke("ReStat",1f);
                    ArcadeController.manager.playerLife.Invoke("Reset",1f);
                    ArcadeController.manager.Invoke("LevelWave",3f);
                    
                    effect.useNow = 0;
                }
            break;
            case "PlayerMaxHealth":
                // Raises life.z by power, then Heal(1).
                ArcadeController.manager.playerLife.life.z+= effect.power;
                ArcadeController.manager.playerLife.Heal(1);
            break;
            case "PlayerSetHealth":
                ArcadeController.manager.playerLife.life.z= effect.power;
                ArcadeController.manager.playerLife.Heal(1);
            break;
            case "FullHealth":
                // Heals only when life.x is at most 1; otherwise it returns early, skipping the
                // Consume count.
                if(ArcadeController.manager.playerLife.life.x <= 1)
                    ArcadeController.manager.playerLife.Heal(effect.power);
                else
                    return;
            break;
            case "ChanceBreak":
                // A zero counter makes Trigger remove a non-Charge power-up right after this runs.
                effect.useNow = 0;
            break;
            case "PlayerDamageOff":
                ArcadeController.manager.playerLife.check = false;
                // Cancelling first means a second trigger restarts the timer, so the player
                // becomes vulnerable power seconds after the latest trigger.
                ArcadeController.manager.playerLife.CancelInvoke("Vulnerable");
                ArcadeController.manager.playerLife.Invoke("Vulnerable",effect.power);
            break;
            case "ShootOverTime":
                ArcadeController.manager.playerGun.CallShootOverTime(effect.power);
                // Starts shooting over time and takes cooldown times power from the gun's charge.
                ArcadeController.manager.playerGun.charge -= ArcadeController.manager.playerGun.cooldown * effect.power;
            break;
            case "DropHearts":
                ArcadeController.manager.StartCoroutine(
                    ArcadeController.manager.SpawnOverTime(new string[1]{"PickUpHeart"},(int)effect.power)
                );
            break;
            case "ExpUp":
                ArcadeController.manager.SetExpGain(effect.power);
            break;
            case "CoinToExp":
                // Passes the full coin count to SetExpGain, then divides coins by power: 100 coins
                // with power 4 leaves 25.
                ArcadeController.manager.SetExpGain(ArcadeController.manager.coins);
                ArcadeController.manager.coins/= effect.power;
            break;
            case "CoinMult":
                ArcadeController.manager.coins*= effect.power;
            break;
            case "DamageUp":
                ArcadeController.manager.playerGun.UpdateDamage(effect.power,true,false);
                // Power 4 adds 4 damage and 1 cooldown through the same additive calls.
                ArcadeController.manager.playerGun.UpdateCooldown(effect.power * 0.25f,true,false);
            break;
            case "SpeedUp":
                ArcadeController.manager.playerMotion.speedUp += effect.power;
            break;
            case "JumpUp":
                ArcadeController.manager.playerMotion.jump += effect.power;
            break;
            case "MaxHealthUp":
                ArcadeController.manager.playerLife.life.z += effect.power;
                ArcadeController.manager.playerLife.Heal(1);
            break;
            case "CooldownUp":
                ArcadeController.manager.playerGun.UpdateCooldown(effect.power,true,false);
            break;
            case "SlowerFall":
                ArcadeController.manager.playerMotion.gravity -= effect.power;
            break;
            case "FasterFall":
                ArcadeController.manager.playerMotion.gravity += effect.power;
            break;
            case "BulletSpeed":
                ArcadeController.manager.playerGun.gunNow.SetBuff("speed",effect.power);
            break;
            case "BulletLife":
                ArcadeController.manager.playerGun.gunNow.SetBuff("lifeTime",effect.power);
            break;
            case "BulletMax":
                ArcadeController.manager.playerGun.gunNow.SetBuff("maxCount",effect.power);
            break;
            case "BulletOrbit":
                foreach(ShooterParticle shoot in ArcadeController.manager.playerGun.guns)
                    shoot.SetBuff("orbit",effect.power);
            break;
            case "GunCharge":
                ArcadeController.manager.playerGun.Charge(ArcadeController.manager.playerGun.cooldown);
            break;
            case "AddGun":
                ArcadeController.manager.playerGun.AddGun(effect.powUp.powObj.vfx);
            break;
            case "RemoveGun":
                ArcadeController.manager.playerGun.RemoveGun(effect.powUp.powObj.vfx);
            break;
            case "ResetGuns":
                ArcadeController.manager.playerGun.ResetGuns();
            break;
            case "GunMutation":
                string desString = "damage,speed,lifeTime,minCount,maxCount";
                // Picks one of the five stat names with equal odds.
                desString = desString.Split(",")[UnityEngine.Random.Range(0,desString.Split(",").Length)];
                ArcadeController.manager.playerGun.gunNow.SetBuff(desString,effect.power,true);
            break;
            case "ItemValue":
                // Power is truncated to an int first: power 2.7 doubles the cost, and power below
                // 1 sets it to 0. Sell pays half of the new cost.
                effect.powUp.cost = effect.powUp.cost * (int)effect.power;
            break;
            case "RandomPowerUp":
                // May pick an asset already held, which upgrades it, or fail when no slot is free.
                AddPowUp(allPowups[UnityEngine.Random.Range(0,allPowups.Count)]);
            break;
            case "ComponentPlayer":
                // Each firing adds another PowUpEffectControl to the player.
                ArcadeController.manager.player.gameObject.AddComponent<PowUpEffectControl>().SetUp(effect.powUp);
            break;
        }
        // Consume effects lose one use per firing that gets this far.
        effect.useNow += effect.use == EventEffect.Usage.Consume ? -1 : 0;
    }
}

/// <summary>
/// Asset template; NewPowerUp copies its values into a runtime PowerUpClass, and those copies are
/// what change during play.
/// </summary>
[CreateAssetMenu(fileName = "New_PowerUp", menuName = "PowerUp", order = 11)]
[System.Serializable] 
public class PowerUpObj : ScriptableObject
{
    public string nameFx;
    [TextArea(1,3)]
    public string info;
    public Sprite icon;
    public int cost;
    public EventEffect[] effectTypes = new EventEffect[1];

    public string sfx;
    public string vfx;

    /// <summary>
    /// Fills placeholders in info with the asset's own values. Effect 0 with power 3 and chance
    /// 0.25 turns "power0" into "3" and "chance0" into "25%"; "playerDamage" becomes the gun's
    /// current damage.
    /// </summary>
    public string TagInfo()
    {
        string txtInfo = info + "\n<b>" + nameFx + "</b>";
        
        for(int k = 0; k < effectTypes.Length;k++)
        {
            txtInfo = txtInfo.Replace( $"timeUse{k}", $"{effectTypes[k].timeUse}");
            txtInfo = txtInfo.Replace( $"chance{k}", $"{(effectTypes[k].chance * 100).ToString("F0")}%");
            txtInfo = txtInfo.Replace(  $"power{k}", $"{effectTypes[k].power}");
            txtInfo = txtInfo.Replace(  $"useNow{k}", $"{effectTypes[k].useNow}");
            txtInfo = txtInfo.Replace("playerDamage", $"{ArcadeController.manager.playerGun.damage}" );
        }

        return txtInfo;
    }

    [ContextMenu("EditInfo")]
    public void EditInfo()
    {
        // Removes every angle bracket from info, so rich-text tags lose their markers.
        info = info.Replace("<","").Replace(">","");
    }
    /// <summary>
    /// Builds a TextMeshPro sprite tag from the icon's name.
    /// </summary>
    public string spriteKey()
    {
        return "<sprite name="+icon.name+">";
    }
    /// <summary>
    /// Copies cost and each effect's settings, points each new effect back at the new copy, and
    /// lets SetUp give its counter a starting value.
    /// </summary>
    public PowerUpClass NewPowerUp()
    {
        PowerUpClass newPowUp = new PowerUpClass();
        
        newPowUp.powObj = this;
        newPowUp.display = 0;
        newPowUp.cost = cost;
        newPowUp.fill = 1;
        newPowUp.effectTypes = new EventEffect[effectTypes.Length];

        for(int k = 0; k < effectTypes.Length;k++)
        {
            newPowUp.effectTypes[k] = new EventEffect();

            newPowUp.effectTypes[k].use = effectTypes[k].use;

            newPowUp.effectTypes[k].power = effectTypes[k].power;
            newPowUp.effectTypes[k].chance = effectTypes[k].chance;
            newPowUp.effectTypes[k].timeUse = effectTypes[k].timeUse;

            newPowUp.effectTypes[k].chargeType = effectTypes[k].chargeType;
            newPowUp.effectTypes[k].triggerType = effectTypes[k].triggerType;

            newPowUp.effectTypes[k].effect = effectTypes[k].effect;

            newPowUp.effectTypes[k].powUp = newPowUp;
            newPowUp.effectTypes[k].SetUp();
        }
        return newPowUp;
    }
}
[System.Serializable]
public class EventEffect
{
    [ContextMenu("SetBaseStats")]
    public void SetUp()
    {
        useNow = use == Usage.Charge ? 0 : (
            use == Usage.non || use == Usage.Sub || use == Usage.UnSub ? 1 : timeUse
        );
    }
    [ContextMenu("Reset")]
    public void Reset(EventEffect effect)
    {
        power = effect.power;
        timeUse = effect.timeUse;
        chance = effect.chance;

        useNow = 0;
    }
    /// <summary>
    /// Back-reference to the runtime power-up that owns this effect.
    /// </summary>
    public PowerUpClass powUp;
    public Usage use;

    /// <summary>
    /// Event names without the "on_" prefix; an empty string means no subscription.
    /// </summary>
    public string chargeType;
    public string triggerType;
    /// <summary>
    /// Chooses the case run in PowerUpManager.EffectTrigger.
    /// </summary>
    public string effect;
    
    [Range(0.1f,100f)]
    public float power;
    [Range(0f,1f)]
    public float chance = 0.5f;
    [Range(0f,1000f)]
    public float timeUse;
    /// <summary>
    /// Counter as a share of timeUse: a Charge effect at 4 of 10 gives 0.4.
    /// </summary>
    public float Fill()
    {
        return (useNow)/timeUse;
    }
    /// <summary>
    /// A property, so Unity does not serialize it; its value exists only at runtime and starts from
    /// SetUp.
    /// </summary>
    public float useNow {get;set;}
    /// <summary>
    /// non fires without using anything up; Deplete counts down per Use and fires at 0; Charge
    /// counts up by power and fires at timeUse; Consume loses one per firing; Sub fires on
    /// subscribe and upgrade; UnSub fires on unsubscribe.
    /// </summary>
    public enum Usage
    {
        non,
        Deplete,
        Charge,
        Consume,
        Sub,
        UnSub,
    }
}

/// <summary>
/// Runtime copy of a power-up that the manager holds; its effects keep their own counters.
/// </summary>
public class PowerUpClass
{
    private static PowerUpManager Manager => PowerUpManager.main;
    public PowerUpObj powObj;
    /// <summary>
    /// Fill of the first effect only, as last drawn.
    /// </summary>
    public float fill = 1;
    /// <summary>
    /// Slot index written by UpdateDisplays.
    /// </summary>
    public int display;
    /// <summary>
    /// Copied from the asset; ItemValue can scale it, and selling pays half.
    /// </summary>
    public int cost;
    public EventEffect[] effectTypes = new EventEffect[1];
    
    /// <summary>
    /// Same placeholder filling as the asset's TagInfo, but from this copy's upgraded values.
    /// </summary>
    public string tagInfo()
    {
        string txtInfo = powObj.info + "\n<b>" + powObj.nameFx + "</b>";
        
        for(int k = 0; k < effectTypes.Length;k++)
        {
            txtInfo = txtInfo.Replace( $"timeUse{k}", $"{effectTypes[k].timeUse}");
            txtInfo = txtInfo.Replace( $"chance{k}", $"{(effectTypes[k].chance * 100).ToString("F0")}%");
            txtInfo = txtInfo.Replace(  $"power{k}", $"{effectTypes[k].power}");
            txtInfo = txtInfo.Replace(  $"useNow{k}", $"{effectTypes[k].useNow}");
            txtInfo = txtInfo.Replace("playerDamage", $"{ArcadeController.manager.playerGun.damage}" );
        }

        return txtInfo;
    }
    void Display(float fill)
    {
        PowerUpManager.UpdateDisplay(display,fill);
    }
    public void Jump()
    {
        PowerUpManager.main.TriggerDisplay(display);
    }

    /// <summary>
    /// chargeType "Time" subscribes Use to "on_Time". Sub effects fire here right away, and
    /// on_Subscribe is sent once per effect.
    /// </summary>
    public void Subscribe()
    {
        foreach(EventEffect eve in effectTypes)
        {
            eve.powUp = this;
            eve.SetUp();

            if(eve.chargeType != "")
                EventManager.Subscribe("on_"+eve.chargeType, Use);
            
            if(eve.triggerType != "")
                EventManager.Subscribe("on_"+eve.triggerType,Trigger);
                
            Debug.Log("Effect pow "+ eve.effect);

            if(eve.use == EventEffect.Usage.Sub)
                PowerUpManager.EffectTrigger(eve);
                
            EventManager.Trigger("on_Subscribe");
        }

        Display(effectTypes[0].Fill());
    }
    /// <summary>
    /// Mirrors Subscribe, fires UnSub effects, and draws the slot full again.
    /// </summary>
    public void UnSubscribe()
    {
        foreach(EventEffect eve in effectTypes)
        {
            if(eve.chargeType != "")
                EventManager.Unsubscribe("on_"+eve.chargeType, Use);
            
            if(eve.triggerType != "")
                EventManager.Unsubscribe("on_"+eve.triggerType,Trigger);
            
            if(eve.use == EventEffect.Usage.UnSub)
                PowerUpManager.EffectTrigger(eve);

            EventManager.Trigger("on_UnSubscribe");
        }
        Display(1);
    }

    /// <summary>
    /// Charge with power 2 and timeUse 5 reads 2, 4, then 6 and fires on the third call, then
    /// restarts at 0. Deplete with timeUse 3 reads 2, 1, 0 and fires on the third call.
    /// </summary>
    public void Use()
    {
        EventManager.Trigger("on_PowUpCharging");

        foreach(EventEffect eve in effectTypes)
        {
            eve.useNow += eve.use == EventEffect.Usage.Charge ? eve.power : 
                (eve.use == EventEffect.Usage.Deplete ? -1 : 0);
            
            switch(eve.use)
            {
                case EventEffect.Usage.Deplete:
                    if(eve.useNow <= 0)
                    {
                        Trigger();
                        EventManager.Trigger("on_PowUpDeplete");
                    } 
                break;
                case EventEffect.Usage.Charge:
                    if(eve.useNow >= eve.timeUse)
                    {
                        Trigger();
                        EventManager.Trigger("on_PowUpCharged");
                        
                        eve.useNow = eve.useNow > eve.timeUse ? eve.timeUse : eve.useNow;
                        eve.useNow = 0;
                    }
                break;
            }
        }

        // The slot shows only the first effect's progress.
        fill = effectTypes[0].Fill();
        Display(fill);
    }

    /// <summary>
    /// Fires every effect except Sub and UnSub. A non-Charge effect with useNow at 0 or less
    /// removes the power-up; Consume with timeUse 2 goes away after its second firing.
    /// </summary>
    public void Trigger()
    {
        foreach(EventEffect eve in effectTypes)
        {
            if(eve.use != EventEffect.Usage.Sub && eve.use != EventEffect.Usage.UnSub)
                PowerUpManager.EffectTrigger(eve);

            if(eve.useNow <= 0 && eve.use != EventEffect.Usage.Charge)
                Kill();
        }

        fill = effectTypes[0].Fill();
        Display(fill);
        Jump();
        EventManager.Updatetxt();
    }

    /// <summary>
    /// Reaching this for more than one effect is harmless, since RemovePowUp ignores a copy already
    /// removed.
    /// </summary>
    void Kill()
    {
        // RemovePowUp unsubscribes the power-up.
        PowerUpManager.RemovePowUp(this);
    }
}

/// <summary>
/// Starts the object's current animator state at a random point, so copies do not animate in step.
/// anim is static and shared, but each Start sets it before use.
/// </summary>
public class AnimatorRandomizer : MonoBehaviour
{
    static Animator anim;

    void Start()
    {
        anim = null;
        anim = gameObject.GetComponent<Animator>();
        
        if(anim != null)
            anim.Play(anim.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, UnityEngine.Random.Range(0f, 1f));
    }

    void Update()
    {
        
    }
}

/// <summary>
/// Hold-to-confirm control: CountWait repeats HoldDownCount, hold grows toward 1, and reaching it
/// runs holdAction. HoldUp before that only resets.
/// </summary>
public class ButtonHoldAction : MonoBehaviour
{
    float hold = 0;
    [Range(0.1f,2f)]
    public float fillTime;
    public Image fill;
    public UnityEvent holdAction;

    [SerializeField]
    private bool returnInTutorial;

    // Start is called before the first frame update
    void Start()
    {
        hold = 0;
        // A zero fill time would never finish, so it becomes 0.1.
        fillTime = fillTime == 0 ? 0.1f : fillTime;
        fill.color = Color.clear;
    }
    public void Reset()
    {
        hold = 0;
        fill.fillAmount = 0;
        fill.color = Color.clear;
        // Stops the repeating HoldDownCount started by CountWait.
        CancelInvoke();
    }
    public void HoldUp()
    {
        if(hold >= 1 && holdAction != null)
            holdAction.Invoke();
    
        Reset();
    }
    public void HoldDownCount()
    {
        if(hold > 1)
            return;
        
        // Called about once per frame, so hold grows by about fillTime per second: fillTime 0.5
        // takes about 2 seconds, and the allowed range gives 0.5 to 10 seconds.
        hold += fillTime * Time.deltaTime;

        // The bar shows only between 0.05 and 1, which hides tiny taps.
        fill.fillAmount = hold > 0.05f && hold < 1 ? hold : 0;

        // The colour fades in only after 0.2, reaching full white at 1.
        fill.color = hold > 0.2f ? Color.Lerp(Color.clear,Color.white, hold) 
            : fill.color;

        if(hold >= 1)
            HoldUp();
    }
    public void CountWait()
    {
        InvokeRepeating("HoldDownCount",0,Time.deltaTime);        
    }
}
