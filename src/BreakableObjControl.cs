/*
 * Keeps a counter that contact lowers or spends, and deactivates the object when the counter
 * breaks it. Start subscribes Reset to level entry, and Reset restores the counter from hits,
 * reactivates the object and redraws its fill and label. Contact goes through CheckHit, which by
 * type calls Hit once, schedules repeated Hit calls, or charges the player experience, coins, life
 * or a power-up against the counter. Hit fires onHit while the counter stays above zero and calls
 * Break otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class BreakableObjControl : MonoBehaviour , ISpawnable
{
    public enum BreakType { basic, timed, hold, exp, item, life, coin }
    public BreakType type;
    public string vfx;
    public string sfx;
    public bool offBreak;
    public int hits = 1;
    public int time = 1;
    public UnityEvent onHit;
    public UnityEvent onBreak;

    bool isHit;
    /// <summary>
    /// Remaining count; for the exp, coin and life types it is also the price, and Display shows
    /// it.
    /// </summary>
    float hitsNow;
    Rigidbody2D rigi;
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        rigi = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        EventManager.main.onLevelEnter += Reset;
        Reset();
    }
    void Reset()
    {
        gameObject.SetActive(true);
        hitsNow = hits;
        isHit = false;
        Display();
    }
    public void RandomValue(int max)
    {
        // Random.Range with ints excludes the upper bound, so with hits 3 and max 2 this adds 3 or
        // 4.
        AddValue(Random.Range(hits, hits + max));
    }
    public void AddValue(int value)
    {
        hitsNow += value;
        Display();
    }
    void Hit()
    {
        Hit(1);
    }
    void Hit(float value)
    {
        hitsNow -= value;
        if(hitsNow > 0) onHit.Invoke();
        else Break();
        Display();
    }
    void Display()
    {
        // Fill is the remaining fraction, with .1 added to the count; for example hits 4 and
        // hitsNow 2 gives 0.525.
        if(anim != null) anim.SetFloat("Fill", (hitsNow + .1f) / hits);
        switch (type)
        {
            default:
                GetComponent<GenericUIDisplay>()?.SetText("", "TextDisplay");   
                break;
            case BreakType.life:
                GetComponent<GenericUIDisplay>()?.SetText("<sprite name=Heart>\n" + hitsNow.ToString("F0"), "TextDisplay");   
                break;
            case BreakType.exp:
                GetComponent<GenericUIDisplay>()?.SetText("<sprite name=Star>\n" + hitsNow.ToString("F0"), "TextDisplay");   
                break;
            case BreakType.coin:
                GetComponent<GenericUIDisplay>()?.SetText(hitsNow > 0 ? "<sprite name=DogCoin>\n" + hitsNow.ToString("F0") : "", "TextDisplay");   
                break;
        }
    }
    void Break()
    {
        onBreak.Invoke();
        // With offBreak set, the object stays active after breaking.
        gameObject.SetActive(offBreak);
        // Stops the repeating Hit calls that the timed and hold types start.
        CancelInvoke();
    }

    void OnCollisionEnter2D(Collision2D collision) { CheckHit(); }
    void OnTriggerEnter2D(Collider2D collision) { CheckHit(); }
    void OnCollisionExit2D(Collision2D collision)
    {
        // A hold object stops counting down only once its body touches no layer at all.
        if(type == BreakType.hold && !rigi.IsTouchingLayers()) CancelInvoke("Hit");
    }
    void CheckHit()
    {
        switch(type)
        {
            default:
                Hit();
                break;
            case BreakType.timed:
                // isHit makes a timed object start its countdown only once; Reset clears it.
                if(!isHit)
                {
                    InvokeRepeating("Hit", 0 , time);
                    isHit = true;
                }
                break;
            case BreakType.hold:
                // Unlike timed, each new contact schedules another repeating Hit, so overlapping
                // contacts count down faster.
                InvokeRepeating("Hit", 0, time);
                break;
            case BreakType.exp:
                if(ArcadeController.manager.player.expNow >= hitsNow)
                {
                    ArcadeController.manager.SetExp(-hitsNow);
                    Break();
                }
                else AudioPlayer.main.Play("Tap_Wrong");
                break;
            case BreakType.coin:
                if(ArcadeController.manager.coins >= hitsNow )
                {   
                    ArcadeController.manager.SetCurrency(-hitsNow, "");
                    hitsNow = 0;
                    Break();
                }
                else AudioPlayer.main.Play("Tap_Wrong");

                break;
            case BreakType.life:
                if(ArcadeController.manager.playerLife.life.x >= hitsNow )
                {   
                    // The price goes through Hurt, so it is blocked during the player's hurt
                    // cooldown and when life is exactly 0.
                    ArcadeController.manager.playerLife.Hurt(hitsNow, transform.position, gameObject);
                    hitsNow = 0;
                    Break();
                }
                else AudioPlayer.main.Play("Tap_Wrong");
                break;
            case BreakType.item:
                if(PowerUpManager.main.activePowups.Count >= Mathf.Max(hitsNow, 1) )
                {   
                    // The price is the number of power-ups held, at least one; one of them, at
                    // random, is paid.
                    PowerUpManager.RemovePowUp(PowerUpManager.main.activePowups[Random.Range(0, PowerUpManager.main.activePowups.Count)]);
                    hitsNow = 0;
                    Break();
                }
                else AudioPlayer.main.Play("Tap_Wrong");

                break;
        }
    }
    public void Respawn()
    {
        Reset();
    }
    public void Despawn()
    {

    }
    void OnBecameVisible()
    {
        
    }
    void OnBecameInvisible()
    {
        // Leaving view refills the count but neither reactivates the object nor clears isHit.
        hitsNow = hits;
        Display();
    }
}
