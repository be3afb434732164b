/*
 * Damages or kills an IDamage target that touches the hazard, depending on type. Collision and
 * trigger contact both store the target in a static field, then hurt it, aim and fire a
 * ShooterControl at it, hurt it only when its approach passes the angle test, or kill it. Types
 * without a case do nothing on contact.
 */
using UnityEngine;

// Controls hazard types and applies their effect to targets on contact
public class HazardControl : MonoBehaviour
{
    public enum HazardType { sationary, directional, AOE, timed, moving, shooter, Kill}
    public HazardType type;
    /// <summary>
    /// Holds a world point, not a direction: Start sets it to the hazard's position and trigger
    /// contact to the body's.
    /// </summary>
    Vector2 dir = Vector3.zero;
    public GameObject targetCheck;

    public string sfx;
    public string vfx;

    [Range(0, 100)]
    public float damage = 1;
    [Range(0, 360)]
    public float angleCutoff;
    [Range(0, 100)]
    public float minSpeed;

    private float newAngle;
    /// <summary>
    /// Static, so the last target touched by any hazard is the one SetTarget and Kill act on.
    /// </summary>
    private static IDamage damageable;
    private bool actionLock;

    private ShooterControl shooter;

    void Start()
    {
        dir = transform.position;
        if (type == HazardType.shooter) shooter = GetComponent<ShooterControl>();
    }

    bool AngleCheck(Vector2 v1, Vector2 v2)
    {
        // v1 minus v2 points opposite the offset passed in, so on the trigger path a body falling
        // straight down onto a hazard whose up points up gives 0 degrees and passes any cutoff
        // above 0.
        newAngle = Vector2.Dot((v1 - v2).normalized, transform.up);
        newAngle = Mathf.Acos(newAngle) * Mathf.Rad2Deg;
        if(targetCheck) targetCheck.transform.position = v2;
        return newAngle < angleCutoff;
    }
    public void SetTarget()
    {
        shooter?.SetTarget(damageable?.getTransform());
    }
    // Executes the logic of a hazard
    void OnCollisionEnter2D(Collision2D collision)
    {
        damageable = collision.gameObject.GetComponent<IDamage>();
        if (damageable != null)
        {
            switch (type)
            {
                case HazardType.sationary:
                    Damage(damageable);
                    break;
                case HazardType.shooter:
                    shooter?.SetTarget(damageable.getTransform());
                    // Points an optional ParticleToTarget at the target just handed to the
                    // shooter.
                    GetComponent<ParticleToTarget>()?.SetTarget(shooter.target);
                    shooter.Shoot();
                    break;
                case HazardType.directional:
                    if (AngleCheck(transform.position, (Vector2)transform.position + collision.relativeVelocity.normalized)) Damage(damageable);
                    break;
                case HazardType.Kill:
                    Kill(damageable);
                    break;
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        damageable = collision.gameObject.GetComponent<IDamage>();
        if (damageable != null)
        {
            SetTarget();
            switch (type)
            {
                case HazardType.sationary:
                    Damage(damageable);
                    break;
                case HazardType.shooter:
                    shooter?.SetTarget(damageable.getTransform());
                    shooter?.Shoot();
                    break;
                case HazardType.directional:
                    dir = collision.attachedRigidbody.position;
                    // Trigger contact also requires the body to move faster than minSpeed.
                    if (AngleCheck(transform.position, (Vector2)transform.position + collision.attachedRigidbody.velocity) && collision.attachedRigidbody.velocity.magnitude > minSpeed) Damage(damageable);
                    break;
                case HazardType.Kill:
                    Kill(damageable);
                    break;
            }
        }
    }
    // Special logic for kill-type hazards
    void Kill(IDamage target)
    {
        target.getTransform().GetComponent<FxControl>().PlayParticle(vfx);
        target.getTransform().GetComponent<FxControl>().PlaySFX(sfx);
        if (target.getTransform() == ArcadeController.manager.player.transform)
        {
            // Hurts through the stored target, which here is the player.
            damageable.Hurt(1 , ArcadeController.manager.player.transform.position, gameObject);
            // After one second, PlayerFall runs when any checkpoint is in the scene; otherwise the
            // level's PlayerStarPos runs.
            if (FindObjectOfType<CheckPointControl>() != null) EventManager.main.Invoke("PlayerFall", 1);
            else ArcadeController.manager.gameLevel.Invoke("PlayerStarPos", 1);
        }
        // A target that is spawnable is also despawned.
        target.getTransform()?.GetComponent<ISpawnable>()?.Despawn();
    }
    // Deal damage in a controled way
    void Damage(IDamage damageable)
    {
        damageable.Hurt(damage , transform.position, gameObject);
    }
    void OnDrawGizmos()
    {
        // Red when the last angle test passed.
        Gizmos.color = newAngle < angleCutoff ? Color.red : Color.black;
        // dir holds a world point once Start has run; before that the hazard's own point is used.
        Gizmos.DrawCube(targetCheck != null ? targetCheck.transform.position : (Vector3)(dir != Vector2.zero ? dir : (Vector2)transform.position) , Vector2.one * .5f);
    }

}
