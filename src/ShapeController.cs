/*
 * An edit-mode helper that rescales several sprite shapes from one stored outline. LoadShapes
 * copies the first shape's points into ogSpline. UpdateSplines writes each stored point into every
 * shape, multiplied per axis by grid plus sizeX or sizeY. Both do nothing unless updateSpline is
 * set, and UpdateSplines also needs a positive grid.
 */
using UnityEngine;
using UnityEngine.U2D;

[ExecuteInEditMode]
public class ShapeController : MonoBehaviour
{
    public float grid;
    [Range(0.1f, 1000)]
    public float sizeY;
    [Range(0.1f, 1000)]
    public float sizeX;
    public SpriteShapeController[] shapes;

    public Spline ogSpline = new Spline();
    int pointCount;
    Vector2 point = Vector2.zero;

    public bool updateSpline;

    [ContextMenu("LoadShapes")]
    public void LoadShapes()
    {
        if (shapes.Length > 0 && updateSpline)
        {
            ogSpline.Clear();
            for (int p = 0; p < shapes[0].spline.GetPointCount(); p++)
            {
                ogSpline.InsertPointAt(p, shapes[0].spline.GetPosition(p));
            }
        }
    }

    public virtual void UpdateSplines()
    {
        if (!updateSpline || shapes.Length == 0 || grid <= 0)
        {
            return;
        }

        for (int shapeChoice = 0; shapeChoice < shapes.Length; shapeChoice++)
        {
            pointCount = shapes[shapeChoice].spline.GetPointCount();

            for (int p = 0; p < pointCount; p++)
            {
                point = ogSpline.GetPosition(p);
                // With grid 1, sizeX 2 and sizeY 0.5, the stored point (1,-1) becomes (3,-1.5).
                point.Set(point.x * (grid + sizeX), point.y * (grid + sizeY));
                shapes[shapeChoice].spline.SetPosition(p, point);
            }
        }
    }

}
