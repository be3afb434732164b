/*
 * Moves a rigidbody character from keyboard, mouse or EventManager input, with coyote-time jumps,
 * a jump cut on release and gravity that rises with air time. jumptime is the shared clock:
 * FloorCheck and floor landings reset it, and Jump pushes it past coyoTime. Move, JumpCut,
 * FixedUpdate and OnCollisionStay2D all scale by it. OnEnable and OnDisable gate movement through
 * the moving flag and the event subscriptions.
 */
using UnityEngine;
using UnityEngine.Events;
public class PlayerMotionControl : MonoBehaviour
{
    public Animator anim;
    public Transform bod;
    public Rigidbody2D rigi;
    public float speedUp;
    public float coyoTime;
    public float jump;
    public float jumptime;
    public float jumpVar;
    public float gravity;
    float[] stats;
    public UnityEvent onJump;
    Vector2 mainDir;
    Vector3 scale_ss = Vector3.one;
    public AnimationCurve speedCurve;
    private bool moving = true;
    bool isGrounded;
    LayerMask floorLayer;
    
    float direction { get 
        {
        
            // Holding the left mouse button switches steering to the pointer's normalized x.
            if (Input.GetMouseButton(0))
            {
              return InputControl.normalizedPos.x;
            }
            else {
              return    Input.GetAxis("Horizontal");
            }
          
        }
    }


    private void Start()
    {
        speedUp = speedUp <= 0 ? 1 : speedUp;
        // Snapshots the inspector values once speedUp is fixed, so ReStat can restore them after
        // upgrades.
        stats = new float[] { speedUp, jump, gravity };
        floorLayer = (1 << LayerMask.NameToLayer("Floor"));
        rigi = rigi == null ? GetComponent<Rigidbody2D>() : rigi;
        // Called by hand because OnEnable may run before EventManager.main exists and skip the
        // subscription; OnDisable first drops the one OnEnable made if main was there.
        OnDisable();
        OnEnable();

    }

    void Update()
    {
        if (!moving || !enabled) { return; }

        if (Input.GetButtonDown("Horizontal") || Input.GetButton("Horizontal"))
        {
            Move();

        }

        // Jump is polled on every frame the button is held, but its own check lets it fire only
        // inside the coyote window while not rising.
        if (Input.GetButton("Jump"))
        {
            Jump();
        }
        if (Input.GetButtonUp("Jump") && !isGrounded)
        {               
            JumpCut();
        }

        anim.SetFloat("RunBlend",  isGrounded? rigi.velocity.magnitude/speedUp : 0);
        anim.SetFloat("Fall", rigi.velocity.y);
        // Air time counts in seconds.
        jumptime = FloorCheck() ? 0 : jumptime + Time.deltaTime;

    }

    private void FixedUpdate()
    {
        bod.localScale = rigi.velocity.magnitude > 1 ? Vector2.up + Vector2.right *(rigi.velocity.x < 0? -1: 1) : bod.localScale;
        // Gravity stays at the base value while rising faster than 1. Otherwise it triples and
        // adds air time: gravity 2 after 0.5 s in the air gives 6.5.
        rigi.gravityScale = rigi.velocity.y > 1 ?  gravity : (gravity * 3) + jumptime;
    }
    void Hold()
    {

        mainDir = Vector2.Lerp(mainDir, Vector2.zero, 0.01f);
    }

