// The engine's part for the scripts: the project's settings and assets (the Resources folders, with blank
// placeholders for art and sound) and the scene Unity would load, with what the inspector would wire, wired here.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Setup must run once before the scene loads. It fills the Resources folders the scripts load from
/// and the powers array that Build reads, and Build itself only runs through the scene registration
/// at the end of Setup.
/// </summary>
public static class GameScene
{
    public const string Name = "Game";
    /// <summary>
    /// Holds the top-level objects of the current Build, each created inactive. Build clears it
    /// first, so after a reload the name lookups at its end find only this build's objects and not
    /// the ones the engine already destroyed.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// One empty Sprite is shared by the theme, the deco prefab and every power icon. It is made
    /// first in Setup because Power reads it.
    /// </summary>
    static Sprite blank;

    // Project settings and assets, then the scene registered by name.
    public static void Setup()
    {
        blank = new Sprite { name = "Blank" };
        // Layer 6 is named here and given to every platform in Platform. Host.Clear resets the
        // layer names, so Setup has to run again after a Clear.
        Host.layers[6] = "Floor";
        // Each name becomes a silent clip in the SFX folder. The sounds this file sets elsewhere,
        // "Coins" for pickups and "Pop" for powers, are among them.
        foreach (string clip in "Bop,Tap_Wrong,Tap_Good,Pop,CheckPoint,Fart,Shoot,Hurt,Bark,BounceB,Explosion,Coins,PartyHorn,BreakPuff".Split(','))
            Host.AddResource("SFX", new AudioClip { name = clip });
        // "FarmTheme" and "HubTheme" are the loops the two levels name, and "ShopTheme" is the one
        // the shop option sets in Build.
        foreach (string loop in "FarmTheme,HubTheme,ShopTheme".Split(','))
            Host.AddResource("Loops", new AudioClip { name = loop });
        // Each particle asset lives outside the scene and holds only a ParticleSystem. Pickups
        // refer to these by name, as "Coins", "Hearts" and "Confetti".
        foreach (string particle in "SpawnPoint,Blood,Confetti,OptionPuff,CheckPoint,Explosion,SideHit,FallLand,Hit,CoinSplash,RandomItem,StompA,Coins,Hearts".Split(','))
        {
            var system = Host.Asset(particle);
            system.AddComponent<ParticleSystem>();
            Host.AddResource("Particles", system);
        }

        // Effect's arguments after the usage are power, charge type, trigger type and time of use.
        // Heart_Drop is the only power with the "Time" charge type and a timeUse of 5, and
        // Gun_Charge is the only one with a trigger, "PlayerJump".
        PowerUpObj damage = Power("Damage_Up", 2, "Bullets deal power0 more damage", Effect("PlayerDamageAdd", EventEffect.Usage.Sub, 1));
        PowerUpObj hearts = Power("Heart_Drop", 3, "A heart every timeUse0 seconds", Effect("DropHearts", EventEffect.Usage.Charge, 1, "Time", "", 5));
        PowerUpObj charge = Power("Gun_Charge", 1, "Jumping charges the gun", Effect("GunCharge", EventEffect.Usage.non, 1, "", "PlayerJump"));
        // Extra_Gun carries two effects, AddGun on Sub and RemoveGun on UnSub. Its vfx is the same
        // name as the Gun2 prefab registered further down.
        PowerUpObj extraGun = Power("Extra_Gun", 4, "A second gun", Effect("AddGun", EventEffect.Usage.Sub, 1), Effect("RemoveGun", EventEffect.Usage.UnSub, 1));
        extraGun.vfx = "Gun2";
        // Build indexes this array. powers[1], Heart_Drop, is the power set at start, and the
        // whole array, in this order, becomes both the stat list and the shop's options, so
        // reordering these four changes both.
        powers = new[] { damage, hearts, charge, extraGun };

        var theme = ScriptableObject.CreateInstance<LevelTheme>();
        // The background gradient runs from blue at time 0 to orange at time 1, with full alpha at
        // both ends.
        theme.gradientBg.SetKeys(new[] { new GradientColorKey(new Color(0.2f, 0.5f, 0.9f), 0), new GradientColorKey(new Color(1, 0.8f, 0.4f), 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        theme.pattSprites = new[] { blank, blank };
        theme.decoSprites = new[] { blank };
        theme.shapeProfile = new[] { new SpriteShape(), new SpriteShape() };
        // Both levels get this same List instance, and the repeated names stay as separate
        // entries.
        var drops = new List<string> { "PickUpCoins", "PickUpHeart", "PickUpCoins", "PickUpHeart" };
        // Intro_Farm leads to HUB and has three waves of 2, 3 and 4 enemies, each entry naming the
        // Enemy prefab made below. HUB leads back to Intro_Farm and passes no waves, so it gets an
        // empty wave array.
        Level("Intro_Farm", "HUB", "FarmTheme", theme, drops, new[] { "Enemy", "Enemy" }, new[] { "Enemy", "Enemy", "Enemy" }, new[] { "Enemy", "Enemy", "Enemy", "Enemy" });
        Level("HUB", "Intro_Farm", "HubTheme", theme, drops);
        Enemy();
        Pickup<PickupControl>("PickUpCoins", PickupControl.pickType.coin, "Coins");
        Pickup<PickUpLife>("PickUpHeart", PickupControl.pickType.heal, "Hearts");
        // Pickup returns the typed component, so PickUpPowerUp's own fields can be set after it is
        // registered. Its icon is a child SpriteRenderer.
        var shopPickup = Pickup<PickUpPowerUp>("PickUpPowerUp", PickupControl.pickType.powerUp, "Confetti");
        shopPickup.icon = Child(shopPickup.gameObject, "Icon").AddComponent<SpriteRenderer>();
        shopPickup.typePick = PickUpPowerUp.PickType.coin;
        // Build's ArcadeController receiver answers the "ExpGate" event this gate calls with
        // StoreOpen. The exit gate calls "NextLevel" and is not once-only.
        Gate("ExpGate", "ExpGate", true);
        Gate("ExitGate", "NextLevel", false);
        var gun = Host.Asset("Gun2");
        Gun(gun);
        Host.AddResource("Prefabs", gun);
        var plat = Host.Asset("BasePlat");
        // Unlike the level platforms, this prefab sits at its own origin with width 4 and has
        // updateSpline set.
        Platform(plat, Vector2.zero, 4).updateSpline = true;
        Host.AddResource("Prefabs", plat);
        var deco = Host.Asset("SpriteDeco");
        deco.AddComponent<SpriteRenderer>().sprite = blank;
        Host.AddResource("Prefabs", deco);

        // Only the builder is stored here. Build runs on each LoadScene of "Game", after the
        // engine has destroyed the previous scene's roots.
        Host.AddScene(Name, Build);
    }
    /// <summary>
    /// Set by Setup and read by Build, so running Build before Setup fails on a null array.
    /// </summary>
    static PowerUpObj[] powers;

    // The scene: managers, camera, HUD and menus, the player and the game manager.
    public static void Build()
    {
        roots.Clear();
        var events = Root("EventManager").AddComponent<EventManager>();
        // "Prefabs" is the folder that every prefab in Setup was registered under.
        Root("SpawnManager").AddComponent<SpawnManager>().PathLimit = "Prefabs";
        var audio = Root("AudioPlayer").AddComponent<AudioPlayer>();
        audio.maxVolume = 1;
        Root("ParticleManager").AddComponent<ParticleManager>();
        var camera = Root("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 8 is half the view height, so the camera shows 16 world units of
        // the 27-unit-tall level bounds.
        camera.AddComponent<Camera>().orthographicSize = 8;
        var follow = camera.AddComponent<CameraControl>();
        follow.state = CameraControl.CamStates.follow;
        follow.speedTime = 0.2f;
        follow.targetRange = 5;
        Root("EventSystem").AddComponent<EventSystem>();
        Root("InputControl").AddComponent<InputControl>();

        var player = Root("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(0, 1);
        var body = player.AddComponent<Rigidbody2D>();
        player.AddComponent<CircleCollider2D>();
        var animator = player.AddComponent<Animator>();
        player.AddComponent<FxControl>();
        var bod = Child(player, "Body");
        // The gun is a child so that ShooterControl's Awake, which collects ShooterParticles from
        // children, makes it the first gun. That first gun is the one ResetGuns keeps.
        Gun(Child(player, "Gun")).despawn = false;
        var control = player.AddComponent<PlayerControl>();
        // Motion, life and shooter components are fetched, not added, so they must already be on
        // the player once PlayerControl is added.
        var motion = player.GetComponent<PlayerMotionControl>();
        motion.anim = animator;
        motion.bod = bod.transform;
        motion.rigi = body;
        motion.speedUp = 8;
        motion.coyoTime = 0.15f;
        motion.jump = 12;
        motion.jumpVar = 0.5f;
        motion.gravity = 2;
        var life = player.GetComponent<LifeControl>();
        life.life = new Vector3(3, 3, 5);
        life.coolDown = 1;
        life.OnDie.AddListener(events.PlayerDeath);
        var shooter = player.GetComponent<ShooterControl>();
        // ShooterControl stores damage and cooldown as its Reset values in Awake. Awake only runs
        // when this root activates at the end of Build, so Reset restores 0.5 rather than the
        // field default of 1. With charge growing by deltaTime, the player fires about twice a
        // second.
        shooter.cooldown = 0.5f;

        var canvas = Root("Canvas");
        // Texts and images are found by these child names, which is how Program reads "TimerTxt"
        // and the others.
        var hud = Display(Child(canvas, "HUD"), "LifeTxt,CoinsTxt,TimerTxt,ExpTxt,AlertTxt,ScoreTxt", "ExpBar,ExpFlame");
        hud.gameObject.AddComponent<CanvasGroup>();
        var wipe = Child(canvas, "Transition");
        wipe.AddComponent<Image>();
        wipe.AddComponent<TransitionManager>().speed = 0.05f;
        var levelBg = Display(Child(canvas, "LevelBG"), "", "Bg,Grad,TopFill,TopGrad,Patt0,Patt1").gameObject.AddComponent<LevelBGControl>();

        var arcade = Root("ArcadeController").AddComponent<ArcadeController>();
        arcade.mainDisplay = hud;
        arcade.bg = levelBg;
        arcade.player = control;
        var storeCall = new EventReceiverClass { eventName = "ExpGate", Response = new UnityEngine.Events.UnityEvent() };
        storeCall.Response.AddListener(arcade.StoreOpen);
        // This receiver pairs with the ExpGate prefab: touching that gate calls the "ExpGate"
        // event, and this receiver answers with StoreOpen.
        arcade.gameObject.AddComponent<SimpleEventReceiver>().events = new[] { storeCall };

        var powerUps = Child(canvas, "PowerUps").AddComponent<PowerUpManager>();
        powerUps.extraDisplay = Display(Child(powerUps.gameObject, "Extra"), "InfoTxt,SellTxt", "SellButton");
        // images[0] is SellButton, the only image named for this display.
        powerUps.extraDisplay.images[0].gameObject.AddComponent<Animator>();
        var slots = Child(powerUps.gameObject, "Slots");
        // Five slots, PowUp_0 to PowUp_4, each with IconFill, IconImg and Select images.
        for (int i = 0; i < 5; i++) powerUps.displays.Add(Display(Child(slots, "PowUp_" + i), "", "IconFill,IconImg,Select"));
        powerUps.powerObjToSet = new List<PowerUpObj> { powers[1] };
        // statPowups gets its own List built from the array, while powerObjToSet starts with
        // Heart_Drop only.
        powerUps.statPowups = new List<PowerUpObj>(powers);

        var shop = Child(canvas, "PowerUpOption");
        // The returned display is not kept; option.display fetches the same GenericUIDisplay back
        // with GetComponent.
        Display(shop, "OptionInfoTxt,ComboTxt,RerollTxt", "");
        var option = shop.AddComponent<PowerUpOption>();
        option.display = shop.GetComponent<GenericUIDisplay>();
        option.popupGroup = shop.AddComponent<CanvasGroup>();
        option.effectTarget = powerUps.gameObject;
        option.theme = "ShopTheme";
        // One OptionType per power, in the order of powers.
        option.opts = System.Array.ConvertAll(powers, p => new OptionType { powUp = p });
        var buttons = Child(shop, "Buttons");
        option.optionButtons = new GenericUIDisplay[3];
        for (int i = 0; i < 3; i++)
        {
            option.optionButtons[i] = Display(Child(buttons, "Option" + i), "OptionNameText,OptionCostText", "OptionIcon");
            option.optionButtons[i].gameObject.AddComponent<Button>();
        }

        // As a scene loads: every object wakes, in this order, once all are wired.
        foreach (var root in new[] { "EventManager", "SpawnManager", "AudioPlayer", "ParticleManager", "Main Camera", "EventSystem", "InputControl", "Player", "ArcadeController", "Canvas" })
            roots.Find(r => r.name == root).SetActive(true);
    }

    static GameObject Root(string name)
    {
        var o = new GameObject(name);
        // The object starts inactive, so no Awake or OnEnable runs while the fields are still
        // unset. Objects made by Child stay active themselves and wake along with their root.
        o.SetActive(false);
        roots.Add(o);
        return o;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var o = new GameObject(name);
        // Passing false for worldPositionStays keeps the child at the local origin of its parent.
        o.transform.SetParent(parent.transform, false);
        return o;
    }

    // A display with a text object and an image object for each name, found by those names.
    static GenericUIDisplay Display(GameObject o, string texts, string images)
    {
        var display = o.AddComponent<GenericUIDisplay>();
        // RemoveEmptyEntries turns an empty name list into zero-length arrays. For example,
        // LevelBG passes "" for texts and gets no text objects.
        display.text = System.Array.ConvertAll(texts.Split(',', System.StringSplitOptions.RemoveEmptyEntries), n => Child(o, n).AddComponent<TMP_Text>());
        display.images = System.Array.ConvertAll(images.Split(',', System.StringSplitOptions.RemoveEmptyEntries), n => Child(o, n).AddComponent<Image>());
        return display;
    }

    static ShooterParticle Gun(GameObject o)
    {
        var system = o.AddComponent<ParticleSystem>();
        var gun = o.AddComponent<ShooterParticle>();
        gun.ps = system;
        gun.baseData = new ShooterData { type = ShooterData.ShootType.Single, damage = 1, speed = 10, lifeTime = 1, minCount = 1, maxCount = 1, cooldown = 0.5f, valueNoise = 1, arc = 10 };
        gun.buffData.PassData(gun.baseData);
        return gun;
    }

    // A platform whose sprite shape spans width; its top edge is what the player walks and spawns stand on.
    static BasePlataform Platform(GameObject o, Vector2 position, float width)
    {
        o.tag = "Floor";
        o.layer = 6;
        o.transform.localPosition = position;
        var plat = o.AddComponent<BasePlataform>();
        var shape = Child(o, "Floor").AddComponent<SpriteShapeController>();
        // Corners go bottom-left, top-left, top-right, bottom-right, each appended at the end of
        // both splines. ogSpline keeps the unit square, while the shape's x is scaled by width:
        // width 46 spans x from -23 to 23, and y stays at ±0.5.
        foreach (var corner in new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) })
        {
            plat.ogSpline.InsertPointAt(plat.ogSpline.GetPointCount(), corner);
            shape.spline.InsertPointAt(shape.spline.GetPointCount(), new Vector2(corner.x * width, corner.y));
        }
        plat.shapes = new[] { shape };
        plat.grid = 1;
        // sizeX is width minus one, so a width of 6 gives 5, with grid 1.
        plat.sizeX = width - 1;
        // The walk line is the top edge in local space: width 6 gives (-3, 0.5) and (3, 0.5). The
        // same two points go to the EdgeCollider2D, which is fetched here rather than added.
        plat.platPoints = new List<Vector2> { new Vector2(-width / 2, 0.5f), new Vector2(width / 2, 0.5f) };
        o.GetComponent<EdgeCollider2D>().SetPoints(plat.platPoints);
        return plat;
    }

    static void Level(string name, string next, string loop, LevelTheme theme, List<string> drops, params string[][] waves)
    {
        var level = Host.Asset(name);
        var world = level.AddComponent<WorldControl>();
        world.spriteBG = Child(level, "Bounds").AddComponent<SpriteRenderer>();
        world.spriteBG.size = new Vector2(48, 27);
        // Bounds of 48 by 27 centred at (0, 8) span x from -24 to 24 and y from -5.5 to 21.5.
        world.spriteBG.transform.localPosition = new Vector3(0, 8);
        world.plataforms = Child(level, "Plataforms").transform;
        world.enemies = Child(level, "Enemies").transform;
        // A main floor at y -4 puts its top edge at local y -3.5 in the level, so startpoint (0,
        // -3) is half a unit above it. Its x span of -23 to 23 fits inside the bounds.
        Platform(Child(world.plataforms.gameObject, "Floor_Main"), new Vector2(0, -4), 46);
        // Positions come out as (-12, 2), (0, 6) and (12, 2), because i % 2 * 4 raises only the
        // middle platform.
        for (int i = 0; i < 3; i++) Platform(Child(world.plataforms.gameObject, "Plat" + i), new Vector2(-12 + 12 * i, 2 + i % 2 * 4), 6);
        world.startpoint = new Vector2(0, -3);
        world.data = new ArcadeController.LevelData { waveTime = 8, theme = theme, nextLevel = next, loopTheme = loop, drops = drops };
        // Each string array passed as a wave becomes one LevelSpawns.
        world.data.levelWaves = System.Array.ConvertAll(waves, w => new ArcadeController.LevelSpawns { spawns = w });
        Host.AddResource("Prefabs", level);
    }

    static void Enemy()
    {
        var enemy = Host.Asset("Enemy");
        enemy.tag = "Enemy";
        var body = enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<CircleCollider2D>();
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<FxControl>();
        var control = enemy.AddComponent<EnemyControl>();
        control.rigi = body;
        control.anim = enemy.AddComponent<Animator>();
        // One touch attack with walking motion and a target distance of 3.
        control.attacks = new[] { new AttackType { type = AttackType.Type.touch, move = AttackType.Motion.walk, targetDis = 3 } };
        control.targetTag = "Player";
        control.maxlife = 3;
        control.damage = 1;
        control.speed = 2;
        control.wait = 2;
        // LifeControl is fetched, not added, as on the player. Its OnDie calls the enemy's Die.
        var life = enemy.GetComponent<LifeControl>();
        life.life = new Vector3(3, 3, 3);
        life.OnDie.AddListener(control.Die);
        Host.AddResource("Prefabs", enemy);
    }

    static T Pickup<T>(string name, PickupControl.pickType type, string particle) where T : PickupControl
    {
        var o = Host.Asset(name);
        o.tag = "PickUp";
        var body = o.AddComponent<Rigidbody2D>();
        o.AddComponent<CircleCollider2D>();
        o.AddComponent<SpriteRenderer>();
        // Fields are set through the PickupControl base whatever T is. Value 1, target "Player"
        // and sound "Coins" are the same for every pickup.
        var pickup = o.AddComponent<T>();
        pickup.rigi = body;
        pickup.type = type;
        pickup.value = 1;
        pickup.pickTarget = "Player";
        pickup.pName = particle;
        pickup.sfx = "Coins";
        Host.AddResource("Prefabs", o);
        return pickup;
    }

    // A gate the player opens by touch, calling an event by name; a gate used once goes back to the pool.
    static void Gate(string name, string callEvent, bool once)
    {
        var o = Host.Asset(name);
        var gate = o.AddComponent<SwitchObjControl>();
        var caller = o.AddComponent<SimpleEventCaller>();
        o.AddComponent<BoxCollider2D>();
        o.AddComponent<SpriteRenderer>();
        // The lambda captures this gate's caller and event name, so each gate prefab calls its own
        // event.
        gate.onTurnOn.AddListener(() => caller.CallEvent(callEvent));
        if (once)
        {
            // Listeners run in the order they were added, so the event is called before Reset.
            gate.onTurnOn.AddListener(gate.Reset);
            // Once-only gates also get a PickupControl of type powerUp aimed at the player.
            var pickup = o.AddComponent<PickupControl>();
            pickup.type = PickupControl.pickType.powerUp;
            pickup.pickTarget = "Player";
            pickup.rigi = o.GetComponent<Rigidbody2D>();
        }
        Host.AddResource("Prefabs", o);
    }

    static PowerUpObj Power(string name, int cost, string info, params EventEffect[] effects)
    {
        var power = ScriptableObject.CreateInstance<PowerUpObj>();
        // name and nameFx share the same string.
        power.name = power.nameFx = name;
        power.cost = cost;
        power.info = info;
        power.icon = blank;
        power.sfx = "Pop";
        power.effectTypes = effects;
        Host.AddResource("PowerUps", power);
        return power;
    }

    /// <summary>
    /// chance is fixed at 1 for every effect.
    /// </summary>
    static EventEffect Effect(string effect, EventEffect.Usage use, float power, string chargeType = "", string triggerType = "", float timeUse = 1)
        => new EventEffect { effect = effect, use = use, power = power, chance = 1, chargeType = chargeType, triggerType = triggerType, timeUse = timeUse };
}
