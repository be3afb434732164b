using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gun of the player and of shooter hazards: charges while enabled and fires every ShooterParticle it holds
/// each time the charge reaches the cooldown.
/// </summary>
public class ShooterControl : MonoBehaviour
{
    public float damage = 1;
    public float cooldown = 1;
    public float charge;
    public Transform target;
    public ShooterParticle gunNow;
    public List<ShooterParticle> guns = new List<ShooterParticle>();
    /// <summary>
    /// The inspector damage and cooldown, so Reset can restore them after upgrades.
    /// </summary>
    float[] stats;

    void Awake()
    {
        stats = new float[] { damage, cooldown };
        guns = new List<ShooterParticle>(GetComponentsInChildren<ShooterParticle>());
        gunNow = guns.Count > 0 ? guns[0] : null;
    }

    void Update()
    {
        charge += Time.deltaTime;
        if (charge >= cooldown)
        {
            Shoot();
            charge = 0;
        }
    }

    public void Shoot()
    {
        foreach (ShooterParticle gun in guns) gun.StartShoot(target);
    }

    public void Charge(float value)
    {
        charge += value;
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    public void UpdateDamage(float value, bool add, bool mult)
    {
        damage = mult ? damage * value : add ? damage + value : damage;
        foreach (ShooterParticle gun in guns) gun.SetBuff("damage", value, mult);
    }

    public void UpdateCooldown(float value, bool add, bool mult)
    {
        // As in ShooterParticle, an added cooldown buff shortens the delay between shots.
        cooldown = mult ? cooldown * value : add ? cooldown - value : cooldown;
        foreach (ShooterParticle gun in guns) gun.SetBuff("cooldown", value, mult);
    }

    public void CallShootOverTime(float power)
    {
        StartCoroutine(ShootOverTime(power));
    }

    IEnumerator ShootOverTime(float power)
    {
        for (int i = 0; i < power; i++)
        {
            Shoot();
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Takes a gun of that prefab name from the pool and mounts it under this object.
    /// </summary>
    public void AddGun(string gunName)
    {
        GameObject newGun = SpawnManager.main.RespawnObj(gunName, transform, transform.position);
        if (newGun != null) guns.Add(newGun.GetComponent<ShooterParticle>());
    }

    public void RemoveGun(string gunName)
    {
        DropGun(guns.Find(gun => gun != gunNow && gun.name == gunName));
    }

    /// <summary>
    /// Drops every added gun, keeping the first.
    /// </summary>
    public void ResetGuns()
    {
        while (guns.Count > 1) DropGun(guns[1]);
    }

    void DropGun(ShooterParticle gun)
    {
        if (gun == null) return;
        guns.Remove(gun);
        gun.Despawn();
    }

    public void Reset()
    {
        damage = stats[0];
        cooldown = stats[1];
        charge = 0;
        ResetGuns();
        foreach (ShooterParticle gun in guns) gun.ResetBuff();
    }
}
