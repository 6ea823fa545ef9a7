// Stand-in for the Box2DX physics library, written for this game: only the members the game calls.
// Bounding boxes, shape definitions, shapes and the narrow-phase overlap tests.
using System;
using Box2DX.Common;
using Box2DX.Dynamics;

namespace Box2DX.Collision
{
    /// <summary>
    /// An axis-aligned box given by its two corners.
    /// </summary>
    public struct AABB
    {
        public Vec2 LowerBound;
        public Vec2 UpperBound;

        internal bool Overlaps(AABB other)
        {
            return LowerBound.X <= other.UpperBound.X && other.LowerBound.X <= UpperBound.X
                && LowerBound.Y <= other.UpperBound.Y && other.LowerBound.Y <= UpperBound.Y;
        }

        // Grows this box to cover a point, padded by margin.
        internal void Include(Vec2 p, float margin)
        {
            LowerBound = new Vec2(Math.Min(LowerBound.X, p.X - margin), Math.Min(LowerBound.Y, p.Y - margin));
            UpperBound = new Vec2(Math.Max(UpperBound.X, p.X + margin), Math.Max(UpperBound.Y, p.Y + margin));
        }
    }

    /// <summary>
    /// Settings shared by every shape definition.
    /// </summary>
    public class ShapeDef
    {
        public object UserData;
        public float Density;
        public float Friction = 0.2f;
        public float Restitution;
        public bool IsSensor;
    }

    public class CircleDef : ShapeDef
    {
        public float Radius = 1f;
        public Vec2 LocalPosition;
    }

    /// <summary>
    /// A convex polygon in body-local coordinates, in either winding.
    /// </summary>
    public class PolygonDef : ShapeDef
    {
        public Vec2[] Vertices = new Vec2[8];
        public int VertexCount;

        /// <summary>
        /// A box with the given half extents, centred on the body origin.
        /// </summary>
        public void SetAsBox(float hx, float hy)
        {
            VertexCount = 4;
            Vertices[0] = new Vec2(-hx, -hy);
            Vertices[1] = new Vec2(hx, -hy);
            Vertices[2] = new Vec2(hx, hy);
            Vertices[3] = new Vec2(-hx, hy);
        }
    }

    /// <summary>
    /// A shape attached to a body.
    /// </summary>
    public abstract class Shape
    {
        internal Body body;
        internal Shape next;
        internal int id;
        internal float density;
        internal float friction;
        internal float restitution;

        public object UserData;

        internal Shape(ShapeDef def)
        {
            UserData = def.UserData;
            density = def.Density;
            friction = def.Friction;
            restitution = def.Restitution;
            IsSensor = def.IsSensor;
        }

        /// <summary>
        /// A sensor reports contacts but never pushes. May be changed while the world runs.
        /// </summary>
        public bool IsSensor { get; set; }

        public Shape GetNext()
        {
            return next;
        }

        public Body GetBody()
        {
            return body;
        }

        // Adds this shape's world bounds, padded by margin, to box.
        internal abstract void AddToAabb(XForm xf, float margin, ref AABB box);

        // Mass, local centre of mass and rotational inertia about the body origin.
        internal abstract void ComputeMass(out float mass, out Vec2 center, out float inertia);
    }

    internal sealed class CircleShape : Shape
    {
        internal float radius;
        internal Vec2 localPosition;

        internal CircleShape(CircleDef def) : base(def)
        {
            radius = def.Radius;
            localPosition = def.LocalPosition;
        }

        internal override void AddToAabb(XForm xf, float margin, ref AABB box)
        {
            box.Include(xf.Apply(localPosition), radius + margin);
        }

        internal override void ComputeMass(out float mass, out Vec2 center, out float inertia)
        {
            mass = density * (float)Math.PI * radius * radius;
            center = localPosition;
            inertia = mass * (0.5f * radius * radius + localPosition.LengthSquared());
        }
    }

    internal sealed class PolygonShape : Shape
    {
        internal int count;
        internal Vec2[] vertices;
        internal Vec2[] normals;
        internal Vec2[] worldVertices;
        internal Vec2[] worldNormals;

