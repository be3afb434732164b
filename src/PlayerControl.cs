/*
 * Player root that caches its motion, shooter and life components, tracks level and experience,
 * and enables, disables or resets all three together.
 */
using UnityEngine;


[RequireComponent(typeof(PlayerMotionControl))]
[RequireComponent(typeof(ShooterControl))]
[RequireComponent(typeof(LifeControl))]

public class PlayerControl : MonoBehaviour, ISpawnable
{
    public int level = 1;
    public float expNow;
    public float baseExp = 10;
    public float ExpFill => (expNow / ExpMax);
    /// <summary>
    /// Needed experience grows slightly faster than linearly: with baseExp 10, level 1 needs 10 and
    /// level 2 about 22.2.
    /// </summary>
    public float ExpMax => baseExp * (Mathf.Pow(level, 1.15f));
    public PlayerMotionControl motion;
    public ShooterControl shooter;
    public LifeControl life;
    void Awake()
    {
        motion = motion == null ? GetComponent<PlayerMotionControl>() : motion;
        shooter = shooter == null ? GetComponent<ShooterControl>() : shooter;
        life = life == null ? GetComponent<LifeControl>() : life;

        expNow = 0;
        level = 1;
    }

    public void LevelUp() {
        LevelUp(1);
    }

    public void LevelUp(int value)
    {
        // Leftover experience is discarded rather than carried into the new level.
        expNow = 0;
        level += value;
    }

    public void SetEnable(bool state) {
        life.enabled = state;
        motion.enabled = state;
        shooter.enabled = state;
    }

    public void Respawn()
    {
        level = 1;
        expNow = 0;
        motion.ReStat();
        shooter.Reset();
        life.Reset();
    }

    public void Despawn()
    {

    }
}
