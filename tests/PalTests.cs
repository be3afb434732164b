/*
 * Builds the companion, its bark projectile and two collision relays by hand, then steps the host
 * and feeds it input, relayed trigger messages and damage, checking velocities, active states and
 * animator flags. Each component's fields are wired before the first Host.Step. Later checks
 * depend on what earlier steps left behind, so the order of steps within a test matters.
 */
using UnityEngine;
using Xunit;

// The companion follows, jumps, charges, shoots enemies seen through its relay, dies and revives.
public class PalTests : GameTest
{
    [Fact]
    public void TheCompanionMovesJumpsShootsDiesAndRevives()
    {
        // The start position matters: after dying and reviving, the companion is expected back at
        // exactly (0, -3.3).
        var pal = Make<PalControl>("Pal");
        pal.transform.position = new Vector3(0, -3.3f);
        pal.rigi = pal.gameObject.AddComponent<Rigidbody2D>();
        pal.anim = pal.gameObject.AddComponent<Animator>();
        pal.trigger = pal.gameObject.AddComponent<CircleCollider2D>();
        pal.target = new GameObject("PalTarget");
        pal.dying = true;
        var bark = Make<ProjectileControl>("Bark");
        bark.rigi = bark.gameObject.AddComponent<Rigidbody2D>();
        bark.speed = 5;
        bark.maxLifeTime = 2;
        bark.gameObject.SetActive(false);
        pal.bullets.Add(bark);
        // Only the sight relay carries the key Target; both relays forward to the companion
        // object.
        var sight = Make<CollisionRelay>("Sight");
        sight.relayObj = pal.gameObject;
        sight.key = "Target";
        var feet = Make<CollisionRelay>("Feet");
        feet.relayObj = pal.gameObject;
        Host.Step();
        Assert.Same(pal.target.transform, CameraControl.main.targetObj);
        Assert.Equal(0, pal.isGrounded);

        Input.SetButton("Horizontal", true);
        Input.SetAxis("Horizontal", 1);
        Host.Step(10);
        Input.SetButton("Horizontal", false);
        Assert.True(pal.rigi.velocity.x > 0);
        Input.SetButton("Jump", true);
        Host.Step();
        // One held step makes y velocity exactly jump, so the jump sets the velocity rather than
        // adding to it.
        Assert.Equal(pal.jump, pal.rigi.velocity.y);
        Input.SetButton("Jump", false);

        // The feet relay a trigger: floor above the body is no landing, floor below is.
        pal.rigi.velocity = Vector2.down * 5;
        feet.SendMessage("OnTriggerEnter2D", Game.gameLevel.plats[1].GetComponent<Collider2D>());
        Assert.Equal(-5, pal.rigi.velocity.y);
        feet.SendMessage("OnTriggerEnter2D", Game.gameLevel.plats[0].GetComponent<Collider2D>());
        // A landing below sets y velocity to a tenth of the jump speed, replacing the -5 fall.
        Assert.Equal(pal.jump * 0.1f, pal.rigi.velocity.y);

        var enemy = Spawn<EnemyControl>("Enemy", new Vector2(4, -3));
        // The first stay message leaves the bark inactive. After 1.2 s the same message fires it,
        // raises Charge and leaves charge between 0 and 0.1.
        sight.SendMessage("OnTriggerStay2D", enemy.GetComponent<Collider2D>());
        Assert.False(bark.gameObject.activeSelf);
        Run(1.2f);
        sight.SendMessage("OnTriggerStay2D", enemy.GetComponent<Collider2D>());
        Assert.True(bark.gameObject.activeSelf);
        Assert.True(pal.anim.GetBool("Charge"));
        Assert.InRange(pal.charge, 0, 0.1f);

        // The companion is moved away and stopped first, so the position check after revival shows
        // it is put back at its start rather than left where it fell.
        pal.transform.position = new Vector3(8, 8);
        pal.rigi.velocity = Vector2.zero;
        pal.Hurt(10, Vector3.zero, enemy.gameObject);
        Assert.False(pal.rigi.simulated);
        Assert.True(pal.anim.GetBool("Dead"));
        Run(1.1f);
        Assert.Equal(pal.maxLife, pal.life);
        Assert.Equal(new Vector3(0, -3.3f), pal.transform.position);
    }

    [Fact]
    public void WithoutACameraTargetTheCompanionStillClampsAndIsPushedAway()
    {
        var pal = Make<PalControl>("Pal");
        pal.rigi = pal.gameObject.AddComponent<Rigidbody2D>();
        pal.anim = pal.gameObject.AddComponent<Animator>();
        pal.trigger = pal.gameObject.AddComponent<CircleCollider2D>();
        Host.Step();
        pal.rigi.velocity = Vector2.right * 50;
        Host.Step(2);
        Assert.Equal(pal.maxSpeed, pal.rigi.velocity.x);
        pal.transform.position = new Vector3(8, 8);
        // The source at (7, 8) is one unit left of the companion at (8, 8), so a push of 2 gives
        // (2, 0). Velocity was maxSpeed on x just before, so Push sets the velocity rather than
        // adding to it.
        pal.Push(2, new Vector3(7, 8));
        Assert.Equal(new Vector2(2, 0), pal.rigi.velocity);
    }

    [Fact]
    public void ABarkNeedsNoSourceAndItsOldTimerLeavesTheNextShotAlone()
    {
        var bark = Make<ProjectileControl>("Bark");
        bark.rigi = bark.gameObject.AddComponent<Rigidbody2D>();
        bark.speed = 5;
        bark.maxLifeTime = 2;
        bark.gameObject.SetActive(false);
        var post = Make<BoxCollider2D>("Post");
        // Each shot is stopped by touching the post 0.5 s after it starts, so shots start at 0 s,
        // 0.5 s and 1 s. At 2.2 s the first shot's 2 s lifetime has passed, yet the third is still
        // active, so that old timer did not end the newer shot.
        for (int shot = 0; shot < 2; shot++)
        {
            Assert.True(bark.Shoot(null, Vector3.zero, null, Vector3.right * 10));
            Run(0.5f);
            Touch(bark, post);
            Assert.False(bark.gameObject.activeSelf);
        }
        bark.Shoot(null, Vector3.zero, null, Vector3.right * 10);
        Run(1.2f);
        Assert.True(bark.gameObject.activeSelf);
    }
}
