/*
 * Keeps a health vector where x is current life, y the reset value and z the maximum, with heal,
 * hurt, push and kill. Start copies y and z so Reset can restore them. Hurt ignores calls during
 * the cooldown after a hit, while disabled or at zero life, and kills when life drops to zero or
 * below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LifeControl : MonoBehaviour, IDamage
{
    private float[] stats = new float[2];
    public bool check;
    public float coolDown;
    public Vector3 life;

    Rigidbody2D rigi;

    public UnityEvent OnPush;
    public UnityEvent OnHurt;
    public UnityEvent OnDie;
    public UnityEvent OnReset;

    void Start()
    {
        stats = new float[]{life.y, life.z};
        rigi = GetComponent<Rigidbody2D>();
        check = true;
        Reset();
    }
    public void Reset()
    {
        check = true;
        enabled = true;
        life.Set(stats[0], stats[0], stats[1]);
        OnReset.Invoke();
    }
    public void Vulnerable()
    {
        check = true;
    }
    public Transform getTransform()
    {
        return transform;
    }
    public void Heal(float heal)
    {
        if(!enabled) return;

        EventManager.Trigger("on_"+gameObject.tag+"Heal");
        // Healing caps at z; 3 of max 5 healed by 4 gives 5.
        life.Set(life.x + heal > life.z ? life.z : life.x + heal, life.y, life.z);
    }
    public void HealOverTime()
    {
        // Heals one point a second until life is full.
        StartCoroutine(HealOverTime(life.z - life.x, 1, 1));
    }
    IEnumerator HealOverTime(float duration, float amount, float speed)
    {
        for (float i = 0; i < duration; i+=speed)
        {
            Heal(amount);
            yield return new WaitForSeconds(speed);
        }
    }
    public void Hurt(float damage, Vector3 position, GameObject source = null)
    {
        if(!check || !enabled || life.x <= 0) return;
        
        EventManager.Trigger("on_"+gameObject.tag+"Hurt");
        check = false;
        // Vulnerable reopens hits after coolDown seconds.
        Invoke("Vulnerable", coolDown);
        life.Set(life.x - damage, life.y, life.z);
        if(life.x > 0) OnHurt.Invoke();
        if(life.x <= 0) Kill();
    }
    public void Push(float damage, Vector3 position)
    {
        if(!enabled) return;
        
        // Knocks the body away from position, scaled by 20, plus a fixed upward 300; damage is not
        // used.
        rigi?.AddForce((transform.position - position) * 20 + Vector3.up * 300);
    }
    public void Kill()
    {
        life.x = 0;
        OnDie.Invoke();
    }

}