        internal PolygonShape(PolygonDef def) : base(def)
        {
            // Drop repeated points so every edge has a direction.
            Vec2[] v = new Vec2[def.VertexCount];
            int n = 0;
            for (int i = 0; i < def.VertexCount; i++)
                if (n == 0 || (def.Vertices[i] - v[n - 1]).LengthSquared() > 1e-10f)
                    v[n++] = def.Vertices[i];
            if (n > 1 && (v[0] - v[n - 1]).LengthSquared() <= 1e-10f)
                n--;

            float area = 0f;
            for (int i = 0; i < n; i++)
                area += MathUtil.Cross(v[i], v[(i + 1) % n]);
            if (n < 3 || Math.Abs(area) < 1e-9f)
                throw new ArgumentException("A polygon needs at least three vertices enclosing an area.");

            count = n;
            vertices = new Vec2[n];
            normals = new Vec2[n];
            worldVertices = new Vec2[n];
            worldNormals = new Vec2[n];
            // The normals below face outward for a positive signed area, so reverse the others.
            for (int i = 0; i < n; i++)
                vertices[i] = area > 0f ? v[i] : v[n - 1 - i];
            for (int i = 0; i < n; i++)
            {
                Vec2 edge = vertices[(i + 1) % n] - vertices[i];
                normals[i] = new Vec2(edge.Y, -edge.X);
                normals[i].Normalize();
            }
        }

        internal void UpdateWorld(XForm xf)
        {
            for (int i = 0; i < count; i++)
            {
                worldVertices[i] = xf.Apply(vertices[i]);
                worldNormals[i] = xf.Rotate(normals[i]);
            }
        }

        internal override void AddToAabb(XForm xf, float margin, ref AABB box)
        {
            for (int i = 0; i < count; i++)
                box.Include(xf.Apply(vertices[i]), margin);
        }

        internal override void ComputeMass(out float mass, out Vec2 center, out float inertia)
        {
            // Triangle fan about the vertex average, which keeps precision for far-off polygons.
            Vec2 reference = new Vec2(0f, 0f);
            for (int i = 0; i < count; i++)
                reference += vertices[i];
            reference = reference * (1f / count);

            float area = 0f;
            float inertiaRef = 0f;
            Vec2 c = new Vec2(0f, 0f);
            for (int i = 0; i < count; i++)
            {
                Vec2 e1 = vertices[i] - reference;
                Vec2 e2 = vertices[(i + 1) % count] - reference;
                float d = MathUtil.Cross(e1, e2);
                area += 0.5f * d;
                c += (e1 + e2) * (d / 6f);
                float intX2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float intY2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                inertiaRef += (0.25f / 3f) * d * (intX2 + intY2);
            }

            mass = density * area;
            Vec2 offset = c * (1f / area);
            center = reference + offset;
            // Move the inertia from the reference point to the centroid, then to the body origin.
            inertia = density * inertiaRef - mass * offset.LengthSquared() + mass * center.LengthSquared();
        }
    }

    /// <summary>
    /// Up to two contact points between two shapes; the normal points from the first shape to the
    /// second, and a negative separation is an overlap.
    /// </summary>
    internal struct Manifold
    {
        public Vec2 Normal;
        public int Count;
        public Vec2 Point0;
        public Vec2 Point1;
        public float Separation0;
        public float Separation1;

        public void Add(Vec2 point, float separation)
        {
            if (Count == 0)
            {
                Point0 = point;
                Separation0 = separation;
            }
            else
            {
                Point1 = point;
                Separation1 = separation;
            }
            Count++;
        }
    }

    /// <summary>
    /// Narrow-phase tests for circles and convex polygons. Points lie midway between the surfaces.
    /// </summary>
    internal static class Collider
    {
        // Shapes closer than this count as touching.
        public const float TouchMargin = 0.005f;

        public static void Collide(Shape a, XForm xa, Shape b, XForm xb, ref Manifold m)
        {
            m.Count = 0;
            CircleShape ca = a as CircleShape;
            CircleShape cb = b as CircleShape;
            PolygonShape pa = a as PolygonShape;
            PolygonShape pb = b as PolygonShape;
            if (pa != null)
                pa.UpdateWorld(xa);
            if (pb != null)
                pb.UpdateWorld(xb);

            if (ca != null && cb != null)
                CollideCircles(xa.Apply(ca.localPosition), ca.radius, xb.Apply(cb.localPosition), cb.radius, ref m);
            else if (cb != null)
                CollidePolygonCircle(pa, xb.Apply(cb.localPosition), cb.radius, ref m);
            else if (ca != null)
            {
                CollidePolygonCircle(pb, xa.Apply(ca.localPosition), ca.radius, ref m);
                m.Normal = -m.Normal;
            }
            else
                CollidePolygons(pa, pb, ref m);
        }

        private static void CollideCircles(Vec2 c1, float r1, Vec2 c2, float r2, ref Manifold m)
        {
            Vec2 d = c2 - c1;
            float reach = r1 + r2 + TouchMargin;
            if (d.LengthSquared() > reach * reach)
                return;
            float dist = d.Length();
            m.Normal = dist > 1e-6f ? d * (1f / dist) : new Vec2(0f, -1f);
            float separation = dist - r1 - r2;
            m.Add(c1 + m.Normal * (r1 + 0.5f * separation), separation);
        }

