/*
 * Turns a ParticleSystem into a gun whose particles are bullets. baseData holds the configured
 * stats; buffData is a working copy that SetBuff changes. Each change calls SetValues, which
 * rebuilds the main, emission, shape and collision modules from buffData. Hits report through an
 * event and hurt any LifeControl they strike. Respawn and Despawn restore the stats for pooled
 * reuse.
 */
using System;
using UnityEngine.Rendering;
using UnityEngine;

public class ShooterParticle : MonoBehaviour, ISpawnable{

    public Sprite gunIcon;
    public LayerMask shootMask;
    public float arcOffset;
    public ShooterData baseData;
    public ShooterData buffData;
    public ParticleSystem ps;

    ParticleToTarget homing;
    LifeControl enemy;

    [ContextMenu("SetValues")]
    private void Start() {
        ps = GetComponent<ParticleSystem>();
        ps.Stop();
        SetValues();
    }

    [ContextMenu("ResetData")]
    public void ResetBuff(){
        ResetBuff(baseData);
    }
    /// <summary>
    /// ShooterData is a class, so buffData gets a fresh instance before the copy; otherwise later
    /// buffs would change baseData through the shared reference.
    /// </summary>
    void ResetBuff(ShooterData newBuff){
        buffData = new ShooterData();
        buffData.PassData(newBuff);
        SetValues();
    }
    public void SetBuff(int combo){
        // Picks one of six stats at random and applies combo through the replace path.
        string[] callings = "damage,speed,lifeTime,minCount,maxCount,cooldown".Split(",");
        string call = callings[UnityEngine.Random.Range(0, callings.Length)];
        SetBuff(call, combo, false, true);
    }

    public void SetBuff(string key, float value){
        SetBuff(key, value, false, true);
    }
    /// <summary>
    /// Three-argument form never replaces. With mult true, damage 5 and value 2 give 10; with mult
    /// false, they give 7.
    /// </summary>
    public void SetBuff(string key, float value, bool mult){
        SetBuff(key, value, mult, false);
    }
    public void SetBuff(string key, float value, bool mult, bool replace){
        // Returns before SetValues: damage is read only when a particle hits, so the particle
        // modules need no rebuild.
        if(key == "damage"){
            buffData.damage = replace ? baseData.damage + value : buffData.damage;
            buffData.damage += mult ? 0 : value;
            buffData.damage *= mult ? value : 1;
            return;
        }
        
        if(key == "speed"){
            buffData.speed = replace ? baseData.speed + value : buffData.speed;
            buffData.speed += mult ? 0 : value;
            buffData.speed *= mult ? value : 1;
        }
        if(key == "lifeTime"){
            buffData.lifeTime = replace ? baseData.lifeTime + value : buffData.lifeTime;
            buffData.lifeTime += mult ? 0 : value;
            buffData.lifeTime *= mult ? value : 1;
        }
        if(key == "minCount"){
            buffData.minCount = replace ? baseData.minCount + value : buffData.minCount;
            buffData.minCount += mult ? 0 : value;
            buffData.minCount *= mult ? value : 1;
        }
        if(key == "maxCount"){
            buffData.maxCount = replace ? baseData.maxCount + value : buffData.maxCount;
            buffData.maxCount += mult ? 0 : value;
            buffData.maxCount *= mult ? value : 1;
        }
        if(key == "cooldown"){
            buffData.cooldown = replace ? baseData.cooldown + value : buffData.cooldown;
            // Additive mode subtracts here, so a positive value shortens the cooldown: 2 with
            // value 0.5 becomes 1.5.
            buffData.cooldown -= mult ? 0 : value;
            buffData.cooldown *= mult ? value : 1;
        }
        if(key == "valueNoise"){
            buffData.valueNoise = replace ? baseData.valueNoise + value : buffData.valueNoise;
            buffData.valueNoise += mult ? 0 : value;
            buffData.valueNoise *= mult ? value : 1;
        }
        if(key == "arc"){
            buffData.arc = replace ? baseData.arc + value : buffData.arc;
            buffData.arc += mult ? 0 : value;
            buffData.arc *= mult ? value : 1;
        }
        if(key == "orbit"){
            buffData.orbit = replace ? baseData.orbit + value : buffData.orbit;
            buffData.orbit += mult ? 0 : value;
            buffData.orbit *= mult ? value : 1;
        }

        // An unknown key changes nothing, but the system is still stopped, cleared and rebuilt.
        SetValues();
    }

