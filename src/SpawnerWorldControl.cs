using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerWorldControl : SpawnerControl{

    public Vector2[] spawnPoints = new Vector2[0];
    public int amount = 1;
        static List<SpawnerWorldControl> spawnersActive = new List<SpawnerWorldControl>();
    public bool spawning;
    SpriteRenderer rend;
    void Start(){
        EventManager.onLevelExit += Stop;

        rend = GetComponent<SpriteRenderer>();
    }
    void Stop(){
        spawning = false;
        CancelInvoke();
        StopAllCoroutines();
    }
    public void Spawning(){
        if(gameObject.activeSelf && !spawning && rend.isVisible){
            StartCoroutine(SpawnOverTime(spawnNames, spawnPoints, amount, delay, false, false,false));
        }
    }

    public IEnumerator SpawnOverTime(string[] spawns, Vector2[] spawnPoints, float amount, float spawnTime, bool levellimit, bool random, bool endless){
        while (amount > 0){
            spawning = true;
            if(ArcadeController.manager.gameState == ArcadeController.GameState.Play){
            
            int posId = Random.Range(0, spawnPoints.Length);
            int spawnId = levellimit ? Mathf.Clamp(ArcadeController.manager.wave, 0, spawns.Length-1) : Mathf.Clamp(Random.Range(0, spawns.Length),0, spawns.Length-1);

            ParticleManager.main.Play(vfx, (Vector2)transform.position + spawnPoints[posId]);
            yield return new WaitForSeconds(delay);
            AudioPlayer.main.Play("Bop");

            if(random){
                SpawnManager.main.RespawnObj(spawns[Random.Range(0, spawnId)],null,(Vector2)transform.position + spawnPoints[posId]);
            }else{
                SpawnManager.main.RespawnObj(spawns[spawnId],null,(Vector2)transform.position + spawnPoints[posId]);
            }
            
            amount = endless ? 1 : amount - 1;

            ArcadeController.manager.UpdateTxt();
            }
            yield return new WaitForSeconds(spawnTime + Random.Range(0.25f, 1));
        
        }
        Invoke("Spawning", time);
        spawning = false;
    }
    void OnBecameVisible(){
        if(!spawning)Spawning();
    }
    #if UNITY_EDITOR
        void OnDrawGizmos() {
            Gizmos.color = Color.black*.5f + Color.red + Color.green;
            Vector2 pos = transform.position;
           
            for (int i = 0; i < spawnPoints.Length; i++){
                Gizmos.DrawWireSphere(pos + spawnPoints[i], .3f);
            }
        }
    #endif

}
