/*
 * Bumper that throws colliding or overlapping bodies along its own up axis, pops its scale, plays
 * sound and particles, and breaks after a set number of bounces. A bounce counts only when the
 * incoming direction passes AngleCheck. bouncelock then blocks further bounces until UnlockBounce
 * runs bounceTime seconds later.
 */
using UnityEngine;

public class PegControl : MonoBehaviour
{
    Vector2 pivot;
    Rigidbody2D mainRigi;
    Vector2 thorwDir;
    TargetJoint2D joint;
    [Range(-1, 1000)]
    public float angle =90;
    public string sfx;
    public string particle;
    [Range(0, 100)]
    public float bounceTime;
    [Range(0, 1000)]
    public float pushForce;
    [Range(-1, 100)]
    public int hits;
    bool bouncelock;
    float newAngle;
    public bool scale = true;
    private void Start()
    {
        thorwDir = Vector2.zero;
        mainRigi = GetComponent<Rigidbody2D>();
        pivot = transform.position;

        joint = GetComponent<TargetJoint2D>();
        if (joint != null) { 
            joint.target = transform.position;
        }


    }

   bool AngleCheck(Vector2 v1, Vector2 v2) {
        // Bounce passes v1 - v2 as the reverse of the body's travel. A body falling straight onto
        // an upright peg measures 0°, and one rising into it measures 180°. A negative angle
        // accepts every direction.
        newAngle = Vector2.Dot((v1 - v2).normalized, transform.up);
        newAngle = Mathf.Acos(newAngle) * Mathf.Rad2Deg;
        return newAngle < angle || angle < 0;

    }

    public void OnCollisionEnter2D(Collision2D collision) {


        Bounce(collision.gameObject.GetComponent<Rigidbody2D>());
    }
    private void FixedUpdate()
    {
        transform.localScale = Vector2.LerpUnclamped(transform.localScale, Vector2.one, 0.1f);
    }

    void BreakPeg() {
        AudioPlayer.main.Play("Explosion");
        ParticleManager.main.Play("Explosion", transform.position, Vector2.zero);
        gameObject.SetActive(false);
    }

    void Bounce(Rigidbody2D checkRigi) {

        if (checkRigi != null && !bouncelock)
        {

            if (AngleCheck(transform.position, (Vector2)transform.position + checkRigi.velocity.normalized))
            {

                AudioPlayer.main.Play(sfx);
                // FixedUpdate eases the scale back toward one by 10% per physics step.
                transform.localScale = scale? Vector2.one * 2.5f : transform.localScale;
                checkRigi.velocity += (Vector2)mainRigi.transform.up * pushForce;
                ParticleManager.main.Play("SideHit", checkRigi.transform.position, -checkRigi.velocity.normalized);
                // With hits 3 the peg breaks on the third bounce, with 0 it breaks on the first,
                // and with -1 the count never changes and it never breaks.
                hits -= hits > 0 ? 1 : 0;
                bouncelock = true;
               Invoke("UnlockBounce", bounceTime);

                if (hits == 0)
                {
                    BreakPeg();
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {

        Bounce(collision.gameObject.GetComponent<Rigidbody2D>());
    }
    private void UnlockBounce()
    {
        bouncelock = false;
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
    }
}
