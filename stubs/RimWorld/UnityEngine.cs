// Stand-in for Unity's API (UnityEngine), written from the mod's calls: rects only carry sizes, nothing is drawn.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

public struct Rect
{
    public float width, height;

    public Rect(float x, float y, float width, float height)
    {
        this.width = width;
        this.height = height;
    }
}

public class Texture2D
{
    public string name;
}

public static class GUI
{
    /// <summary>
    /// Does nothing; Unity opens a clipped group.
    /// </summary>
    public static void BeginGroup(Rect position) { }

    public static void EndGroup() { }
}
