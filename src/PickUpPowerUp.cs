/*
 * A pickup that carries one power-up and charges for it. On contact with the pickTarget tag,
 * CheckPick takes a price in experience, coins, life or held power-ups, according to typePick, and
 * then Picked grants the power-up. If no powerUp is preset, Start draws a random one and a random
 * price through Shuffle, which also writes the price label through a GenericUIDisplay on the same
 * object. endType decides what Despawn does: hide the object and bring it back on each level
 * entry, reroll it in place, or fall back to the base behaviour.
 */
using UnityEngine;

public class PickUpPowerUp : PickupControl
{
    public PowerUpObj powerUp;
    public SpriteRenderer icon;

    public PickType typePick;
    /// <summary>
    /// Of these, only basic reaches the free default branch in CheckPick; every other type has its
    /// own price rule.
    /// </summary>
    public enum PickType { basic, exp, item, life, coin, stat }

    public EndType endType;
    /// <summary>
    /// With non, Despawn is left to the base class.
    /// </summary>
    public enum EndType { non, off, shuffle }

    /// <summary>
    /// The price, set by Shuffle; a preset power-up keeps the inspector value.
    /// </summary>
    public int pickValue;

    public override void Start()
    {
        if (powerUp == null)
        {
            Shuffle();
        }
        else
        {
            // A preset power-up keeps its price, and its label is not rewritten here.
            icon.sprite = powerUp.icon;
        }

        // Only the off mode subscribes, so a hidden pickup comes back through Respawn, which also
        // rerolls it, when a level is entered.
        if (endType == EndType.off) { EventManager.main.onLevelEnter += Respawn; }
    }

    public void Shuffle()
    {
        powerUp = PowerUpManager.allPowups[UnityEngine.Random.Range(0, PowerUpManager.allPowups.Count)];
        icon.sprite = powerUp.icon;

        // The price lies between the base value and value plus the power-up's cost, cast to int;
        // for example, value 2 and cost 5 give a price from 2 up to at most 7.
        pickValue = (int)UnityEngine.Random.Range(value, powerUp.cost + value);
        Display();
    }

    public override void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.CompareTag(pickTarget))
        {
            // Picked clears powerUp, so a picked pickup ignores further contact until Shuffle
            // refills it.
            if (powerUp != null) { CheckPick(); }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag(pickTarget))
        {
            if (powerUp != null) { CheckPick(); }
        }
    }

    public bool CheckPick()
    {
        // When PowLimit is zero or less, only a power-up that HasPowUp reports for the player can
        // still be taken.
        if (PowerUpManager.PowLimit <= 0 && !PowerUpManager.HasPowUp(powerUp))
        {
            AudioPlayer.main.Play("Tap_Wrong");
            return false;
        }

        switch (typePick)
        {
            default:
                Picked();
                return true;
            case PickType.exp:
                // A shortfall breaks out to the wrong-tap sound at the end, and nothing is
                // charged.
                if (ArcadeController.manager.player.expNow >= pickValue)
                {
                    ArcadeController.manager.SetExp(-pickValue);
                    Picked();
                    return true;
                }
                break;
            case PickType.coin:
                if (ArcadeController.manager.coins >= pickValue)
                {
                    ArcadeController.manager.SetCurrency(-pickValue);
                    Picked();
                    return true;
                }
                break;
            case PickType.life:
                // A price equal to life.x is still accepted.
                if (ArcadeController.manager.playerLife.life.x >= pickValue)
                {
                    // Hurt takes pickValue from the player's life.
                    ArcadeController.manager.playerLife.Hurt(pickValue, transform.position, gameObject);
                    Picked();
                    return true;
                }
                break;
            // With a price of 3, three held power-ups are needed, but only the first one in the
            // list is removed.
            case PickType.item:
                // Compares the power-ups held to the price, at least one, then gives up the oldest
                // active power-up as payment.
                if (PowerUpManager.main.activePowups.Count >= Mathf.Max(pickValue, 1))
                {
                    PowerUpManager.RemovePowUp(PowerUpManager.main.activePowups[0]);
                    Picked();
                    return true;
                }
                break;
            case PickType.stat:

                // With no open slot, a random held power-up is removed to make room, so a stat
                // pickup never fails after the limit check.
                if (PowerUpManager.ActiveOpenSlots() <= 0)
                {
                    PowerUpManager.RemovePowUp(UnityEngine.Random.Range(0, PowerUpManager.main.activePowups.Count));
                }

                // The combo is truncated to an int, so a combo of 4.8 passes 4.
                PowerUpManager.AddPowUpStat((int)ArcadeController.manager.combo);

                Picked();
                return true;
        }

        AudioPlayer.main.Play("Tap_Wrong");
        return false;

    }

    void Display()
    {
        switch (typePick)
        {
            case PickType.exp:
                // A TMP sprite tag, then a new line, then the negative price with no decimals, for
                // example "-5".
                GetComponent<GenericUIDisplay>()?.SetText("<sprite name=Star>\n-" + pickValue.ToString("F0"), "TextDisplay");
                return;
            case PickType.item:
            // Item clears the label, and so do basic and stat, which fall into this default
            // branch.
            default:
                GetComponent<GenericUIDisplay>()?.SetText("", "TextDisplay");
                return;
            case PickType.life:
                GetComponent<GenericUIDisplay>()?.SetText("<sprite name=Heart>\n-" + pickValue.ToString("F0"), "TextDisplay");
                return;
            case PickType.coin:
                // A coin price of zero shows no label.
                GetComponent<GenericUIDisplay>()?.SetText(pickValue > 0 ? "<sprite name=DogCoin>\n-" + pickValue.ToString("F0") : "", "TextDisplay");
                return;
        }
    }

    public override void Picked()
    {
        // Clearing powerUp after granting it stops later contacts from taking it again.
        if (powerUp != null)
        {
            ParticleManager.main.Play("Confetti", rigi.position);
            PowerUpManager.AddPowUp(powerUp);
            powerUp = null;
        }
        base.Picked();
    }

    [ContextMenu("Respawn")]
    public override void Respawn()
    {
        base.Respawn();
        Shuffle();
    }

    public override void Despawn()
    {
        // Off disables physics and hides the object without calling the base Despawn; shuffle
        // rerolls the pickup in place through Respawn.
        switch (endType)
        {
            case EndType.off:
                rigi.simulated = false;
                gameObject.SetActive(false);
                return;
            case EndType.shuffle:
                Respawn();
                return;
        }
        base.Despawn();
    }
}
