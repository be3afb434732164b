/*
 * Checks the camera controller's following, bounds, zoom, drag, target history and shake, the
 * AudioPlayer's name-keyed sound sources, and the ParticleManager's name-keyed particle systems.
 * Camera tests move the player and let frames run before reading the camera transform. Audio tests
 * read the sources through the players dictionary, keyed by clip name. Particle tests find systems
 * by object name.
 */
using UnityEngine;
using Xunit;

// The camera, audio by name, and particles by name.
public class MediaTests : GameTest
{
    /// <summary>
    /// This property hides UnityEngine.Camera inside the class, so Unity's camera is always named
    /// in full.
    /// </summary>
    static CameraControl Camera => CameraControl.main;

    [Fact]
    public void TheCameraFollowsItsTargetInsideTheLevelBounds()
    {
        Player.transform.position = new Vector3(100, 0);
        Run(3);
        // With the player far right, the camera must stop at bounds.max.x minus camSize.x. Back at
        // x 2, inside the bounds, it follows exactly.
        Assert.Equal(Camera.bounds.max.x - Camera.camSize.x, Camera.transform.position.x, 1);
        Player.transform.position = new Vector3(2, 1);
        Run(3);
        Assert.Equal(2, Camera.transform.position.x, 1);
    }

    [Fact]
    public void WithoutABackgroundTheCameraKeepsItsSizeAndFollows()
    {
        Camera.SetBoundsToBg(null);
        // With no background, the bounds become huge, the orthographic size is half of zoomStart,
        // and the camera follows the player to x 500.
        Assert.Equal(new Vector3(10000, 10000, 1), Camera.bounds.extents);
        Camera.SetOrthoSize();
        Assert.Equal(Camera.zoomStart * 0.5f, UnityEngine.Camera.main.orthographicSize);
        Player.transform.position = new Vector3(500, 300);
        Run(3);
        Assert.Equal(500, Camera.transform.position.x, 0);
    }

    [Fact]
    public void ZoomIsCappedAndEasedTo()
    {
        Camera.NewZoom(10);
        // A zoom of 10 is capped at zoomStart, and the camera eases to it within 3 seconds.
        Assert.Equal(Camera.zoomStart, Camera.zoomTarget);
        Run(3);
        Assert.Equal(Camera.zoomStart, UnityEngine.Camera.main.orthographicSize, 0);
    }

    [Fact]
    public void StatesTargetsAndShake()
    {
        Camera.SetDrag();
        // Drag is refused while following and allowed only after SetStop.
        Assert.Equal(CameraControl.CamStates.follow, Camera.state);
        Camera.SetStop();
        Camera.SetDrag();
        Assert.Equal(CameraControl.CamStates.drag, Camera.state);
        // Dragging moves halfway to the target less the pointer's world point, here the view's centre.
        Camera.transform.position = new Vector3(0, 0, -10);
        Player.transform.position = new Vector3(4, 2);
        Input.mousePosition = new Vector3(960, 540);
        Host.Step();
        // The camera moves to half of (4, 2) minus the world point at the view's centre, which is
        // the origin here, giving (2, 1).
        Assert.Equal(new Vector3(2, 1), Camera.transform.position);
        Camera.StopDrag();
        var other = new GameObject("Other").transform;
        Camera.SetTarget(other);
        // SetTarget remembers the player as the previous target, and PrevTarget restores it.
        Assert.Same(Player.transform, Camera.prevObj);
        Camera.PrevTarget();
        Assert.Same(Player.transform, Camera.targetObj);
        Vector3 still = Camera.transform.position;
        new GameObject("Fx").AddComponent<FxControl>().ScreenShake(1);
        Host.Step();
        // A shake must move the camera within one frame.
        Assert.NotEqual(still, Camera.transform.position);
        // Dragging with no target drags from the camera's own place.
        Camera.SetTarget(null);
        Camera.SetDrag();
        // This step only has to run without throwing.
        Host.Step();
    }

