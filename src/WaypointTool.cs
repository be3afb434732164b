/*
 * Moves a traveler object through a list of local-space waypoints at a steady speed. Start places
 * it on the first point and aims it at the second. Update steps it toward the current target and
 * moves on to the next index once within 0.1 units, wrapping from the last point to the first. The
 * SetPoints context menu refills the list from the first sprite shape in the children, or else by
 * appending the traveler's current position. The gizmo draws the path relative to this object's
 * position.
 */
using UnityEngine;
using UnityEngine.U2D;

public class WaypointTool : MonoBehaviour
{
    public WayType type;
    public enum WayType
    {
        Basic,
        Loop,
        Bounce
    }

    [Range(0, 100)]
    public float speed = 5;
    public Vector2[] waypoints = new Vector2[1];
    public GameObject traveler;
    int pointValue;
    float lerp;
    Vector3 prevPos;
    Vector3 nextPos;

    void Start()
    {
        if (traveler == null)
        {
            return;
        }
        // With fewer than two waypoints, the missing ones fall back to the traveler's starting
        // local position.
        prevPos = waypoints.Length < 1 ? traveler.transform.localPosition : (Vector3)waypoints[0];
        nextPos = waypoints.Length < 2 ? traveler.transform.localPosition : (Vector3)waypoints[1];
        traveler.transform.localPosition = prevPos;

    }

    void Update()
    {
        if (traveler == null)
        {
            return;
        }
        // MoveTowards never overshoots; speed is in units per second.
        traveler.transform.localPosition = Vector2.MoveTowards(traveler.transform.localPosition, nextPos, speed * Time.deltaTime);

        if (Vector2.Distance(traveler.transform.localPosition, nextPos) <= 0.1f)
        {
            UpdatePoint(pointValue + 1);
        }
    }

    [ContextMenu("SetPoints")]
    void SetPoint()
    {
        if (traveler == null)
        {
            return;
        }

        // One slot more than the list, for the appended traveler position when there is no spline.
        Vector2[] getArray = new Vector2[waypoints.Length + 1];
        SpriteShapeController newSpline = null;
        foreach (var getChild in GetComponentsInChildren<SpriteShapeController>())
        {
            if (getChild != null)
            {
                newSpline = getChild;
                break;
            }
        }

        if (newSpline != null)
        {
            Spline spline = newSpline.spline;
            // A spline found in the children replaces the list entirely with its point positions.
            getArray = new Vector2[spline.GetPointCount()];
            for (int p = 0; p < getArray.Length; p++)
            {
                getArray[p] = spline.GetPosition(p);
            }
        }
        else
        {
            for (int p = 0; p < getArray.Length; p++)
            {
                // Existing points are kept and the new last one is the traveler's position; three
                // waypoints become four.
                getArray[p] = p < waypoints.Length ? waypoints[p] : (Vector2)traveler.transform.localPosition;
            }
        }


        waypoints = getArray;
    }

    void UpdatePoint(int newValue)
    {
        // An index past the end wraps to 0 and a negative one to the last, so with four points
        // index 4 becomes 0.
        newValue = newValue < 0 ? waypoints.Length - 1 : (newValue > waypoints.Length - 1 ? 0 : newValue);
        pointValue = newValue;
        prevPos = nextPos;
        nextPos = waypoints[pointValue];
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red + Color.yellow;
        Vector2 myPosition = transform.position;
        for (int p = 0; p < waypoints.Length; p++)
        {
            // The last index is clamped to itself, so no segment is drawn back to the first point,
            // although travel wraps there.
            Gizmos.DrawLine(myPosition + waypoints[p], myPosition + waypoints[Mathf.Clamp(p + 1, 0, waypoints.Length - 1)]);
        }
    }
}
