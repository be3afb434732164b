/*
 * Spawns pooled objects by name through SpawnManager around this object's position. It can spawn
 * at once in a burst, or over time with a coroutine. Each coroutine step plays an effect at a
 * chosen point, waits, plays a sound, spawns, counts down and refreshes the manager's text. It
 * only acts while the manager is in the Play state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerControl : MonoBehaviour{
    public string vfx;
    
    /// <summary>
    /// Reads the static manager on every access, so a replaced manager is picked up.
    /// </summary>
    ArcadeController manager { get { return ArcadeController.manager; } }

    public string[] spawnNames = new string[0];
    public float delay = 0.8f;
    public float time = 0;

    public string sfx;

    /// <summary>
    /// Zero or negative amounts spawn nothing.
    /// </summary>
    public void BurstSpawn(int amount){
        for (int i = 0; i < amount; i++){
            QuickSpawn();
        }
    }
    public void QuickSpawn(){
        SpawnManager.main.RespawnObj(spawnNames[Random.Range(0, spawnNames.Length)],null,this.transform.position);
    }

    public virtual IEnumerator SpawnOverTime(string[] spawns, Vector2[] spawnPoints, int amount, float time, bool levellimit, bool random, bool endless){
        // Steps taken outside Play spend nothing from amount but still wait time. An endless run
        // pins amount at 1, so the loop never ends.
        while (amount > 0){
            if(manager.gameState == ArcadeController.GameState.Play){
            int posId = Random.Range(0, spawnPoints.Length);
            // The wave picks the index and is clamped to the last entry: wave 7 with 3 names uses
            // index 2.
            int spawnId = levellimit ? Mathf.Clamp(manager.wave, 0, spawns.Length-1) : Mathf.Clamp(Random.Range(0, spawns.Length),0, spawns.Length);

            ParticleManager.main.Play(vfx, (Vector2)transform.position + spawnPoints[posId]);
            // This pause between the effect and the spawn uses the delay field, not the time
            // parameter.
            yield return new WaitForSeconds(delay);
            AudioPlayer.main.Play("Bop");

            if(random){
                // Random.Range excludes spawnId, so spawnId 0 always picks index 0.
                SpawnManager.main.RespawnObj(spawns[Random.Range(0, spawnId)],null,(Vector2)transform.position + spawnPoints[posId]);
            }else{
                SpawnManager.main.RespawnObj(spawns[spawnId],null,(Vector2)transform.position + spawnPoints[posId]);
            }
            
            amount = endless ? 1 : amount - 1;

            manager.UpdateTxt();
            }
            yield return new WaitForSeconds(time);
        }
        
    }
}
