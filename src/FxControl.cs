/*
 * Gives public hooks for particles, sound, a camera target and a 0.3-second screen shake.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FxControl : MonoBehaviour
{
    public SpriteRenderer rend;

    void Start()
    {
        rend = rend == null ? GetComponent<SpriteRenderer>() : rend;
    }

    public void PlayParticle(string p)
    {
        // Particles and sound play only while the sprite is visible to some camera, so off-screen
        // objects stay silent.
        if (rend.isVisible) ParticleManager.main.Play(p, transform.position, Vector2.zero);
    }

    public void PlaySFX(string s)
    {
        if (rend.isVisible) AudioPlayer.main.Play(s);
    }

    public void SetCamTarget(GameObject obj)
    {
        CameraControl.main?.SetTarget(obj.transform);
    }

    public void ScreenShake(float magnitude)
    {
        CameraControl.main?.StartCoroutine(CameraControl.main.Shake(.3f, magnitude));
    }
}
