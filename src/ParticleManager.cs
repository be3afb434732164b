/*
 * Keeps one shared instance of each particle prefab from the "Particles" resource folder, keyed by
 * name, and plays, emits or copies them on request. Awake instantiates each prefab as a child,
 * then builds the dictionary from every child, so child names must be unique or Add throws. Shared
 * instances are moved to the requested point before each play, so calls that use the same name
 * move a single system. Copies made by SpawnParticle are tracked in a list; PlaySpawned acts only
 * on listed copies, and RemoveSpawn drops a copy from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Febucci.UI.Core;
using TMPro;
using UnityEngine.Rendering;

public class ParticleManager : MonoBehaviour
{
    public static ParticleManager main;

    Dictionary<string, ParticleSystem> particles = new Dictionary<string, ParticleSystem>();
    List<ParticleSystem> spawnParticles = new List<ParticleSystem>();

    public SortingGroup sort;
    public Vector2 setPos;

    GameObject newP;

    void Awake()
    {
        // The first instance becomes main; any other instance still loads its own children.
        if(main == null) main = this;

        foreach (GameObject obj in Resources.LoadAll("Particles", typeof(GameObject)))
        {
            GameObject newObj = Instantiate(obj, Vector3.zero, Quaternion.identity, transform);
            newObj.name = obj.name;
        }

        // Children already in the scene are included, and a child without a ParticleSystem maps to
        // null.
        foreach(Transform obj in transform)
        {
            particles.Add(obj.name, obj.GetComponent<ParticleSystem>());
        }
    }

    public void Play(string pName)
    {
        Play(pName, setPos, Vector2.zero);
    }

    public void Play(string pName, Vector2 pos)
    {
        Play(pName, pos, Vector2.zero);
    }

    public void Play(string pName, Vector2 pos, Vector2 newAngle)
    {
        if(particles.ContainsKey(pName))
        {
            particles[pName].transform.position = pos;
            particles[pName].transform.position += Vector3.forward;
            // Turns the system so that its local up axis points along newAngle, with its forward
            // axis on world Z.
            particles[pName].transform.rotation = Quaternion.LookRotation(Vector3.forward,newAngle);
            particles[pName].Play();
        }
    }

    public void PlaySpawned(ParticleSystem vfx, Vector2 pos, Vector2 newAngle){
        if(spawnParticles.Contains(vfx))
        {
            vfx.transform.position = pos;
            vfx.transform.position += Vector3.forward;
            vfx.transform.rotation = Quaternion.LookRotation(Vector3.forward,newAngle);
            vfx.Play();
        }
    }

    /// <summary>
    /// Instantiates a copy under newParent, names it after the key, starts it and records it; an
    /// unknown name creates nothing.
    /// </summary>
    public ParticleSystem SpawnParticle(string pName, Vector2 pos, Transform newParent)
    {
        if(particles.ContainsKey(pName))
        {
            newP = Instantiate(particles[pName].gameObject, pos, Quaternion.identity, newParent);
            newP.name = pName;

            if(newP.GetComponent<ParticleSystem>() != null)
            {
                spawnParticles.Add(newP.GetComponent<ParticleSystem>());
                newP.GetComponent<ParticleSystem>().Play();
            }
        }

        // An unknown name spawns nothing and gives null.
        return particles.ContainsKey(pName) ? newP.GetComponent<ParticleSystem>() : null;
    }

    public void RemoveSpawn(ParticleSystem vfx)
    {
        if(spawnParticles.Contains(vfx))
        {
            spawnParticles.Remove(vfx);
        }
    }

    public void Position(Transform objPos)
    {
        setPos = objPos.position;
    }

    /// <summary>
    /// Emits the given count at pos without calling Play.
    /// </summary>
    public void Emit(string pName, Vector2 pos, int amount)
    {
        if(particles.ContainsKey(pName))
        {
            particles[pName].transform.position = setPos;
            particles[pName].transform.position = pos;
            particles[pName].Emit(amount);
        }
    }
}
