/*
 * Builds a platform from the first shape's spline: it keeps two spline points as the surface,
 * feeds them to the edge collider, and keeps a third derived point. It also sets the sorting
 * group's order from the platform's height and local y, whenever it is enabled or on request from
 * the inspector.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;

[RequireComponent(typeof(EdgeCollider2D), typeof(SortingGroup))]
public class BasePlataform : ShapeController
{
    SortingGroup sort;
    EdgeCollider2D platEdge;
    public List<Vector2> platPoints = new List<Vector2>();
    /// <summary>
    /// An index at or past the end falls back to the first point.
    /// </summary>
    public Vector2 EdgePoint(int index){
        return platPoints[index >= platPoints.Count ? 0 : index];
    }
    /// <summary>
    /// Index 2 is the point added last in UpdateSplines, offset into world space.
    /// </summary>
    public Vector2 EdgePoint(){
        return EdgePoint(2) + (Vector2)transform.position;
    }
    public float EdgeSize(){return platEdge.edgeRadius;}
    public void SetSort(int order){
        sort.sortingOrder = order;
    }
    void Awake(){
        sort = GetComponent<SortingGroup>();
        platEdge = platEdge == null ? GetComponent<EdgeCollider2D>() : platEdge;
    }
    [ContextMenu("SetSort")]
    public void SetSort(){
        sort = GetComponent<SortingGroup>();
        platEdge = platEdge == null ? GetComponent<EdgeCollider2D>() : platEdge;
        SetSort(- (Mathf.CeilToInt(sizeY) + (int)transform.localPosition.y));
    }
    void OnEnable(){
        SetSort();
    }
    public override void UpdateSplines()
    {
       base.UpdateSplines();
        platPoints = new List<Vector2>();

        platPoints.Add(new Vector2(shapes[0].spline.GetPosition(1).x, shapes[0].spline.GetPosition(1).y));
        platPoints.Add(new Vector2(shapes[0].spline.GetPosition(2).x, shapes[0].spline.GetPosition(2).y));
        // Only the two spline points go to the collider; the third point is appended after this
        // call.
        if(platEdge!=null){
            platEdge?.SetPoints(platPoints);
        }
        // Keeps only the first point's y, e.g. (-2, 1) becomes (0, 1).
        platPoints.Add(platPoints[0]*Vector2.up);
    }
}
