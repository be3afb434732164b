// Stand-in for the Unity engine, not Unity's code: the renderer is not rebuilt. Renderers, materials, animators
// and sprite shapes keep what they are given; visibility and the camera do orthographic math.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetInt(string property, int value) => properties[property] = value;
        public void SetVector(string property, Vector4 value) => properties[property] = value;
        /// <summary>
        /// Gives 0 for unset properties and for values stored by SetInt or SetVector in this stub,
        /// unlike Unity, which falls back to the shader default and stores SetInt values as floats
        /// that GetFloat reads back.
        /// </summary>
        public float GetFloat(string property) => properties.TryGetValue(property, out var v) && v is float f ? f : 0;
    }

    public abstract class Renderer : Behaviour
    {
        internal bool wasVisible;
        public int sortingOrder;
        public abstract Bounds bounds { get; }
        // Whether the bounds overlap the main camera's view.
        public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.main != null && Camera.main.View.Intersects(bounds);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y))));
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => Screen.width / (float)Screen.height;
        public static Camera main => Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));
        internal Bounds View => new Bounds(transform.position, new Vector3(orthographicSize * aspect * 2, orthographicSize * 2));

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            transform.position.x + (position.x / Screen.width - 0.5f) * orthographicSize * aspect * 2,
            transform.position.y + (position.y / Screen.height - 0.5f) * orthographicSize * 2,
            transform.position.z + position.z);
        public Vector3 WorldToViewportPoint(Vector3 position) => new Vector3(
            (position.x - transform.position.x) / (orthographicSize * aspect * 2) + 0.5f,
            (position.y - transform.position.y) / (orthographicSize * 2) + 0.5f,
            position.z - transform.position.z);
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] AnimatorStateInfo state;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        // A trigger stays set, read back with GetBool.
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void Play(int stateNameHash, int layer, float normalizedTime) => state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteShape : Object { }

    [Serializable]
    public class Spline
    {
        public List<Vector3> points = new List<Vector3>();
        public int GetPointCount() => points.Count;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPosition(int index, Vector3 point) => points[index] = point;
        public void InsertPointAt(int index, Vector3 point) => points.Insert(index, point);
        public void Clear() => points.Clear();
    }

    [RequireComponent(typeof(SpriteShapeRenderer))]
    public class SpriteShapeController : Behaviour
    {
        public Spline spline = new Spline();
        public SpriteShape spriteShape;
    }

    public class SpriteShapeRenderer : Renderer
    {
        public Color color = Color.white;
        /// <summary>
        /// A zero-size box at the position in this stub, unlike Unity, which builds the bounds from
        /// the shape's geometry, so isVisible here is true only when the position itself is in
        /// view.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
