/*
 * Drives a single-body platformer character. Update reads jump and horizontal input against a
 * coyote-time window, and FixedUpdate shapes gravity, facing, the speed cap, the camera lookahead
 * and shot charge. Trigger keywords relayed through Collision decide landings and automatic shots
 * at enemies. The float isGrounded is the shared clock: it is zero while the ground trigger
 * touches the Floor layer and otherwise counts seconds upward. When dying is set, Hurt, Kill and
 * Revive form a damage cycle that returns the body to checkpos one second after a lethal hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class PalControl : MonoBehaviour, IDamage, ICollidable
{
    [Range(0.1f, 100)] public float acceleration = 50;
    [Range(0.1f, 100)] public float maxSpeed = 10;
    [Range(0.1f, 100)] public float maxLife = 5;
    [Range(0.1f, 100)] public float jump = 1;
    [Range(0.1f, 1)] public float coyoTime = 0.1f;
    [Range(0.1f, 100)] public float shootWait = 1;
    public List<ProjectileControl> bullets = new List<ProjectileControl>();


    public GameObject obj;
    public GameObject target;

    public Animator anim;
    public Rigidbody2D rigi;
    public Collider2D trigger;
    public Vector3 checkpos;
    RaycastHit2D groundHit;

    [Range(0f, 180f)]
    public float slopeAngle;
    LayerMask floor;
    public bool dying;

    public int jumps;


    public float life;
    public float charge;
    public float isGrounded;

    public AnimationCurve cameraCurve;

    bool charging;

    bool dead;
    private void Start()
    {
        life = maxLife;
        SetCheck();
        floor = LayerMask.GetMask("Floor");
        // The camera follows the lookahead target object when one is assigned, otherwise the body
        // itself.
        CameraControl.main.SetTarget(target != null? target.transform : gameObject.transform);
        TransitionManager.main.WipeWait();
    }
    void Update()
    {
        // Counts air time in frame seconds. With coyoTime 0.1 a jump still works for about 0.1 s
        // after walking off a ledge.
        isGrounded = trigger.IsTouchingLayers(floor) ? 0 : isGrounded + Time.deltaTime;
        anim.SetBool("Fall", (isGrounded > coyoTime));

        if (Input.GetButtonDown("Jump") && isGrounded < coyoTime) {   
           Jump();
        }

        if (Input.GetButton("Horizontal") || TouchManager.pointerDown) {
            Move();
        }
    }

    private void FixedUpdate()
    {

        // Gravity stays off inside the coyote window, then eases 5% per physics step toward 8.
        // From 0 it goes to 0.4, then 0.78, and so on, rather than snapping on.
        rigi.gravityScale = isGrounded > coyoTime ? Mathf.Lerp(rigi.gravityScale, 8, 0.05f) : 0;
        // Facing follows the sign of horizontal velocity and is left unchanged when that component
        // is exactly zero.
        transform.localScale = rigi.velocity.normalized.x == 0? transform.localScale : Vector3.up + (Vector3.right * (rigi.velocity.normalized.x > 0 ? 1: -1));
        // The lookahead offset is 0.95 times horizontal speed and 0.25 times vertical speed, and
        // only 15% of it is applied. At vx 10 the target sits about 1.4 units ahead.
        if (target != null) target.transform.position = Vector3.Lerp(transform.position, (Vector2)transform.position + (rigi.velocity * 0.25f + (rigi.velocity * Vector2.right * 0.7f)),0.15f);


        rigi.velocity = new Vector2(Mathf.Clamp(rigi.velocity.x, -maxSpeed, maxSpeed), rigi.velocity.y);
        anim.SetFloat("RunBlend", isGrounded <= coyoTime ? Mathf.Abs(rigi.velocity.x / maxSpeed): 0);
        Charge();
    }
    public void SetCheck()
    {
        checkpos = transform.position;
    }
    void Move() {
        rigi.velocity += Vector2.right * (TouchManager.pointerDown ? TouchManager.directionClamp.x : Input.GetAxis("Horizontal")) * acceleration * Time.deltaTime;
    }
    void Jump()

    {
        // Gravity is zeroed so FixedUpdate ramps it in again from nothing. Setting isGrounded to
        // exactly coyoTime closes the jump window until the trigger touches floor again, and Fall
        // stays off until air time passes it.
        rigi.gravityScale = 0;
        isGrounded = coyoTime;
        rigi.velocity = rigi.velocity*Vector2.right + Vector2.up *jump;
    }
    void Land() {

        isGrounded = 0;
        rigi.gravityScale = 0;
        anim.SetBool("Fall", false);
        anim.SetTrigger("Land");
        AudioPlayer.main.Play("BounceB");
        // Dust plays only when the body is not moving up, aimed along the flipped vertical part of
        // the velocity.
        if (rigi.velocity.y <= 0.1f) {
            ParticleManager.main.Play("FallLand", transform.position, -rigi.velocity.normalized * Vector2.up);
        }
        // A landing at -2 or faster keeps a small hop of jump*0.1 (0.1 with jump 1). Softer
        // landings just lose their vertical speed.
        rigi.velocity = rigi.velocity.y <= -2 ? rigi.velocity * Vector2.right + Vector2.up * jump * 0.1f : rigi.velocity * Vector2.right;
        Debug.Log("downvelocity: " +rigi.velocity.y.ToString());
    }
    bool SlopeCheck()
    {
        groundHit = Physics2D.Raycast(rigi.position, Vector2.down, 0.5f, floor);

        // Angle in degrees between the ground normal under the body and its up axis; flat ground
        // gives 0.
        float angle = Mathf.Acos(Vector2.Dot(groundHit.normal, transform.up))* Mathf.Rad2Deg;

        if (!groundHit) {
            return false;
        }

        return angle < slopeAngle; 
    }

    void Charge()
    {
        // Charge keeps rising while airborne or below shootWait, and stops only once it has passed
        // shootWait while grounded. Inside FixedUpdate, Time.deltaTime is the fixed step.
        charge += charge > shootWait && isGrounded == 0 ? 0: Time.deltaTime;
    }

    void Shoot(GameObject targetObj)
    {

        // Bullets fire in list order from 1.2 units above the body. The first one whose Shoot
        // reports success ends the loop, unless it is a spray bullet, which lets later bullets
        // fire too.
        foreach (ProjectileControl bullet in bullets) {
            if (bullet.Shoot(gameObject, transform.position + (Vector3.up * 1.2f), targetObj, targetObj.transform.position)){
                charge = 0;
                anim.SetTrigger("Shoot");
                AudioPlayer.main.Play("Bark");
                ParticleManager.main.Play("FallLand", transform.position, Vector2.zero);
                if (!bullet.spray) { break;  }
            }
        }
    }

    public void Hurt(float damage, Vector3 position, GameObject source)
    {
        // Damage applies only while life is positive, and Kill runs only on the first drop to zero
        // or below. With maxLife 5 and hits of 2, life goes 3, 1, -1 and dies on the third hit.
        life -= life > 0 ? damage: 0;
        anim.SetTrigger("Hurt");
        AudioPlayer.main.Play("Hurt");
        ParticleManager.main.Play("Hit", transform.position, Vector2.zero);
        if (!dead && life <= 0) {
            Kill();
        }
    }

    public void Push(float damage, Vector3 position)
    {
        // Knockback speed grows with both damage and distance from the source: an offset of (1,0)
        // with damage 3 gives velocity (3,0).
        rigi.velocity = (transform.position - position) * damage;
    }

    public void Kill()
    {
        AudioPlayer.main.Play("Hurt");
        ParticleManager.main.Play("Blood", transform.position, Vector2.zero);
        // With dying false, only the sound and blood play and the body stays in control. Otherwise
        // physics stops, the screen wipes and Revive is called by name one second later.
        if (dying)
        {
            dead = true;
            rigi.simulated = false;
            anim.SetBool("Dead", true);
            TransitionManager.main.WipeConfig(null, 0, 0.5f);
            TransitionManager.main.Wipe();
            Invoke("Revive", 1);
        }
    }
    public void Revive()
    {
        life = maxLife;
        dead = false;
        rigi.simulated = true;
        // Returns to the position stored at Start or by the last SetCheck.
        transform.position = checkpos;
        anim.SetBool("Dead", false);
    }

    public Transform getTransform()
    {
        return transform;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first contact point is tested, and it must lie below the body's center.
        if (collision.gameObject.CompareTag("Floor") && collision.contacts[0].point.y < rigi.position.y)
        {
            Land();
        }
    }
    public void Collision(Collider2D collider, Collision2D collision, string keyword)
    {

        switch (keyword)
        {
            case "TrigEnter":
                // A relayed trigger passes the collider: only floor whose top is below the body counts.
                if (collider.gameObject.CompareTag("Floor") && collider.bounds.max.y < rigi.position.y)
                {
                    Land();
                }
                break;

            // While an enemy stays in the targeting trigger the charge pose holds. A shot fires
            // each time charge reaches shootWait, and Shoot resets charge to zero.
            case ("TargetTrigStay"):
                if (collider.gameObject.CompareTag("Enemy"))
                {
                    anim.SetBool("Charge", true);
                    if (charge >= shootWait)
                    {
                        Shoot(collider.gameObject);
                    }
                }
                break;

            case "TargetTrigExit":
                if (collider.gameObject.CompareTag("Enemy"))
                {
                    anim.SetBool("Charge", false);
                }
                break;



        }
    }

}
