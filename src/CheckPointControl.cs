/*
 * Keeps one checkpoint active at a time and moves the player back to the active one when the
 * player falls. Touching a checkpoint activates it and deactivates the rest; level exit
 * deactivates it.
 */
using UnityEngine;

public class CheckPointControl : MonoBehaviour
{
    public Animator mainanim;
    bool active;
    public PlayerControl player { get { return ArcadeController.manager.player; } }
    void Start()
    {
        EventManager.main.onPlayerFall += Return;
        EventManager.onLevelExit += Deactive;
    }
    void Return()
    {
        if(active && player != null)
        {
            player.transform.position = transform.position + Vector3.up;
            ParticleManager.main.Play("CheckPoint", transform.position, Vector2.zero);
            AudioPlayer.main.Play("CheckPoint");
        }
    }
    public void Activate()
    {
        ActiveCheckPoint(true);
    }
    public void Deactive()
    {
        ActiveCheckPoint(false);
    }
    void ActiveCheckPoint(bool isActive)
    {
        active = isActive;
        mainanim.SetBool("Active", active);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject == player?.gameObject)
        {
            Activate();
            // FindObjectsOfType skips inactive objects, so a disabled checkpoint keeps whatever
            // state it had.
            foreach (CheckPointControl checkPoint in FindObjectsOfType<CheckPointControl>())
            {
                if(checkPoint != this) checkPoint.Deactive();
            }
        }
    }
}
