/*
 * An effect component tied to one held power-up. SetUp stores the power-up and listens for
 * "on_UnSubscribe"; CheckRemove then tears the component down once the power-up leaves the
 * manager's active list, and a restart removes it too. While it lives, each collision runs the
 * effect named after the power-up object. Only "LifeLeech" is handled: it rolls against the first
 * effect type's chance, moves life from the struck object to this one, and triggers the power-up
 * shortly after.
 */
using System;
using System.Linq;
using UnityEngine;
using static UnityEngine.UI.Image;

public class PowUpEffectControl : MonoBehaviour
{
    public PowerUpClass myPow = new PowerUpClass();
    public string effect;

    /// <summary>
    /// Only the first effect type is read, here and in the leech amounts.
    /// </summary>
    float chance { get { return myPow.effectTypes[0].chance; } }

    private void Start()
    {
        EventManager.onRestart += Remove;
    }

    public void SetUp(PowerUpClass newPow)
    {
        // A null power-up tears the component down at once.
        if (newPow == null) { Remove(); return; }
        myPow = newPow;
        effect = myPow.powObj.name;
        EventManager.Subscribe("on_UnSubscribe", CheckRemove);
    }

    public void CheckRemove()
    {
        if (!PowerUpManager.main.activePowups.Contains(myPow)) { Remove(); }
    }

    void Remove()
    {
        EventManager.Unsubscribe("on_UnSubscribe", CheckRemove);
        EventManager.onRestart -= Remove;
        // Both subscriptions are dropped first, then the component itself, not the game object, is
        // destroyed after one second.
        Destroy(this, 1f);
    }

    public void TriggerCheck()
    {
        myPow.Trigger();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        switch (effect)
        {
            case "LifeLeech":
                // The roll is inclusive from 0 to 1; with a chance of 0.3, the leech runs on rolls
                // of 0.3 or less.
                if(chance < UnityEngine.Random.Range(0, 1f))
                {
                    break;
                }

                var targetLife = collision.gameObject.GetComponent<LifeControl>();
                var thisLife = gameObject.GetComponent<LifeControl>();

                if (thisLife != null && targetLife != null)
                {
                    // A holder at zero life neither heals nor harms.
                    if(thisLife.life.x <= 0)
                    {
                        return;
                    }

                    // Healing is capped at the target's remaining life: power 5 against a target
                    // with 3 life heals 3, but the target is still hurt by 5.
                    thisLife.Heal(Mathf.Clamp(myPow.effectTypes[0].power, 0, targetLife.life.x));
                    targetLife.Hurt(myPow.effectTypes[0].power, transform.position, gameObject);
                    // The power-up's Trigger runs 0.15 seconds later, through Unity's Invoke by
                    // name.
                    this.Invoke(nameof(TriggerCheck), 0.15f);
                }
                break;
        }
    }
}