        // The normal points from the polygon to the circle.
        private static void CollidePolygonCircle(PolygonShape p, Vec2 c, float r, ref Manifold m)
        {
            int edge = 0;
            float maxSeparation = float.MinValue;
            for (int i = 0; i < p.count; i++)
            {
                float s = MathUtil.Dot(p.worldNormals[i], c - p.worldVertices[i]);
                if (s > r + TouchMargin)
                    return;
                if (s > maxSeparation)
                {
                    maxSeparation = s;
                    edge = i;
                }
            }

            Vec2 v1 = p.worldVertices[edge];
            Vec2 v2 = p.worldVertices[(edge + 1) % p.count];
            Vec2 normal = p.worldNormals[edge];
            float separation = maxSeparation - r;
            // Outside the polygon and past an end of the nearest face: the corner is nearest.
            Vec2 corner = MathUtil.Dot(c - v1, v2 - v1) <= 0f ? v1 : v2;
            if (maxSeparation > 1e-6f && MathUtil.Dot(c - corner, v1 + v2 - corner - corner) <= 0f)
            {
                Vec2 d = c - corner;
                float dist = d.Length();
                if (dist > r + TouchMargin)
                    return;
                if (dist > 1e-6f)
                    normal = d * (1f / dist);
                separation = dist - r;
            }
            m.Normal = normal;
            m.Add(c - normal * (r + 0.5f * separation), separation);
        }

        // Largest separation of poly2 along the face normals of poly1, and the face giving it.
        private static float MaxSeparation(PolygonShape poly1, PolygonShape poly2, out int edge)
        {
            edge = 0;
            float best = float.MinValue;
            for (int i = 0; i < poly1.count && best <= TouchMargin; i++)
            {
                float deepest = float.MaxValue;
                for (int j = 0; j < poly2.count; j++)
                    deepest = Math.Min(deepest, MathUtil.Dot(poly1.worldNormals[i], poly2.worldVertices[j] - poly1.worldVertices[i]));
                if (deepest > best)
                {
                    best = deepest;
                    edge = i;
                }
            }
            return best;
        }

        private static void CollidePolygons(PolygonShape a, PolygonShape b, ref Manifold m)
        {
            int edgeA, edgeB;
            float separationA = MaxSeparation(a, b, out edgeA);
            if (separationA > TouchMargin)
                return;
            float separationB = MaxSeparation(b, a, out edgeB);
            if (separationB > TouchMargin)
                return;

            // The reference face is on A unless B's is clearly better.
            bool flip = separationB > 0.98f * separationA + 0.001f;
            PolygonShape reference = flip ? b : a;
            PolygonShape incident = flip ? a : b;
            int edge = flip ? edgeB : edgeA;
            Vec2 normal = reference.worldNormals[edge];
            Vec2 r1 = reference.worldVertices[edge];
            Vec2 r2 = reference.worldVertices[(edge + 1) % reference.count];

            // The incident face is the one most facing against the reference normal.
            int incidentEdge = 0;
            for (int i = 1; i < incident.count; i++)
                if (MathUtil.Dot(normal, incident.worldNormals[i]) < MathUtil.Dot(normal, incident.worldNormals[incidentEdge]))
                    incidentEdge = i;
            Vec2 p1 = incident.worldVertices[incidentEdge];
            Vec2 p2 = incident.worldVertices[(incidentEdge + 1) % incident.count];

            // Clip the incident face to the side planes of the reference face.
            Vec2 tangent = r2 - r1;
            tangent.Normalize();
            if (!Clip(ref p1, ref p2, -tangent, -MathUtil.Dot(tangent, r1)) || !Clip(ref p1, ref p2, tangent, MathUtil.Dot(tangent, r2)))
                return;

            m.Normal = flip ? -normal : normal;
            float s1 = MathUtil.Dot(normal, p1 - r1);
            float s2 = MathUtil.Dot(normal, p2 - r1);
            if (s1 <= TouchMargin)
                m.Add(p1 - normal * (0.5f * s1), s1);
            if (s2 <= TouchMargin)
                m.Add(p2 - normal * (0.5f * s2), s2);
        }

        // Keeps the part of segment p1-p2 where Dot(n, p) is at most offset; false if none is left.
        private static bool Clip(ref Vec2 p1, ref Vec2 p2, Vec2 n, float offset)
        {
            float d1 = MathUtil.Dot(n, p1) - offset;
            float d2 = MathUtil.Dot(n, p2) - offset;
            if (d1 > 0f && d2 > 0f)
                return false;
            if (d1 > 0f)
                p1 = p1 + (p2 - p1) * (d1 / (d1 - d2));
            else if (d2 > 0f)
                p2 = p2 + (p1 - p2) * (d2 / (d2 - d1));
            return true;
        }
    }
}