    [Fact]
    public void SoundsPlayByNameShiftPitchAndLoopsFade()
    {
        var audio = AudioPlayer.main;
        audio.Play("Pop");
        audio.Play("Nothing");
        // An unknown name plays nothing and must not throw; Pop counts one play.
        Assert.Equal(1, Plays("Pop"));
        audio.PlayShift("Bop", 1.5f, 2);
        Assert.InRange(audio.players["Bop"].pitch, 1.5f, 2);
        audio.PlayShift("Bop", 3, 4);
        // The first PlayShift sets a pitch within 1.5–2. A second call asking for 3–4 must leave
        // the pitch in that first range.
        Assert.InRange(audio.players["Bop"].pitch, 1.5f, 2);
        audio.FadeLoopIn("ShopTheme", 0.12f);
        Assert.True(audio.players["ShopTheme"].isPlaying);
        Run(2);
        // Fading in must reach volume 1 within 2 seconds. Fading out must reach 0 and stop the
        // source.
        Assert.Equal(1, audio.players["ShopTheme"].volume);
        audio.FadeLoopOut("ShopTheme", 0.12f);
        Run(2);
        Assert.Equal(0, audio.players["ShopTheme"].volume);
        Assert.False(audio.players["ShopTheme"].isPlaying);
        audio.PlayerVolume("Pop", 3, 1.2f);
        // Asked for volume 3, the source reads 1, the top of AudioSource's range; the pitch is
        // 1.2.
        Assert.Equal(1, audio.players["Pop"].volume);
        Assert.Equal(1.2f, audio.players["Pop"].pitch);
    }

    [Fact]
    public void ParticlesPlayEmitAndSpawnByName()
    {
        var particles = ParticleManager.main;
        particles.Play("Hit", new Vector2(3, 4));
        var hit = GameObject.Find("Hit").GetComponent<ParticleSystem>();
        // Play puts the system at the given point with z 1. Emit adds exactly 5 particles.
        Assert.Equal(new Vector3(3, 4, 1), hit.transform.position);
        Assert.True(hit.isPlaying);
        particles.Emit("Coins", Vector2.one, 5);
        Assert.Equal(5, GameObject.Find("Coins").GetComponent<ParticleSystem>().particleCount);
        particles.Position(Player.transform);
        particles.Play("Blood");
        // After Position is given the player, Play("Blood") goes to the player's position plus one
        // unit forward.
        Assert.Equal(Player.transform.position + Vector3.forward, GameObject.Find("Blood").transform.position);

        var spawned = particles.SpawnParticle("Blood", new Vector2(2, 2), Player.transform);
        Assert.Same(Player.transform, spawned.transform.parent);
        spawned.Stop();
        // A spawned system is parented to the given transform and replays through PlaySpawned.
        // After RemoveSpawn, PlaySpawned no longer starts it.
        particles.PlaySpawned(spawned, Vector2.zero, Vector2.up);
        Assert.True(spawned.isPlaying);
        particles.RemoveSpawn(spawned);
        spawned.Stop();
        particles.PlaySpawned(spawned, Vector2.zero, Vector2.up);
        Assert.False(spawned.isPlaying);
    }

    [Fact]
    public void ParticlesHomeToTheirTarget()
    {
        var system = Make<ParticleSystem>("Homing");
        var main = system.main;
        main.startLifetime = 1;
        var homing = system.gameObject.AddComponent<ParticleToTarget>();
        homing.target = Player.transform;
        homing.audioName = "Coins";
        system.Emit(3);
        var particles = new ParticleSystem.Particle[3];
        Host.Step();
        system.GetParticles(particles);
        float start = Vector3.Distance(particles[0].position, Player.transform.position);
        Run(0.5f);
        system.GetParticles(particles);
        // With a lifetime of 1, the particles must close to within a tenth of their starting
        // distance after half a second. The Coins sound plays only near the end of that lifetime,
        // after about 0.98 seconds.
        Assert.InRange(Vector3.Distance(particles[0].position, Player.transform.position), 0, start * 0.1f);
        Assert.Equal(0, Plays("Coins"));
        Run(0.48f);
        Assert.True(Plays("Coins") > 0);
    }
}
