// Stand-in for UnityEngine, the game engine: only the members the two parts call, doing the plain work.
namespace UnityEngine;

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
    public static Vector2 one => new(1, 1);
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
}

public static class Time
{
    /// <summary>The length of the current frame, set by whoever runs the frames.</summary>
    public static float deltaTime;
}

public static class Random
{
    static readonly System.Random random = new();
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public struct Color(float r, float g, float b, float a)
{
    public float r = r, g = g, b = b, a = a;
    public static Color white => new(1, 1, 1, 1);
}

public class Object { }

public class GameObject : Object { }
