/*
 * Editor menu tools that lay out a level from child shape objects. AdjustMains fits the walls,
 * floor and top named Main and the background to width and height; AdjustPlataforms sizes other
 * platforms near their predecessor and spreads them across the width. FillLevel, FillDecos and
 * SetTheme spawn platforms, scatter decorations and color everything from a LevelTheme. Object
 * names decide which step touches each object.
 */
using UnityEngine;
using System.Collections.Generic;
using Custom.CTools;

public class LevelGenerator : MonoBehaviour
{
    [Range(.01f, 1000)]
    public float height;
    [Range(.01f, 1000)]
    public float width;
    public Vector2 platsMin = Vector2.one;
    public Vector2 platsMax = Vector2.one;
    public SpriteRenderer spriteBG;
    public List<ShapeController> mainPlats = new List<ShapeController>();
    List<BasePlataform> plats = new List<BasePlataform>();
    public LevelTheme theme;

    [ContextMenu("Adjust Mains")]
    void AdjustMains()
    {
        // Does nothing until width, height and at least one main platform are set.
        if (width <= 0 || height <= 0 || mainPlats.Count <= 0) return;

        foreach (ShapeController mainPlat in mainPlats)
        {
            if(mainPlat.name.Contains("Main"))
            {
                if(mainPlat.name.Contains("Wall"))
                {
                    mainPlat.sizeY = height;
                    // Walls sit half the width from center; names containing _L go left, so width
                    // 20 puts them at -10 and 10.
                    mainPlat.transform.localPosition = new Vector2(width * (mainPlat.name.Contains("_L") ? -1 : 1) * .5f, 0);
                }
                else if(mainPlat.name.Contains("Floor"))
                    mainPlat.sizeX = width;
                else if(mainPlat.name.Contains("Top"))
                {
                    mainPlat.sizeX = width;
                    mainPlat.transform.localPosition = new Vector2(0, height);
                }
                mainPlat.UpdateSplines();
            }
        }
        spriteBG.size = new Vector2(width, height);
        spriteBG.transform.localPosition = new Vector2(0, height * .5f);
    }
    [ContextMenu("Adjust Plats")]
    void AdjustPlataforms()
    {
        if (width <= 0 || height <= 0 || mainPlats.Count <= 0) return;

        BasePlataform prev = null;
        plats.Clear();

        // Counts every child platform, Main ones included, and sets the spacing below.
        float length = transform.GetComponentsInChildren<BasePlataform>().Length;
        float offset = 0;
        foreach (BasePlataform plat in transform.GetComponentsInChildren<BasePlataform>())
        {
            if(!plat.name.Contains("Main"))
            {
                // Starts from the previous platform's size, or a random one for the first, plus a
                // random step up to platsMax either way.
                plat.sizeX = (prev != null ? prev.sizeX : Random.Range(platsMin.x, platsMax.x)) + Random.Range(-platsMax.x, platsMax.x);
                // Out-of-range sizes wrap to the opposite limit, then truncate; with min 2 and max
                // 6, 7.5 becomes 2, 1.3 becomes 6 and 4.8 becomes 4.
                plat.sizeX = (int)(plat.sizeX > platsMax.x ? platsMin.x : plat.sizeX < platsMin.x ? platsMax.x : plat.sizeX);
                offset += plat.sizeX;

                plat.sizeY = (prev != null ? prev.sizeY : Random.Range(platsMin.y, platsMax.y)) + Random.Range(-platsMax.y, platsMax.y);
                plat.sizeY = (int)(plat.sizeY > platsMax.y ? platsMin.y : plat.sizeY < platsMin.y ? platsMax.y : plat.sizeY);
                // A height equal to the previous one is lowered by platsMin.y so neighbors differ.
                plat.sizeY = plat.sizeY == prev?.sizeY ? plat.sizeY - platsMin.y : plat.sizeY;

                plat.UpdateSplines();
                plat.SetSort(-(int)plat.sizeY);
                prev = plat;
            }
        }
        offset *= -.45f;
        prev = null;
        foreach (BasePlataform plat in transform.GetComponentsInChildren<BasePlataform>())
        {
            if(!plat.name.Contains("Main"))
            {
                // Position is sibling index times width over length, starting 0.35 of the width
                // left of center; width 20 with 10 children puts index 3 at -7 + 6 = -1.
                plat.transform.position = new Vector3(width * -.35f + plat.transform.GetSiblingIndex() * (width / length), plat.transform.position.y, 0);
                // From the second on, each is nudged left or right at random by 0.3 of the
                // previous platform's width.
                plat.transform.position = new Vector3(prev != null ? plat.transform.position.x + (Random.Range(0,2) == 1 ? prev.sizeX : -prev.sizeX) * .3f : plat.transform.position.x, plat.transform.position.y, 0);
                prev = plat;
                plats.Add(plat);
            }
        }
    }
    [ContextMenu("Add Plats")]
    void FillLevel()
    {
        // One platform per platsMax.x of width, rounded up; width 20 and platsMax.x 6 gives 4.
        for (int i = 0; i < width / platsMax.x; i++)
        {
            SpawnManager.SpawnObj("BasePlat", transform, Vector2.zero);
        }
        foreach (ShapeController plat in GetComponentsInChildren<ShapeController>())
        {
            if(!mainPlats.Contains(plat) && plat.name.Contains("Plat"))
            mainPlats.Add(plat);
        }
    }
    [ContextMenu("FillDecos")]
    void FillDecos()
    {
        foreach (BasePlataform plat in GetComponentsInChildren<BasePlataform>())
        {
            foreach (SpriteRenderer child in plat.GetComponentsInChildren<SpriteRenderer>())
            {
                DestroyImmediate(child.gameObject);
            }
            for (int i = 0; i < plat.sizeX; i++)
            {
                SpawnManager.SpawnObj("SpriteDeco", plat.transform, Vector2.zero);
            }
            foreach (SpriteRenderer col in plat.GetComponentsInChildren<SpriteRenderer>())
            {
                // Random x between the first two edge points, resting edge size above the
                // platform's top.
                col.transform.localPosition= new Vector3(Random.Range(plat.EdgePoint(0).x, plat.EdgePoint(1).x), plat.EdgePoint(NodeSection.Top).y + plat.EdgeSize() , 0); 
            }
        }
    }
    [ContextMenu("Set Theme")]
    void SetTheme()
    {
        if(theme == null) return;

        FindObjectOfType<LevelBGControl>()?.SetBg(theme.gradientBg, theme.pattSprites);

        foreach (ShapeController plat in GetComponentsInChildren<ShapeController>())
        {
            foreach (UnityEngine.U2D.SpriteShapeController comp in plat.shapes)
            {
                switch(comp.name)
                {
                    case "Floor":
                        comp.spriteShape = theme.shapeProfile[0];
                        // Floor color follows height over platsMax.y, with odd sibling indexes .1
                        // further along; height 3 of 6 at index 1 samples 0.6.
                        comp.gameObject.GetComponent<UnityEngine.U2D.SpriteShapeRenderer>().color = theme.gradientPlat.Evaluate(plat.sizeY/platsMax.y + (plat.transform.GetSiblingIndex()%2 == 0 ? 0f : .1f));
                        break;
                    case "Top":
                        comp.spriteShape = theme.shapeProfile[1];
                        // Tops take a tenth of that fraction, so they stay near the gradient's
                        // start.
                        comp.gameObject.GetComponent<UnityEngine.U2D.SpriteShapeRenderer>().color = theme.gradientPlat.Evaluate(plat.sizeY/platsMax.y * .1f);
                        break;
                }
            }
        }
        foreach (SpriteRenderer render in GetComponentsInChildren<SpriteRenderer>())
        {
            switch(render.name)
            {
                case "Bounds":
                    render.color = theme.gradientBg.Evaluate(0);
                    break;
                case "SpriteDeco":
                    // Decorations cycle through gradient stops 0, .25, .5 and .75 by sibling
                    // index.
                    render.color = theme.gradientDeco.Evaluate(Mathf.Repeat(render.transform.GetSiblingIndex(), 4) / 4);
                    render.sprite = theme.decoSprites[Random.Range(0, theme.decoSprites.Length)];
                    break;
            }
        }
    }
}
