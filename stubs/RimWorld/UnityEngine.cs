// Stand-in for Unity, not the engine: plain vectors and rotations, and a renderer that only records what it is asked to draw.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * MathF.PI / 360f;
            float sin = MathF.Sin(half);
            return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
        }
    }

    public record Texture2D(string name);

    public record Material(Texture2D mainTexture);

    public record Mesh(string name);

    public static class Graphics
    {
        public static List<(Mesh mesh, Vector3 position, Quaternion rotation, Material material)> drawn = new List<(Mesh mesh, Vector3 position, Quaternion rotation, Material material)>();

        /// <summary>
        /// The layer argument is dropped in this stub. In Unity it decides which cameras render the
        /// mesh.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) => drawn.Add((mesh, position, rotation, material));
    }
}