    public void StartShoot(){
        ps.Play();
    }
    /// <summary>
    /// Aims first so the first burst already uses the new direction.
    /// </summary>
    public void StartShoot(Transform newTarget){
        SetTarget(newTarget);
        ps.Play();
    }
    public void StopShoot(){
        ps.Stop();
    }
    public void SetTarget(Transform newTarget){
        // With flat set, only the horizontal offset counts, so the shot points straight left or
        // right.
        newTarget = newTarget != null && buffData.align ? newTarget : this.transform;
        transform.rotation = !buffData.flat ? Quaternion.LookRotation(Vector3.forward, newTarget.position-transform.position) : Quaternion.LookRotation(Vector3.forward, (newTarget.position.x-transform.position.x)*Vector3.right);
    }
    public void SetValues(){
        // Stops and clears first, since Unity does not accept a new duration while the system is
        // playing.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ParticleSystem.MainModule main = ps.main;
        main.duration = buffData.cooldown;
        // valueNoise is a fraction of the maximum. For example, speed 10 and noise 0.8 give a
        // random start speed between 8 and 10.
        main.startSpeed = new ParticleSystem.MinMaxCurve(buffData.speed*buffData.valueNoise, buffData.speed);
        main.startLifetime = new ParticleSystem.MinMaxCurve(buffData.lifeTime*buffData.valueNoise, buffData.lifeTime);
        
        ParticleSystem.EmissionModule emi = ps.emission;
        ParticleSystem.VelocityOverLifetimeModule vel = ps.velocityOverLifetime;
        
        ParticleSystem.Burst burst = new ParticleSystem.Burst();
        // Resets the burst list to one default entry before the type decides the final list.
        emi.SetBursts(new ParticleSystem.Burst[1]);

        vel.orbitalZ = buffData.orbit;

        switch (buffData.type){
            // Covers the non, Single and Charge types: one burst of minCount to maxCount
            // particles.
            default:
                burst.count = new ParticleSystem.MinMaxCurve(buffData.minCount, buffData.maxCount);
            emi.SetBurst(0, burst);
            break;
            // Spreads maxCount bursts across one lifetime, each of 1 to minCount particles. For
            // example, lifeTime 2 and maxCount 4 give times 0, 0.5, 1 and 1.5.
            case ShooterData.ShootType.Burst:
            main.duration = buffData.cooldown*buffData.maxCount;
            emi.SetBursts(new ParticleSystem.Burst[(int)buffData.maxCount]);
            burst.count = new ParticleSystem.MinMaxCurve(1, buffData.minCount);
            float step = buffData.lifeTime/buffData.maxCount;
            for (int i = 0; i<emi.burstCount; i++){
                burst.time = (i)*step;
                emi.SetBurst(i, burst);
            }
            break;
            case ShooterData.ShootType.Auto:
            // The cast truncates, so maxCount 3.7 gives 3 bursts.
            emi.SetBursts(new ParticleSystem.Burst[(int)buffData.maxCount]);
            burst.count = buffData.minCount;
            for (int i = 0; i<emi.burstCount; i++){
                // The bursts fill half the cooldown. For example, cooldown 2 and maxCount 4 give
                // times 0, 0.25, 0.5 and 0.75.
                burst.time = (i)*(buffData.cooldown/buffData.maxCount)*0.5f;
                emi.SetBurst(i, burst);
            }
            break;
            case ShooterData.ShootType.Spread:
                burst.count = new ParticleSystem.MinMaxCurve(buffData.minCount, buffData.maxCount);
            emi.SetBurst(0, burst);
            break;

        }

        ParticleSystem.ShapeModule sha = ps.shape;
        sha.arc = buffData.arc;
        // Centres the arc on arcOffset: an arc of 90 is rotated by -45, so it spans 45 degrees on
        // each side.
        sha.rotation = new Vector3(0, 0, -(buffData.arc*0.5f)+arcOffset);
        sha.arcMode = buffData.shootmode;

        ParticleSystem.CollisionModule col = ps.collision;
        col.collidesWith = shootMask;
    }

    void OnParticleCollision(GameObject other){
        // The event fires for every hit, including objects without LifeControl, and its name
        // includes this object's tag.
        EventManager.Trigger("on_BulletHit"+tag);
        enemy = other.GetComponent<LifeControl>();
        enemy?.Hurt(buffData.damage, Vector2.zero, gameObject);
    }
    /// <summary>
    /// When false, Despawn keeps the object in place and only restores its stats and transform.
    /// </summary>
    public bool despawn = true;
    public void Respawn(){
        ResetBuff();
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
    public void Despawn(){
        if(despawn){
            // Detaches before pooling so the object does not stay under its old parent.
            transform.parent = null;
            SpawnManager.Despawn(gameObject);
            transform.localScale = Vector3.one;
        }else{
            Respawn();
        }
    }
}

[Serializable]
public class ShooterData{
    public enum ShootType{
        non,
        Single,
        Burst,
        Auto,
        Spread,
        Charge,   
    }
    public ShootType type;
    public ParticleSystemShapeMultiModeValue shootmode;
    [Range (0, 100)] [SerializeField] public float damage;
    [Range (0, 100)] [SerializeField] public float speed;
    [Range (0, 100)] [SerializeField] public float lifeTime;
    [Range (0, 100)] [SerializeField] public float minCount;
    [Range (0, 100)] [SerializeField] public float maxCount;
    [Range (0, 100)] [SerializeField] public float cooldown;
    [Range (0, 1)] [SerializeField] public float valueNoise;
    [Range (0, 360)] [SerializeField] public float arc;
    [Range (0, 100)] [SerializeField] public float orbit;
    public bool align;
    public bool flat;

    /// <summary>
    /// Copies every field, so the receiver shares no state beyond enum and value copies.
    /// </summary>
    public void PassData(ShooterData replaceData){
        type = replaceData.type;
        shootmode = replaceData.shootmode;
        damage = replaceData.damage;
        speed = replaceData.speed;
        lifeTime = replaceData.lifeTime;
        minCount = replaceData.minCount;
        maxCount = replaceData.maxCount;
        cooldown = replaceData.cooldown;
        valueNoise = replaceData.valueNoise;
        orbit = replaceData.orbit;
        arc = replaceData.arc;
        flat = replaceData.flat;
        align = replaceData.align;
        
    }
}
