/*
 * Calls the level tools as the inspector would, directly or through SendMessage, and checks spline
 * points, colliders, sizes, positions, sorting orders and waypoints. Part makes a named child
 * holding one component and keeps its local transform. Shaped gives an owner one child spline
 * shaped as a unit square with grid 1, then loads it with LoadShapes.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.U2D;
using Xunit;

// The level building tools, called as the inspector calls them.
public class ToolTests : GameTest
{
    static T Part<T>(Component parent, string name) where T : Component
    {
        var part = new GameObject(name).AddComponent<T>();
        part.transform.SetParent(parent.transform, false);
        return part;
    }

    static ShapeController Shaped(ShapeController owner)
    {
        var shape = Part<SpriteShapeController>(owner, "Floor");
        // Points go in the order (0,0), (0,1), (1,1), (1,0), so index 2 is the top-right corner
        // and the top edge runs from index 1 to index 2.
        foreach (var point in new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) })
            shape.spline.InsertPointAt(shape.spline.GetPointCount(), point);
        owner.shapes = new[] { shape };
        owner.grid = 1;
        owner.updateSpline = true;
        owner.LoadShapes();
        return owner;
    }

    [Fact]
    public void ShapesScaleTheirSplinesAndPlatformsFollowTheirTopEdge()
    {
        var empty = Make<ShapeController>("Empty");
        empty.shapes = new SpriteShapeController[0];
        empty.updateSpline = true;
        empty.LoadShapes();
        // With no shapes, LoadShapes leaves ogSpline empty.
        Assert.Equal(0, empty.ogSpline.GetPointCount());

        var plat = (BasePlataform)Shaped(Make<BasePlataform>("Plat"));
        plat.sizeX = 2;
        plat.sizeY = 1;
        plat.UpdateSplines();
        // sizeX 2 and sizeY 1 stretch the unit square: index 2 at (1, 1) moves to (1 + 2, 1 + 1) =
        // (3, 2). The top edge from (0, 2) to (3, 2) becomes platPoints, closed back at its start,
        // and gives the edge collider its two points.
        Assert.Equal(new Vector3(3, 2), plat.shapes[0].spline.GetPosition(2));
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(3, 2), new Vector2(0, 2) }, plat.platPoints);
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(3, 2) }, plat.GetComponent<EdgeCollider2D>().points);
        plat.transform.position = new Vector3(1, 1);
        // At (1, 1), EdgePoint gives the world top-left: (0, 2) + (1, 1) = (1, 3).
        Assert.Equal(new Vector2(1, 3), plat.EdgePoint());
        plat.SetSort();
        Assert.Equal(-2, plat.GetComponent<SortingGroup>().sortingOrder);
    }

    [Fact]
    public void TheGeneratorSizesMainsFillsPlatformsDecoratesAndThemes()
    {
        var generator = Make<LevelGenerator>("Generator");
        generator.width = 20;
        generator.height = 10;
        generator.platsMin = new Vector2(2, 1);
        generator.platsMax = new Vector2(4, 3);
        generator.spriteBG = Part<SpriteRenderer>(generator, "Bounds");
        var wall = Shaped(Part<ShapeController>(generator, "Main_Wall_L"));
        var floor = Shaped(Part<ShapeController>(generator, "Main_Floor"));
        generator.mainPlats.AddRange(new[] { wall, floor });
        generator.SendMessage("AdjustMains");
        // With width 20 and height 10, the wall is 10 high and sits half the width to the left, at
        // x -10. The floor is 20 wide, and the background is 20 by 10, raised by half the height
        // to y 5.
        Assert.Equal(10, wall.sizeY);
        Assert.Equal(new Vector3(-10, 0), wall.transform.localPosition);
        Assert.Equal(20, floor.sizeX);
        Assert.Equal(new Vector2(20, 10), generator.spriteBG.size);
        Assert.Equal(new Vector3(0, 5), generator.spriteBG.transform.localPosition);

        generator.SendMessage("FillLevel");
        var plats = generator.GetComponentsInChildren<BasePlataform>();
        // FillLevel adds five platforms and lists each one in mainPlats, taking it from 2 to 7.
        Assert.Equal(5, plats.Length);
        Assert.Equal(7, generator.mainPlats.Count);
        generator.SendMessage("AdjustPlataforms");
        generator.SendMessage("FillDecos");
        foreach (var plat in plats)
        {
            // Widths stay within platsMin.x to platsMax.x. Each platform has one decoration per
            // whole unit of width, placed between its two edge points.
            Assert.InRange(plat.sizeX, 2, 4);
            var decos = plat.GetComponentsInChildren<SpriteRenderer>();
            Assert.Equal((int)plat.sizeX, decos.Length);
            foreach (var deco in decos)
            {
                // On the top edge: the template's corner at 0.5, scaled by grid 1 plus sizeY.
                Assert.Equal(0.5f * (1 + plat.sizeY), deco.transform.localPosition.y);
                Assert.InRange(deco.transform.localPosition.x, plat.EdgePoint(0).x, plat.EdgePoint(1).x);
            }
        }

        var theme = Game.gameLevel.data.theme;
        theme.decoSprites = new[] { new Sprite() };
        generator.theme = theme;
        generator.SendMessage("SetTheme");
        // One deco sprite is set so the theme's first sprite lands on the first decoration; the
        // background takes the gradient's start colour.
        Assert.Equal(theme.gradientBg.Evaluate(0), generator.spriteBG.color);
        Assert.Same(theme.shapeProfile[0], plats[0].shapes[0].spriteShape);
        Assert.Same(theme.decoSprites[0], plats[0].GetComponentsInChildren<SpriteRenderer>()[0].sprite);
    }

    [Fact]
    public void GridSnapParallaxSortingWaypointsAndSettingTheLevel()
    {
        var snap = Make<SnapToGrid>("Snap");
        snap.snapGrid = Make<Grid>("Grid");
        snap.childDig = true;
        var child = Part<SpriteRenderer>(snap, "Child").transform;
        var grandchild = Part<SpriteRenderer>(child, "Grandchild").transform;
        child.position = new Vector3(2.7f, 3.2f);
        grandchild.position = new Vector3(1.5f, 4.5f);
        // childDig lets the snap reach the grandchild too.
        snap.SendMessage("OnValidate");
        Assert.Equal(new Vector3(2, 3), child.position);
        Assert.Equal(new Vector3(0, 4), grandchild.position);

        var parallax = Make<ParallaxControl>("Parallax");
        parallax.mainBounds = Make<SpriteRenderer>("Main");
        parallax.mainBounds.size = new Vector2(20, 10);
        var layer = Part<SpriteRenderer>(parallax, "Layer");
        layer.size = new Vector2(10, 4);
        parallax.paralels = new[] { new ParalelObj { boundsRef = layer, clamp = new Vector2(0.5f, 0.5f) } };
        parallax.target = Player.transform;
        parallax.active = true;
        Player.transform.position = new Vector3(4, 2);
        Host.Step();
        // The layer is 10 by 4 inside a 20 by 10 main, with clamp 0.5. A target at (4, 2) moves it
        // by half, to (2, 1); at (9, 5), x is again half at 4.5, but y holds at 2.
        Assert.Equal(new Vector3(2, 1), layer.transform.position);
        Player.transform.position = new Vector3(9, 5);
        Host.Step();
        Assert.Equal(new Vector3(4.5f, 2), layer.transform.position);

        var sorter = Make<SpriteSorter>("Sorter");
        sorter.transform.localPosition = new Vector3(0, 2.7f);
        sorter.sorts = new[] { sorter.gameObject.AddComponent<SortingGroup>() };
        sorter.sprites = new[] { sorter.gameObject.AddComponent<SpriteRenderer>() };
        Host.Step();
        // The sorting group and the sprite get the same order.
        Assert.Equal(-2, sorter.sorts[0].sortingOrder);
        Assert.Equal(-2, sorter.sprites[0].sortingOrder);

        var path = Make<WaypointTool>("Path");
        path.traveler = new GameObject("Traveler");
        path.traveler.transform.position = new Vector3(3, 1);
        path.waypoints = new[] { Vector2.zero };
        path.SendMessage("SetPoint");
        // SetPoint appends the traveler's position after the existing waypoint.
        Assert.Equal(new[] { Vector2.zero, new Vector2(3, 1) }, path.waypoints);

        Player.transform.position = new Vector3(30, 30);
        Game.gameLevel.SetUp();
        // SetUp moves the player from (30, 30) to the startpoint and collects four spawn points.
        Assert.Equal((Vector3)Game.gameLevel.startpoint, Player.transform.position);
        Assert.Equal(4, Game.spawnPoints.Count);
    }
}
