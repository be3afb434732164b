/*
 * Level prefab root. When it starts or is respawned it makes itself the controller's current level
 * and points camera, parallax and background at its own data. It then rebuilds its platform list
 * and spawn points and moves the player to startpoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldControl : MonoBehaviour, ISpawnable
{
    public SpriteRenderer spriteBG;
    public List<BasePlataform> plats;
    public Transform enemies;
    public Transform plataforms;
    public Vector2 startpoint;
    public ArcadeController.LevelData data;

    void Start() => SetUp();
    /// <summary>
    /// Does nothing, so Restart's sweep over ISpawnable leaves the level object as it is.
    /// </summary>
    public void Despawn() { }
    public void Respawn() => SetUp();

    [ContextMenu("SetLevel")]
    public void SetUp()
    {
        gameObject.SetActive(true);
        // Must come before the platform scan, since SetSpawnPos reads the manager's
        // gameLevel.plats, which is this list.
        ArcadeController.manager.gameLevel = this;
        ArcadeController.manager.waveTime = data.waveTime;
        CameraControl.main?.SetBoundsToBg(spriteBG);
        CameraControl.main?.SetOrthoSize();
        CameraControl.main?.SetTarget(ArcadeController.manager.player.transform);
        GetComponent<ParallaxControl>()?.SetTarget(CameraControl.main?.transform);
        FindObjectOfType<LevelBGControl>()?.SetBg(data.theme.gradientBg, data.theme.pattSprites);

        // Children are scanned again on each setup, so platforms added or removed since the last
        // spawn are picked up.
        plats.Clear();
        foreach (var hit in GetComponentsInChildren<BasePlataform>())
            if (!plats.Contains(hit)) plats.Add(hit);
        ArcadeController.manager?.SetSpawnPos();
        PlayerStarPos();
    }

    public void PlayerStarPos()
    {
        // A Vector2 assigned to position places the player at z 0.
        ArcadeController.manager.player.transform.position = startpoint;
    }

    [ContextMenu("SetBGTheme")]
    public void SetBGTheme()
    {
        FindObjectOfType<LevelBGControl>()?.SetBg(data.theme.gradientBg, data.theme.pattSprites);
    }

    [ContextMenu("Add Plats")]
    public void AddPlats()
    {
        plats.Clear();
        foreach (var hit in GetComponentsInChildren<BasePlataform>())
            if (!plats.Contains(hit)) plats.Add(hit);
    }
    
    public void OnHud() => HudisOn(true);
    public void OffHud() => HudisOn(false);
    public void HudisOn(bool isOn)
    {
        if (isOn)
            ArcadeController.manager.mainDisplay.OnGroup();
        else ArcadeController.manager.mainDisplay.OffGroup();
    }

    public void NextLevel()
    {
        ArcadeController.manager.GameWin();
    }
    public Vector2 baseDis = Vector2.one;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(startpoint, 1);
    }
}
