using UnityEngine;

public class SpawnerArenaControl : MonoBehaviour
{
    public int amount = 1;

    public Vector2[] spawnPoints = new Vector2[0];

    #if UNITY_EDITOR
        void OnDrawGizmos() {
            Gizmos.color = Color.green;
            foreach (Vector2 point in spawnPoints){
                Gizmos.DrawSphere(point, 0.2f);
            }
        }
    #endif
}
