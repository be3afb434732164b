/*
 * Colors and patterns a background through GenericUIDisplay: a gradient is sampled at four points
 * and each sprite fills a slot named Patt plus its index.
 */
using UnityEngine;

[RequireComponent(typeof(GenericUIDisplay))]
public class LevelBGControl : MonoBehaviour
{
    GenericUIDisplay mainBG;
    Gradient mainGrad;

    void Awake()
    {
        mainBG = GetComponent<GenericUIDisplay>();
    }
    public void SetBg(Gradient newColor, Sprite[] patterns)
    {
        SetBg(newColor);
        SetBg(patterns);
    }
    public void SetBg(Gradient newColor)
    {
        // mainBG is null until Awake has run, so it is fetched here too.
        mainBG = mainBG == null ? GetComponent<GenericUIDisplay>() : mainBG;

        mainBG?.SetColor(newColor.Evaluate(0), "Bg");
        mainBG?.SetColor(newColor.Evaluate(.5f), "Grad");
        mainBG?.SetColor(newColor.Evaluate(.75f), "TopFill");
        mainBG?.SetColor(newColor.Evaluate(1), "TopGrad");
    }

    public void SetBg(Sprite[] patterns)
    {
        mainBG = mainBG == null ? GetComponent<GenericUIDisplay>() : mainBG;

        for (int i = 0; i < patterns.Length; i++)
        {
            mainBG.SetImg(patterns[i], string.Format("Patt{0}",i));
        }
    }
}
