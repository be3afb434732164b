/*
 * Whenever inspector values change, snaps this object's children to cell corners of snapGrid, and
 * with childDig also their children. Nothing moves without a grid.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapToGrid : MonoBehaviour
{
    public Grid snapGrid;
    public bool snap;
    public bool childDig;

    private void OnValidate()
    {
        Snap();

        if (childDig)
        {
            foreach (Transform getTransform in transform)
            {
                Snap(getTransform);
            }
        }
    }

    void Snap()
    {
        Snap(transform);

    }

    void Snap(Transform snapTransform)
    {
        if (snapGrid)
        {
            foreach (Transform getChild in snapTransform)
            {
                // WorldToCell rounds down, so with cell size 1 a child at (2.7, -0.3) moves to (2,
                // -1).
                getChild.transform.position = snapGrid.CellToWorld(snapGrid.WorldToCell(getChild.transform.position));
            }
        }
    }
}
