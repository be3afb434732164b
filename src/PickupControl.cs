/*
 * A pooled pickup. When it touches an object tagged pickTarget, it applies its effect by type
 * through EventManager, emits pName particles counted by value, plays sfx and despawns.
 */
using UnityEngine;

public class PickupControl : MonoBehaviour,ISpawnable
{
    public enum pickType {non,heal,exp,coin,powerUp }
    public Rigidbody2D rigi;
    public pickType type;
    public string pickTarget;
    public string pName;
    public string sfx;
    public float value;
    // Start is called before the first frame update
    public virtual void Start()
    {
        
    }
    public virtual void Picked() {
        switch (type) {
            default:
                break;
            case pickType.heal:
                EventManager.main.PlayerHeal(value);
                EventManager.Trigger("on_PlayerHeart");
                break;
            case pickType.exp:
                EventManager.Exp(value);
                break;
            case pickType.coin:
                EventManager.Currency(value,name);
                break;
        }
        // Cancels the timed despawn set by Respawn so it cannot fire after pooling.
        CancelInvoke("Despawn");
        ParticleManager.main.Emit(pName, transform.position, (int)value);
        AudioPlayer.main.Play(sfx);

        Despawn();
    }
    public virtual void OnCollisionEnter2D(Collision2D collision) {
        if (collision.transform.CompareTag(pickTarget))  Picked();
    }
    public virtual void Respawn() {
        gameObject.SetActive(true);
        rigi.simulated = true;
        // Unless it is a power-up, each respawn scatters it with a random push of up to 15 and
        // despawns it after 30 to 34 whole seconds, since Random.Range with ints excludes the
        // upper bound.
        rigi.velocity += (type != pickType.powerUp) ? Random.insideUnitCircle * 15 : Vector2.zero;
        if (type != pickType.powerUp) Invoke("Despawn", Random.Range(30, 35));
    }

    public virtual void Despawn() {
        // Clears velocity before returning to the pool.
        rigi.velocity=Vector2.zero;
        SpawnManager.Despawn(gameObject); 
    }
}
