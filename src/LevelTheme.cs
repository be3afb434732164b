/*
 * Editor-created asset grouping the sprites, sprite shapes and color gradients for one level
 * theme.
 */
using UnityEngine;
using UnityEngine.U2D;

[CreateAssetMenu(menuName = "Custom/LevelTheme",fileName ="NewLevelTheme")]

public class LevelTheme : ScriptableObject
{
    public Sprite[] decoSprites,pattSprites;
    public SpriteShape[] shapeProfile;
    public Gradient gradientPlat,gradientDeco,gradientBg;
}
