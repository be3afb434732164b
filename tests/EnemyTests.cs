/*
 * Checks enemy behaviour on pooled "Enemy" objects from the spawn system: scoring and drops on
 * death, contact and stomp damage, retargeting, shooting, walking and wall bounces, and stat
 * scaling by danger level. Each test spawns through the Enemy helper, which runs one frame so the
 * enemy's start-up has finished before its fields are changed or read.
 */
using UnityEngine;
using Xunit;

// Enemies move, attack by touch, stomp or shot, bounce off walls, scale with danger and die.
public class EnemyTests : GameTest
{
    static EnemyControl Enemy(Vector2 at)
    {
        var enemy = Spawn<EnemyControl>("Enemy", at);
        // Without this step the enemy's start-up would run later and overwrite the fields the
        // tests set.
        Host.Step();
        return enemy;
    }

    [Fact]
    public void DeathGivesScoreTimesTheRoundedUpComboAndDrops()
    {
        var enemy = Enemy(new Vector2(3, 0));
        int pickups = Count<PickupControl>();
        // Ten damage kills it. At combo 1 the score is 3. At combo 1.2 the next kill adds 6,
        // making 9, because 1.2 rounds up to 2 and 3 × 2 = 6.
        enemy.GetComponent<LifeControl>().Hurt(10, Vector3.zero);
        Assert.Equal(3, Game.scoreValue);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.True(Count<PickupControl>() > pickups);
        Game.combo = 1.2f;
        Enemy(new Vector2(3, 0)).GetComponent<LifeControl>().Hurt(10, Vector3.zero);
        Assert.Equal(9, Game.scoreValue);
    }

    [Fact]
    public void ATouchHurtsAndPushesThePlayerOncePerContact()
    {
        var enemy = Enemy(new Vector2(3, 0));
        // Zeroing the velocity first lets the assertion detect the push.
        Player.motion.rigi.velocity = Vector2.zero;
        Touch(enemy, Player);
        Assert.Equal(2, Player.life.life.x);
        Assert.NotEqual(Vector2.zero, Player.motion.rigi.velocity);
        // With a touch attack in jump motion and the enemy moving upward, a new contact after 1.1
        // seconds must still leave life at 2.
        enemy.attackNow = new AttackType { type = AttackType.Type.touch, move = AttackType.Motion.jump };
        enemy.rigi.velocity = Vector2.up;
        Run(1.1f);
        enemy.rigi.velocity = Vector2.up;
        Touch(enemy, Player);
        Assert.Equal(2, Player.life.life.x);
    }

    [Fact]
    public void AStompLandingHurtsTheTargetNearby()
    {
        var enemy = Enemy((Vector2)Player.transform.position + Vector2.right);
        enemy.attackNow = new AttackType { type = AttackType.Type.stomp };
        // Gravity four times normal makes the stomp land; the platform touch must cost the player,
        // one unit away, one life.
        enemy.rigi.gravityScale = enemy.gravity * 4;
        // Scenery that the overlap lists before the player does not stop the stomp.
        var crate = Make<BoxCollider2D>("Crate");
        crate.transform.SetParent(EventManager.main.transform);
        crate.transform.position = enemy.transform.position;
        Touch(enemy, Game.gameLevel.plats[0]);
        Assert.Equal(2, Player.life.life.x);
    }

    [Fact]
    public void WithoutATargetAnEnemyRetargetsNearItsPointAndPlaysItsMotion()
    {
        var enemy = Enemy(new Vector2(3, 0));
        // With no target, after its wait the enemy must choose a point within one unit of (10, 0)
        // and set its walk animation.
        enemy.target = null;
        enemy.targetPos = new Vector2(10, 0);
        Run(enemy.wait + 0.1f);
        Assert.InRange(enemy.targetPos.x, 9, 11);
        Assert.True(enemy.anim.GetBool("walk"));
        var bare = new GameObject("Bare");
        bare.SetActive(false);
        // Adding EnemyControl to an inactive bare object must still bring a Rigidbody2D.
        bare.AddComponent<EnemyControl>();
        Assert.NotNull(bare.GetComponent<Rigidbody2D>());
    }

    [Fact]
    public void AShooterFiresItsGunWhenItsWaitRunsOut()
    {
        var enemy = Enemy(new Vector2(3, 0));
        var gun = Spawn<ShooterParticle>("Gun2");
        enemy.guns = new[] { gun };
        enemy.attacks = new[] { new AttackType { type = AttackType.Type.shoot } };
        enemy.attackNow = enemy.attacks[0];
        // One frame is not enough to fire; the shot comes only after the enemy's wait has elapsed.
        Host.Step();
        Assert.False(gun.ps.isPlaying);
        Run(enemy.wait);
        Assert.True(gun.ps.isPlaying);
    }

    [Fact]
    public void WalkersHeadForTheirTargetAndBounceOffWalls()
    {
        var enemy = Enemy(new Vector2(3, 0));
        enemy.targetPos = new Vector2(10, 0);
        enemy.rigi.velocity = Vector2.zero;
        Host.Step(2);
        Assert.True(enemy.rigi.velocity.x > 0);
        var wall = Make<BoxCollider2D>("Wall");
        wall.tag = "Wall";
        enemy.rigi.velocity = new Vector2(2, 0);
        // Hitting a wall at (2, 0) with a leftward normal must give velocity (-6, 3) and a target
        // point of position + (-6, -3).
        Touch(enemy, wall, default, new ContactPoint2D(enemy.rigi.position + Vector2.right * 0.5f, Vector2.left));
        Assert.Equal(new Vector2(-6, 3), enemy.rigi.velocity);
        Assert.Equal(enemy.rigi.position + new Vector2(-6, -3), enemy.targetPos);
    }

    [Fact]
    public void ARespawnScalesWithDanger()
    {
        var enemy = Enemy(new Vector2(3, 0));
        // The despawned enemy is pooled and is the one returned by the next spawn. At danger 2 it
        // comes back with maxlife 5, speed 2.5, damage 2, wait 1, and full life of 5.
        enemy.Despawn();
        EnemyControl.SetDanger(2, true);
        Assert.Same(enemy, Spawn<EnemyControl>("Enemy"));
        Assert.Equal(new[] { 5f, 2.5f, 2, 1 }, new[] { enemy.maxlife, enemy.speed, enemy.damage, enemy.wait });
        Assert.Equal(5, enemy.GetComponent<LifeControl>().life.x);
        // After resetting to danger 0, Danger(4) must give wait 0.5 and speed 3.
        EnemyControl.SetDanger(0, true);
        EnemyControl.Danger(4);
        Assert.Equal(new[] { 0.5f, 3 }, new[] { enemy.wait, enemy.speed });
    }
}
