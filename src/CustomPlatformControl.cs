/*
 * Switches a platform on and off, copying the state to an Animator's isOn flag and firing
 * onActivate on each switch. Basic platforms turn on when touched, Flip platforms turn off value
 * seconds after contact, and Flicker platforms toggle every value seconds from Start. Level exit
 * runs Reset, which cancels pending invokes, turns the platform off and reactivates it.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody2D))]
public class CustomPlatformControl : MonoBehaviour
{
    public enum PlatType { Basic, Flip, Flicker, Slide, Exp }
    public PlatType type;
    public float value;
    public bool active;
    public UnityEvent onActivate;
    public LayerMask objMask;
    Rigidbody2D rigi;

    public void Start()
    {
        EventManager.onLevelExit += Reset;
        rigi = GetComponent<Rigidbody2D>();
        if(type == PlatType.Flicker) InvokeRepeating("Flicker", 0, value);
    }
    public void SetUp()
    {
        rigi.isKinematic = true;
        // Clearing first means only objMask's layers end up included in the body's contacts.
        rigi.includeLayers = 0;
        rigi.includeLayers = objMask;
    }
    public void Hit()
    {
        Hit(1);
    }
    void Hit(int value)
    {
    }

    public void TurnOn()
    {
        Switch(true);
    }

    public void TurnOff()
    {
        Switch(false);
    }

    void Switch(bool setActive)
    {
        active = setActive;
        GetComponent<Animator>()?.SetBool("isOn", active);
        onActivate.Invoke();
    }
    void Flicker()
    {
        Switch(!active);
    }
    public void Reset()
    {
        CancelInvoke();
        active = false;
        GetComponent<Animator>()?.SetBool("isOn", active);
        gameObject.SetActive(true);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        switch(type)
        {
            case PlatType.Basic:
                TurnOn();
                break;
            case PlatType.Flip:
                Invoke("TurnOff", value);
                break;
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
    }
}
