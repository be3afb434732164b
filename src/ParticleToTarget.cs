/*
 * Pulls every live particle of a ParticleSystem straight toward a target so it arrives as its life
 * ends, and plays a sound near the end. Start resolves the target with GameObject.Find on
 * targetRoute and disables the component when no system is found.
 */
using UnityEngine;

public class ParticleToTarget : MonoBehaviour
{
    public string targetRoute;
    public Transform target;
    public string audioName;
    public ParticleSystem system;
    [Range(0.01f, 1)] private float lifetime;
    private static ParticleSystem.Particle particle;
    /// <summary>
    /// The buffer is shared, so at most 1000 particles are steered per system.
    /// </summary>
    static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];
    // Start is called before the first frame update
    void Start()
    {
        if (target == null && targetRoute != "") { target = GameObject.Find(targetRoute).transform; }
        system = (system == null) ? GetComponent<ParticleSystem>() : system;
        enabled = (system != null);
    }

    // Update is called once per frame
    Vector3 v1, v2, tarPosi;
    int count;
    void Update()
    {
        count = system.GetParticles(particles);
        for (int i = 0; i < count; i++) {
            particle = particles[i];
            v1 = system.transform.TransformPoint(particle.position);
            v2 = (target!=null)? target.transform.position:v1;
            // Each frame the particle is placed at the remaining life fraction of the gap from the
            // target, e.g. half its life left and a gap of 4 leave it 2 away.
            tarPosi = (v2 - v1) * (particle.remainingLifetime / particle.startLifetime);
            particle.position = system.transform.InverseTransformPoint(v2 - tarPosi);
            // Plays on every frame for each particle in its last 5 percent of life.
            if (particle.remainingLifetime < particle.startLifetime * .05f) playAudio();
            particles[i] = particle;
        }
        system.SetParticles(particles, count);
    }
    public void SetTarget(Transform newTraget) { target = newTraget; }
    void playAudio() { AudioPlayer.main.Play(audioName); }
}
