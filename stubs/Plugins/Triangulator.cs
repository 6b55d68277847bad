// Replacement of the community Triangulator script: fills any simple polygon, concave too, by ear clipping.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
    private readonly Vector2[] Points;

    public Triangulator(Vector2[] points)
    {
        Points = points;
    }

    /// <summary>
    /// Three indices into the points per triangle; under three points gives none.
    /// </summary>
    public int[] Triangulate()
    {
        List<int> Triangles = new List<int>();
        int n = Points.Length;
        if (n < 3)
            return Triangles.ToArray();

        // The outline is walked counter-clockwise, so an ear is a left turn.
        List<int> Remaining = new List<int>();
        for (int i = 0; i < n; i++)
            Remaining.Add(i);
        if (Area() < 0)
            Remaining.Reverse();

        int Misses = 0;
        int v = 0;
        while (Remaining.Count > 3 && Misses < Remaining.Count)
        {
            int Count = Remaining.Count;
            int a = Remaining[(v + Count - 1) % Count], b = Remaining[v % Count], c = Remaining[(v + 1) % Count];
            if (IsEar(a, b, c, Remaining))
            {
                Triangles.Add(a);
                Triangles.Add(b);
                Triangles.Add(c);
                Remaining.RemoveAt(v % Count);
                Misses = 0;
            }
            else
            {
                v++;
                Misses++;
            }
            v %= Remaining.Count;
        }

        if (Remaining.Count == 3)
            Triangles.AddRange(Remaining);

        return Triangles.ToArray();
    }

    private float Area()
    {
        float A = 0;
        for (int p = Points.Length - 1, q = 0; q < Points.Length; p = q++)
            A += Points[p].x * Points[q].y - Points[q].x * Points[p].y;
        return A * 0.5f;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private bool IsEar(int a, int b, int c, List<int> Remaining)
    {
        if (Cross(Points[a], Points[b], Points[c]) <= 0)
            return false;

        foreach (int p in Remaining)
        {
            if (p == a || p == b || p == c)
                continue;
            if (Cross(Points[a], Points[b], Points[p]) >= 0 && Cross(Points[b], Points[c], Points[p]) >= 0 && Cross(Points[c], Points[a], Points[p]) >= 0)
                return false;
        }
        return true;
    }
}
