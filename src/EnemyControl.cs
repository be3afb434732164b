/*
 * Drives a pooled enemy with a Rigidbody2D. Every physics step moves it toward targetPos according
 * to the current AttackType motion and counts down a wait timer; when the timer wraps, it performs
 * the attack, picks a new target point and chooses a new random attack. Base stats are captured
 * once into stats. ReStat rescales them by a danger level shared by all enemies, either on Respawn
 * or for every active enemy through Danger. Player contact deals damage through the player's
 * IDamage via Touch, while stomp attacks hit an area when they land with raised gravity.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(LifeControl))]
public class EnemyControl : MonoBehaviour, ISpawnable,ICollidable {
    /// <summary>
    /// Shared by all enemies; SetDanger adds to it or, with set true, replaces it.
    /// </summary>
    public static int danger;
    public enum mobState { touch, shooter }
    public List<mobState> state = new List<mobState>();
    public AttackType[] attacks = new AttackType[0];
    public ShooterParticle[] guns = new ShooterParticle[0];
    public AttackType attackNow;
    LifeControl health;
    public Rigidbody2D rigi;
    public Animator anim;
    public Vector2 targetPos;
    public Transform target;
    public LayerMask targetLayer;
    public string targetTag;
    [Range(0f,10000f)] public float maxlife;
    [Range(0f, 100f)] public float damage;
    [Range(0f, 100f)] public float speed;
    [Range(0f, 100f)] public float wait;
    [Range(0f, 100f)] public float gravity=1;
    /// <summary>
    /// Base values in the order wait, speed, damage, maxlife, gravity, filled only on the first
    /// Start so that later Respawn calls scale from the unscaled originals.
    /// </summary>
    private float[] stats;
    public bool visible = false; float waitNow = 0f; bool onDamage = false; bool move = false;
    IDamage targetDam;
    // Start is called before the first frame update
    void Start() {
        waitNow = wait;
        enabled = true;
        rigi.simulated = true;
        gameObject.SetActive(true);
        rigi.gravityScale = gravity;
        attackNow = (attacks.Length == 0) ? attackNow : attacks[0];
        // With more than one level wave the first aim point is the player's position; otherwise
        // the current targetPos is the base. Retarget swaps in target's position when a target is
        // set.
        targetPos = Retarget(ArcadeController.manager.levelWaves.Length > 1 ? ArcadeController.manager.player.transform.position : (Vector3)targetPos);

        health = GetComponent<LifeControl>();
        health.life.Set(maxlife, maxlife, maxlife);
        stats = (stats == null) ? new float[] { wait, speed, damage, maxlife, gravity } : stats;
    }

    public static void SetDanger(int value, bool set = false) { danger = set ? value : danger + value; }

    private void FixedUpdate() {
        if (!enabled) { return; }
        waitNow = (waitNow > 0) ? waitNow -= Time.fixedDeltaTime : waitNow;
        switch (attackNow.move) {
            default:
                // Motions without their own case get a unit-length velocity straight at the
                // target.
                rigi.velocity = (targetPos - rigi.position).normalized;
                break;
            case AttackType.Motion.walk:
                // Steering applies only while not falling and at least 1 unit away. Horizontal
                // speed is then capped at speed and vertical speed is kept, e.g. speed 3 turns (5,
                // 2) into (3, 2).
                if (rigi.velocity.y >= 0 && Vector2.Distance(targetPos, rigi.position) >= 1) {
                    rigi.velocity += (targetPos - rigi.position).normalized * Vector2.right * speed;
                    rigi.velocity = Vector2.ClampMagnitude(rigi.velocity * Vector2.right, speed) + rigi.velocity * Vector2.up;
                }
                break;
            case AttackType.Motion.run:
                if (rigi.velocity.y >= 0 && Vector2.Distance(targetPos, rigi.position) >= 1) {

                    rigi.velocity += (targetPos - rigi.position).normalized * Vector2.right * speed;
                    // Velocity is rescaled to at most targetDis, and when farther than targetDis
                    // it is also held to speed; once falling or within 1 unit, a new point is
                    // chosen instead.
                    rigi.velocity = Vector2.ClampMagnitude(rigi.velocity.normalized * attackNow.targetDis, Vector2.Distance(targetPos, rigi.position) <= attackNow.targetDis ? attackNow.targetDis : speed);
                } else targetPos = Retarget(targetPos);
                break;
            case AttackType.Motion.hover:
                rigi.AddForce((targetPos - rigi.position).normalized * speed);
                break;
            case AttackType.Motion.fly:
                // Force grows with the offset until the offset reaches targetDis in length, so the
                // pull peaks at targetDis times speed.
                rigi.AddForce(Vector2.ClampMagnitude(targetPos - rigi.position, attackNow.targetDis) * speed);
                break;
            case AttackType.Motion.jet:
                rigi.AddForce(Vector2.ClampMagnitude(targetPos - rigi.position, attackNow.targetDis) * speed);
                break;
            case AttackType.Motion.jump:
                rigi.velocity += Vector2.zero;
                break;
        }
        // The timer reaches zero roughly every wait seconds and is refilled here, which makes the
        // check below true on exactly that step; e.g. wait 0.5 with 0.02 s steps acts about every
        // 25 steps, and wait 0 acts every step.
        waitNow = (waitNow <= 0) ? wait : waitNow;
        // Facing flips only when horizontal speed exceeds 1, setting the x scale to 1 or -1 by
        // direction.
        transform.localScale = (Vector2.right * rigi.velocity).magnitude > 1 ? Vector2.up + (rigi.velocity.x > 0 ? Vector2.right : Vector2.left) : transform.localScale;
        if (wait == waitNow) {
            switch (attackNow.type) {
                case AttackType.Type.stomp:
                    // Quadrupled gravity while falling marks a stomp, which OnCollisionEnter2D
                    // detects by gravityScale exceeding gravity.
                    rigi.gravityScale = rigi.velocity.y >= 0 ? gravity : gravity * 4;
                    break;
                case AttackType.Type.shoot:
                    Shoot();
                    break;
            }
            switch (attackNow.move) {
                case AttackType.Motion.jump:
                    // Jumps only when not falling faster than 1 unit per second, adding upward
                    // speed plus the capped offset to the target.
                    rigi.velocity += (rigi.velocity.y >= -1) ? Vector2.up * speed + Vector2.ClampMagnitude(targetPos - rigi.position, attackNow.targetDis) : Vector2.zero;
                    break;
                case AttackType.Motion.jet:
                    rigi.AddForce(Vector2.ClampMagnitude(targetPos - rigi.position, attackNow.targetDis) * speed);
                    break;
            }
            targetPos = Retarget(targetPos);
            // The trigger is named after the motion, or is empty when wait is 0.
            anim?.SetTrigger(waitNow > 0 ? attackNow.move.ToString() : "");
            ReAttack();

        }

    }
    /// <summary>
    /// Pauses play, points the camera at this enemy, reports the death and schedules GameWin on the
    /// controller after 5 seconds.
    /// </summary>
    public void BossKill() {
        ArcadeController.manager.Pause();
        CameraControl.main.SetTarget(transform);
        EventManager.main.EnemyDeath(transform,(int)maxlife);
        ArcadeController.manager.Invoke("GameWin", 5);
    }
    /// <summary>
    /// Start reruns setup with the stats already captured, then life is reset and stats are
    /// rescaled to the current danger.
    /// </summary>
    public void Respawn() {
        Start();
        health?.Reset();
        ReStat(danger);
    }
    public static void Danger(int dangerValue) {
        // Uses only the given value, not the shared danger field, and FindObjectsOfType skips
        // inactive, despawned enemies.
        EnemyControl[] mobs = FindObjectsOfType<EnemyControl>();
        foreach (EnemyControl mob in mobs) { mob.ReStat(dangerValue); }
    }
    private void ReStat() { ReStat(danger); }
    /// <summary>
    /// Needs stats from Start. With danger 4, base speed 2 becomes 3, damage 1 becomes 3 and
    /// maxlife 10 becomes 14; gravity is not rescaled.
    /// </summary>
    private void ReStat(int value) {
        // Wait is divided by the danger value; e.g. base wait 2 with danger 4 gives 0.5.
        wait = stats[0] / (value > 0 ? value : 1);
        speed = stats[1] + value * .25f;
        damage = stats[2] + value * .5f;
        maxlife = stats[3] + value;
        health.life.Set(maxlife, maxlife, maxlife);
    }
    public void Despawn() { SpawnManager.Despawn(gameObject); }
    public Transform getTransform() { return transform; }

    public void Touch() { Touch(1); }
    /// <summary>
    /// Relies on targetDam being set by the caller, and clears it afterwards so one contact lands
    /// one hit.
    /// </summary>
    public void Touch(float damage) {
        if (targetDam != null) {
            targetDam.Hurt(damage, rigi.position, this.gameObject);
            targetDam.Push(rigi.mass, rigi.position);
        }
        targetDam = null;
    }

    public void Shoot() {
        if (guns.Length >= 1) {
            // A random gun fires at target; with no guns, nothing happens.
            guns[UnityEngine.Random.Range(0, guns.Length)].StartShoot(target);
            anim?.SetTrigger("Shoot");
            AudioPlayer.main.Play("Shoot");
            ParticleManager.main.Play("?", transform.position, Vector2.zero);
        }
    }
    public void Dash() {
    }
    public void Stomp() {
        AudioPlayer.main.Play(visible ? "BreakPuff" : "");
        ParticleManager.main.Play(visible ? "StompA" : "", rigi.position, Vector2.zero);
        // Returns after the first collider within 3 units that passes the tag test and carries
        // IDamage, so at most one target is hurt per stomp; effect names are empty unless visible.
        Collider2D[] hit = Physics2D.OverlapCircleAll(rigi.position, 3);
        foreach (var item in hit) {
            targetDam = (item.CompareTag(targetTag) || tag == "") ? item.gameObject.GetComponent<IDamage>() : null;
            if (targetDam != null) { targetDam.Hurt(damage, rigi.position, this.gameObject); return; }
        }
    }
    public void Die() {
        EventManager.main.EnemyDeath(transform, (int)maxlife);
        Despawn();
    }

    public void AttackSetup() {
        // Gravity depends on motion: walk and run use 1, while hover and unlisted motions use 0.
        // Fly only switches the collider to a trigger.
        switch (attackNow.move) {
            default:
                rigi.gravityScale = 0;
                break;
            case AttackType.Motion.walk:
                rigi.gravityScale = 1;
                break;
            case AttackType.Motion.run:
                rigi.gravityScale = 1;
                break;
            case AttackType.Motion.hover:
                rigi.gravityScale = 0;
                break;
            case AttackType.Motion.fly:
                GetComponent<Collider2D>().isTrigger = true;
                break;
        }
    }
    public void ReAttack() {
        // Picks uniformly at random, so the same attack can repeat; the Aggro flag is on only for
        // touch attacks.
        attackNow = (attacks.Length == 0) ? attackNow : attacks[UnityEngine.Random.Range(0, attacks.Length)];
        anim?.SetBool("Aggro", attackNow.type == AttackType.Type.touch);
    }
    Vector2 Retarget(Vector3 direction) {
        // With no target, the given point is the base.
        direction = (target != null) ? target.position : direction;
        // Fly without a target picks a random 3D point targetDis away, of which only x and y
        // survive the Vector2 return. Hover sidesteps targetDis left or right, or hovers targetDis
        // above the target when one is set.
        switch (attackNow.move) {
            case AttackType.Motion.fly:
                return (target == null) ? direction + UnityEngine.Random.onUnitSphere * attackNow.targetDis : direction;
            case AttackType.Motion.hover:
                return (target == null) ? direction + (UnityEngine.Random.Range(0, 2) == 1 ? Vector3.right : Vector3.left) * attackNow.targetDis :
                    direction + Vector3.up * attackNow.targetDis;
        }
        // Stomp attackers land targetDis to a random side of the point. Other attacks drift 1 unit
        // to a side when there is no target, and aim straight at the target when there is one.
        if (attackNow.type == AttackType.Type.stomp) return direction + (UnityEngine.Random.Range(0, 2) == 1 ? Vector3.right : Vector3.left) * attackNow.targetDis;
        return (target == null) ? direction + (UnityEngine.Random.Range(0, 2) == 1 ? Vector3.right : Vector3.left) : direction;
    }
    //IC
    public void Collision(Collider2D collider, Collision2D collision, string keyword) {
        switch (keyword) {
            case "FloorTrigExit":
                break;
        }
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        // Raises an event named after the other object's tag, e.g. "on_EnemyTouchPlayer".
        EventManager.Trigger("on_EnemyTouch" + collision.gameObject.tag);
        // Only a visible stomp landing, recognised by raised gravity, hurts by area here and skips
        // the tag handling.
        if ((attackNow.type == AttackType.Type.stomp) && (rigi.gravityScale > gravity) && visible) { Stomp(); return; }
        switch (collision.gameObject.tag) {
            case "Wall":
                // Zeroing the timer makes the next physics step act at once. Velocity bounces back
                // horizontally with a fixed upward push, e.g. x speed 2 becomes (-6, 3).
                waitNow = 0;
                rigi.velocity = (rigi.velocity * Vector2.left + Vector2.up) * 3;
                targetPos = (rigi.position + Vector2.Reflect(-rigi.velocity, collision.contacts[0].normal));
                return;
            case "Player":
                if (attackNow.type == AttackType.Type.touch) {
                    targetDam = collision.gameObject.GetComponent<IDamage>();
                    // Jumping touch attackers deal nothing while rising and 1 otherwise, not the
                    // damage field.
                    if (attackNow.move == AttackType.Motion.jump) {
                        Touch(rigi.velocity.y > 0 ? 0 : 1);
                        return;
                    }
                    Touch(damage);
                    return;
                }
                break;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        // Any collider with targetTag that enters this enemy's trigger becomes the target.
        if (collision.CompareTag(targetTag)) target = collision.gameObject.transform;
    }
    void OnBecameInvisible() {
        visible = false;
    }
    void OnBecameVisible() {
        // Becoming visible targets the player and restarts the wait timer.
        target = ArcadeController.manager.player.transform;
        waitNow = wait;
        visible = true;
    }
    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawCube((targetPos != Vector2.zero) ? targetPos : rigi.position, Vector2.one * .5f);
    }
}
/// <summary>
/// Serialized attack description; targetDis serves as both a distance cap and an offset in movement
/// and retargeting.
/// </summary>
[System.Serializable]
public class AttackType {
    public enum Type { non, touch, dash, stomp, shoot, explode }
    public enum Motion { non, walk, run, hover, fly, jump, jet }
    public Type type;
    public Motion move;
    [Range(0f, 100f)] public float targetDis;
}
