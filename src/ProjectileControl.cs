/*
 * A pooled 2D projectile. Shoot launches an inactive instance from a source toward a target object
 * or point. ReturnParent ends the flight by playing hit effects and then either destroying the
 * projectile or hiding it under the source for reuse. In flight, the Travel coroutine steers it
 * every 0.1 s when following and once a second otherwise, choosing orbit, random-jitter or spin
 * behaviour by bulletType, while FixedUpdate adds the orbit pull on each physics step. Collisions
 * deal damage through IDamage, to one object or to everything in a radius for area types; orbit
 * types survive a hit by spending one unit of lifeTime. The projectile is itself an IDamage, so
 * any hurt, push or kill just returns it.
 */
using Febucci.UI.Effects;
using Febucci.UI.Pro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ProjectileControl : MonoBehaviour, IDamage
{
    //Components
    public Rigidbody2D rigi;
    /// <summary>
    /// For orbitSource this is the shooter; Travel replaces a null target, or one tagged "Finish",
    /// with the projectile itself.
    /// </summary>
    public GameObject targetObj;
    private GameObject source;
    public SortingGroup sort;

    //Projectile Settings
    Vector3 targetPos;
    /// <summary>
    /// Launch point: the source's position, or the given position when there is no source.
    /// </summary>
    Vector3 startPos;
    /// <summary>
    /// Reset to maxLifeTime on each shot and on each return; only hits by orbit types lower it, one
    /// per hit.
    /// </summary>
    public float lifeTime { get; set; }

    [Range(0, 100)] public float damage;
    [Range(0, 100)] public float speed;
    /// <summary>
    /// Radius of the random launch spread, the jitter for the random type, and the orbit radius for
    /// orbit types.
    /// </summary>
    [Range(0, 100)] public float accuracy;
    /// <summary>
    /// Lerp fraction for steering: 0 keeps the current course, 1 snaps to the new one.
    /// </summary>
    [Range(0f, 1f)] public float followForce;
    [Range(0.1f, 100f)] public float maxLifeTime;

    public enum type
    {
        non,
        orbit,
        area,
        touch,
        touchArea,
        target,
        random,
        orbitSource,
        still
    }

    public type bulletType;

    public bool spray;

    public bool push;
    public bool destroy;
    public bool align;
    public bool follow;
    public bool orbit;


    public string particleName;
    public string sfxName;
    IDamage newDamage;
    int orbitPoint;

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        // A projectile that was never shot counts as its own source.
        source = source == null ? gameObject : source;
    }

    public bool Shootable()
    {
        // Inactive means free in the pool; an active projectile is in flight and refuses a new
        // shot.
        if (gameObject.activeSelf)
        {
            return false;
        }
        return true;
    }

    public bool Shoot(GameObject newSource, Vector3 sourcePos, GameObject newTarget, Vector3 newTargetPos)
    {
        if (!Shootable())
        {
            return false;
        }

        source = newSource;
        targetObj = bulletType == type.orbitSource ? source : newTarget;
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;


        // The explicit positions are used only when no object is given.
        startPos = source == null ? sourcePos : source.transform.position;
        targetPos = newTarget == null ? newTargetPos : newTarget.transform.position;

        lifeTime = maxLifeTime;

        // It sits beside the source under the source's parent rather than under the source, so the
        // source's own movement doesn't carry it.
        transform.parent = source == null ? null : source.transform.parent;
        // Spawns 1.1 units toward the target: from (0,0) toward (10,0), it appears at (1.1,0).
        transform.position = startPos + (targetPos - startPos).normalized * 1.1f;

        // The random spread is a unit-sphere point scaled by accuracy; its z part is dropped by
        // the 2D body, so the sideways kick is at most accuracy.
        rigi.velocity = (targetPos - startPos).normalized * speed + UnityEngine.Random.onUnitSphere * accuracy;
        // LookRotation with forward as the view axis turns the sprite's up axis along its flight.
        gameObject.transform.rotation = !align ? Quaternion.identity : Quaternion.LookRotation(Vector3.forward, rigi.velocity);
        AudioPlayer.main.Play("Shoot");
        StartCoroutine(Travel());

        return true;
    }

    /// <summary>
    /// With orbit set, each physics step pulls velocity toward the aim point times speed; the
    /// offset is not normalised, so the pull grows with distance.
    /// </summary>
    public void FixedUpdate()
    {
        //Orbit

        rigi.velocity = orbit ? Vector2.Lerp(rigi.velocity, (targetPos - transform.position) * speed, followForce) : rigi.velocity;
    }

    IEnumerator Travel()
    {
        // Backstop timer: the projectile returns after maxLifeTime seconds even if nothing hits
        // it; ReturnParent cancels the timer.
        this.Invoke("ReturnParent", maxLifeTime);

        while (lifeTime > 0)
        {
            // A non-orbiting shot that has nearly stopped is returned.
            if (rigi.velocity.magnitude <= 0.1f && !orbit)
            {
                ReturnParent();
            }
            targetObj = targetObj == null ? gameObject : targetObj.tag == "Finish" ? gameObject : targetObj;

            switch (bulletType)
            {
                case type.orbit:
                    OrbitPos();
                    break;
                case type.orbitSource:
                    OrbitPos();
                    break;
                default:
                    // Orbit types steer in OrbitPos; every other type spins at 100 × speed degrees
                    // per second unless aligned.
                    rigi.angularVelocity = !align ? 100 * speed : 0;
                    break;
            }

            // Following moves the aim point part of the way from the projectile toward the target,
            // for example halfway with followForce 0.5.
            targetPos = follow ? Vector3.Lerp(transform.position, targetObj != null ? targetObj.transform.position : targetPos, followForce) : targetPos;
            // The random type aims at the target plus a fresh offset of up to accuracy on each
            // tick.
            targetPos = bulletType == type.random ? targetObj.transform.position + UnityEngine.Random.onUnitSphere * accuracy : targetPos;
            rigi.velocity = follow ? Vector2.Lerp(rigi.velocity, (targetPos - transform.position).normalized * speed, followForce) : rigi.velocity;

            gameObject.transform.rotation = align ? Quaternion.LookRotation(Vector3.forward, rigi.velocity) : gameObject.transform.rotation;

            if (sort != null)
            {
                // Lower on screen draws in front: y 2.5 gives order -250.
                sort.sortingOrder = (int)(transform.position.y * -100f);
            }
            yield return new WaitForSeconds(follow ? 0.1f : 1f);
        }
    }

    private void OrbitPos()
    {
        // Within 1 unit of the aim point, the next of nine orbit points is chosen, 40° apart and
        // accuracy away from the target; index 8 wraps to 0, completing 360°.
        if (Vector2.Distance(targetPos, transform.position) <= 1f)
        {
            orbitPoint = orbitPoint + 1 > 8 ? 0 : orbitPoint + 1;
            targetPos = (targetObj != null ? targetObj.transform.position : targetPos) + Quaternion.AngleAxis(40 * orbitPoint, Vector3.forward) * Vector3.right * accuracy;
        }
        else
        {
            // When farther out, the aim point moves part of the way toward the target's centre
            // instead.
            targetPos = Vector3.Lerp(transform.position, targetObj != null ? targetObj.transform.position : targetPos, followForce); ;
        }
        rigi.velocity = Vector3.Lerp(rigi.velocity, (targetPos - transform.position) * speed, followForce);
    }

    public void ReturnParent()
    {
        // Already in the pool, so a second call from the timer, a hit or Hurt does nothing.
        if (Shootable()) { return; }

        StopAllCoroutines();
        CancelInvoke("ReturnParent");
        // This runs before velocity is cleared, so aligned shots emit particles opposite their
        // flight.
        ParticleManager.main.Play(particleName, transform.position, align ? -rigi.velocity : Vector2.zero);
        AudioPlayer.main.Play(sfxName);

        if (destroy)
        {
            // A shot with destroy set is removed instead of going back to the pool.
            Destroy(gameObject);
            return;
        }

        lifeTime = maxLifeTime;

        gameObject.SetActive(false);

        rigi.velocity = Vector2.zero;
        gameObject.transform.rotation = Quaternion.identity;
        // Goes back under the source, which Shoot had swapped for the source's parent; a
        // projectile that is its own source stays where it is.
        transform.parent = source != null && source != gameObject ? source.transform : transform.parent;
    }

    private void ResetPosition(Vector3 direction)
    {
        targetPos = transform.position - direction * speed;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // A shot with no source is its own, as in Start. Matching by name also ignores other
        // objects that share the source's name.
        source = source == null ? gameObject : source;
        if (collision.gameObject.name == source.name) { return; };

        // This may be null; BulletHit still ends or wears down the shot in that case.
        newDamage = collision.gameObject.GetComponent<IDamage>();
        switch (bulletType)
        {
            default:
                BulletHit(newDamage);
                Debug.Log("Bullet Collision: " + collision.gameObject.name + " " + source.name);
                break;
            // The target type ignores contact with anything but targetObj and keeps flying.
            case type.target:
                if(collision.gameObject == targetObj)
                {
                    BulletHit(newDamage);
                }
                break;
        }

        newDamage = null;

    }

    public Transform getTransform()
    {
        return transform;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
    }

    private void BulletHit(IDamage newDamage)
    {
        if (newDamage != null)
        {
            if (bulletType == type.area || bulletType == type.touchArea)
            {
                // The radius is 1 + damage, so damage 3 hits every IDamage within 4 units, except
                // the projectile itself and objects named like the source.
                foreach (Collider2D newCollider in Physics2D.OverlapCircleAll(transform.position, 1f + damage))
                {
                    var newCollision = newCollider.transform.name != source.name && newCollider.gameObject != gameObject ? newCollider.gameObject.GetComponent<IDamage>() : null;

                    if (newCollision != null)
                    {
                        newCollision.Hurt(damage, transform.position, gameObject);
                        newCollision.Push(damage, transform.position);
                    }
                }
            }
            else
            {
                // A direct hit pushes with speed, while area hits push with damage.
                newDamage.Hurt(damage, transform.position, gameObject);
                newDamage.Push(speed, transform.position);
            }

        }


        // Orbit types lose one lifetime unit per hit and retarget at their current spot; every
        // other type returns on its first hit.
        switch (bulletType)
        {
            case type.orbit:
                lifeTime -= 1;
                targetPos = transform.position;
                if (lifeTime <= 0)
                {
                    ReturnParent();
                }
                break;
            case type.orbitSource:
                lifeTime -= 1;
                targetPos = transform.position;
                if (lifeTime <= 0)
                {
                    ReturnParent();
                }
                break;
            default:
                ReturnParent();
                break;
        }
    }

    /// <summary>
    /// As an IDamage, any damage, push or kill just returns the projectile; Heal does nothing and
    /// Effect reports false.
    /// </summary>
    public void Hurt(float damage, Vector3 position, GameObject source)
    {
        ReturnParent();
    }
    public void Push(float damage, Vector3 position)
    {
        ReturnParent();
    }
    public void Kill()
    {
        ReturnParent();
    }
    public void Heal(float heal)
    {

    }

    public bool Effect(string type)
    {
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Shows the current aim point in the scene view.
        Gizmos.DrawCube(targetPos, Vector3.one * .2f);
    }

}
