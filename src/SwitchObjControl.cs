/*
 * Switch that turns on when something touches it, by a rule chosen through switchType. The rules
 * are toggling, a timed countdown, holding while occupied, or paying experience, coins, life, max
 * life, score or a power-up. TriggerSwitch applies the rule on every trigger or collision enter,
 * and TurnSwitch sets the state and fires the matching UnityEvent and animator flag. Display
 * writes the cost label. Reset restores the starting state at Awake and on each level entry, and
 * the exit handlers turn hold switches off.
 */
using UnityEngine;
using UnityEngine.Events;



[RequireComponent(typeof(Rigidbody2D))]

public class SwitchObjControl : MonoBehaviour
{
    public enum SwitchType {basic, flip, timed, hold, exp, life, item,coin,maxLife, score}
    public SwitchType switchType;
    public bool isOn;
    public int value;
    public string vfx;
    public string sfx;
    public UnityEvent onTurnOn, onTurnOff;
    public LayerMask objMask;
    float count;
    Rigidbody2D rigi;
    Animator anim;

    /// <summary>
    /// Cost used by the paid cases and the label, restored from value on every Reset.
    /// </summary>
    int valueNow;
    public void Awake()
    {
        rigi = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        // Contacts with objMask layers are included in this body's collisions, and the timed case
        // also requires touching one of them.
        rigi.includeLayers = objMask;
        // Reset runs again whenever EventManager.main raises onLevelEnter.
        EventManager.main.onLevelEnter += Reset;
        Reset();
    }

    public void Reset()
    {
        isOn = false;
        valueNow = value;
        rigi.simulated = true;
        // A switch waiting in the pool stays there.
        if (!SpawnManager.spawned.Contains(gameObject)) gameObject.SetActive(true);
        // Turning off here fires onTurnOff even when the switch was already off.
        TurnOff();
        Display();
    }

    [ContextMenu("TurnOn")]
    public void TurnOn() {
       TurnSwitch(true);

    }
    [ContextMenu("TurnOff")]

    public void TurnOff() {
        TurnSwitch(false);
    }


    void TurnSwitch(bool active) {
        // TurnOn on an already-on switch still fires onTurnOn again.
        isOn = active;

        if (isOn)
        {
            onTurnOn.Invoke();
        }
        else
        {
            onTurnOff.Invoke();
        }

        if (anim != null) {
            anim?.SetBool("isOn", isOn);
        }
    }


    void Ticking() {
        count++;
        AudioPlayer.main.Play(sfx);
        // Ticks start at once and repeat every second, counting against value. With value 3 the
        // sound plays three times and the switch turns off about two seconds after starting.
        if (count >= value) {
            CancelInvoke("Ticking");
            TurnOff();
        }
    }
    

    void TriggerSwitch(GameObject obj) {
        switch (switchType)
        {
            case (SwitchType.flip):
                TurnSwitch(!isOn);
                break;

            case (SwitchType.timed):

                // Re-entering while running restarts the count and the ticking.
                if (rigi.IsTouchingLayers(objMask)) {
                    TurnOn();
                    count = 0;
                    CancelInvoke("Ticking");
                    InvokeRepeating("Ticking", 0, 1);
                }
                break;

            case SwitchType.exp:
                // Each paid case runs only while the switch is off, so an already-on switch also
                // plays the wrong sound. SetExp is passed the negative cost.
                if (ArcadeController.manager.player.expNow >= valueNow && !isOn)
                {
                    TurnOn();
                    ArcadeController.manager.SetExp(-valueNow);
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                    break;

            case SwitchType.coin:
                if (ArcadeController.manager.coins >= valueNow && !isOn)
                {
                    ArcadeController.manager.SetCurrency(-valueNow, "");
                    TurnOn();
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                break;

            case SwitchType.life:
                LifeControl lifeCheck = obj.GetComponent<LifeControl>();
                // The toucher's life is checked and charged through Hurt.
                if (lifeCheck != null && lifeCheck.life.x >= valueNow && !isOn)
                {
                    lifeCheck.Hurt(valueNow, transform.position, gameObject);
                    TurnOn();
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                break;

            case SwitchType.maxLife:
                LifeControl maxLifeCheck = obj.GetComponent<LifeControl>();
                if (maxLifeCheck != null && maxLifeCheck.life.z >= valueNow && !isOn)
                {
                    // Max life is reduced directly, without going through Hurt.
                    maxLifeCheck.life.z -= valueNow;
                    TurnOn();
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                break;

            case SwitchType.score:
                if (ArcadeController.manager.scoreValue >= valueNow && !isOn)
                {
                    // valueNow is only the threshold, and the score is halved: 300 with a cost of
                    // 100 becomes 150.
                    ArcadeController.manager.scoreValue = (int)(ArcadeController.manager.scoreValue * 0.5f);
                    TurnOn();
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                break;

            case SwitchType.item:
                // valueNow is the minimum number of active power-ups, but only the first one is
                // removed, so at least one must be held.
                if (PowerUpManager.main.activePowups.Count >= Mathf.Max(valueNow, 1) && !isOn)
                {
                    PowerUpManager.RemovePowUp(PowerUpManager.main.activePowups[0]);
                    TurnOn();
                }
                else
                {
                    AudioPlayer.main.Play("Tap_Wrong");
                }
                break;

            // Hold and plain switches turn on once; hold switches turn off again through the exit
            // handlers.
            case SwitchType.hold:
            default:

                if (!isOn)
                {
                    TurnOn();
                }
                break;

        }
    }

    void Display() {
        switch (switchType)
        {
            case (SwitchType.life):
                GenericUIDisplay textL = GetComponent<GenericUIDisplay>();
                if (textL == null) { return; }
                textL.SetText("<sprite name=Heart>\n" + valueNow.ToString("F0"), "TextDisplay");
                break;

            case SwitchType.exp:
                GenericUIDisplay textE = GetComponent<GenericUIDisplay>();
                if (textE == null) { return; }
                textE.SetText("<sprite name=Star>\n" + valueNow.ToString("F0"), "TextDisplay");
                break;

            case SwitchType.coin:
                // The coin label stays empty when the cost is zero or less.
                GetComponent<GenericUIDisplay>()?.SetText(valueNow > 0?  ("<sprite name=DogCoin>\n" + valueNow.ToString("F0")):"", "TextDisplay");
                break;

            case SwitchType.item:
            default:
                GetComponent<GenericUIDisplay>()?.SetText("", "TextDisplay");
                break;


        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        TriggerSwitch(collision.gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        TriggerSwitch(collision.gameObject);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (switchType == SwitchType.hold) {
            // With no mask this tests contact with any layer, so the switch stays on while
            // anything still touches it.
            if (!rigi.IsTouchingLayers()) {
                TurnOff();
            }
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {

        if (switchType == SwitchType.hold)
        {
            if (!rigi.IsTouchingLayers())
            {
                TurnOff();
            }
        }
    }
}