    void Move()
    {
        if (!enabled || !moving) { return; }
      
        // Speed is added per call only while under the speedUp cap. The push shrinks toward 85% as
        // air time passes coyoTime: coyoTime 0.1 and jumptime 0.6 give 0.925 × speedUp.
        rigi.velocity += Mathf.Abs(rigi.velocity.x) < speedUp ? (Vector2.right * direction * Mathf.Lerp(speedUp , speedUp*0.85f, jumptime - coyoTime)) : Vector2.zero;
        EventManager.Trigger("on_PlayerMove");
    }
    public void Jump()
    {
        if (!moving) { return; }

        if (jumptime < coyoTime && rigi.velocity.y <= 0) {

            onJump.Invoke();
            // Moves jumptime to at least coyoTime, so a held Jump cannot retrigger until jumptime
            // is reset.
            jumptime += coyoTime;
            rigi.position += Vector2.up*0.4f;
            anim.SetFloat("Fall", rigi.velocity.y);
            anim.SetTrigger("Jump");
            rigi.velocity = rigi.velocity * Vector2.right + Vector2.up * jump;
            isGrounded = false;
            EventManager.Trigger("on_PlayerJump");
        }
    }
    void JumpCut()
    {
        // Vertical speed is scaled by a factor clamped between jumptime and jumpVar. jumptime 0.2
        // and jumpVar 0.5 give 0.26, and from one second of air time onward the factor is jumpVar.
        rigi.velocity = rigi.velocity * Vector2.right + Vector2.up * rigi.velocity *Mathf.Lerp(jumptime, jumpVar, jumptime);

    }

    bool FloorCheck()
    {
        // The ray starts 0.1 below the pivot and reaches 0.075 further. While rising, the previous
        // isGrounded is kept.
        var places = Physics2D.Raycast(transform.position + Vector3.down*0.1f, Vector3.down,0.075f, floorLayer);
        isGrounded = rigi.velocity.y <= 0 ? places.collider != null : isGrounded;
        return isGrounded;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        switch (collision.gameObject.tag)
        {

            case "PickUp":
                break;

            case "Floor":
                if (collision.contacts[0].point.y < transform.position.y)
                {
                    anim.SetTrigger("Land");
                    AudioPlayer.main.Play("BounceB");
                    jumptime = 0;
                }
                break;

                case "Object":
                if (collision.contacts[0].normal.y > 0)
                {
                    rigi.gravityScale =  1;
                }
                break;

            case "Wall":
                // Horizontal speed reverses at triple strength and vertical speed is zeroed: vx 2
                // becomes -6.
                rigi.velocity = rigi.velocity * Vector2.left * 3;
                break;

            default:
                rigi.AddForce(-rigi.velocity+(rigi.position - collision.contacts[0].point) + (Vector2.up * rigi.velocity.magnitude));
                break;
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Floor")
        {
            // Each physics step against a non-floor object pulls the body down by the current air
            // time.
            rigi.velocity += Vector2.down * jumptime;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Floor")) {
            // Grounded clears isGrounded coyoTime seconds later, which gives the coyote window
            // after walking off an edge.
            Invoke("Grounded", coyoTime);
        }
        // floorLayer is a bit mask, so the layer index is turned into one.
        isGrounded = (1 << collision.gameObject.layer) ==  floorLayer;
    }
    Vector2 SlopeVelocity() {

        var slope = Physics2D.Raycast(transform.position, Vector2.down, 0.15f, floorLayer);
        if (slope.collider!= null && slope.normal != (Vector2)Vector3.up) {
            return new Vector2(slope.normal.x, -slope.normal.y);
        }
        return Vector2.zero;
    }

    public void Push() {

        // The result is (-vx, 2vy).
        rigi.velocity = rigi.velocity * Vector2.up *2 + rigi.velocity * Vector2.left;
    }

    void Grounded() {
        isGrounded = false;
    }

    public void ReStat()
    {
        speedUp = stats[0];
        jump = stats[1];
        gravity = stats[2];
        stats = new float[] { speedUp, jump, gravity };
    }

    void Hurting(float time)
    {

        if (time <= 0) { return; }
        // Cancelling first keeps repeated calls from stacking schedules; each call restarts the
        // trigger every time seconds.
        CancelInvoke("Hurting");
        InvokeRepeating("Hurting", 0, time);
    }

    void Hurting() {
        anim.SetTrigger("Hurting");
    }

    private void OnDisable()
    {
        moving = false;
        // Removing a handler that was never added leaves a C# event unchanged, so this is harmless
        // before OnEnable has subscribed.
        EventManager.onInputHoldSwipe -= Move;
        EventManager.onInputDown -= Jump;
    }
    private void OnEnable()
    {

        moving = true;
        if (EventManager.main != null) {
            EventManager.onInputHoldSwipe += Move;
            EventManager.onInputDown += Jump;
        }
    }
}
