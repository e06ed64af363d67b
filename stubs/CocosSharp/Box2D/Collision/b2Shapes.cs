// Stand-in for Box2D in CocosSharp 1.6: circle, edge and polygon shapes with their mass properties and bounding boxes.
using System;
using Box2D.Common;

namespace Box2D.Collision.Shapes
{
    internal enum ShapeKind
    {
        Circle = 0,
        Edge = 1,
        Polygon = 2
    }

    public abstract class b2Shape
    {
        public float Radius;

        internal abstract ShapeKind Kind { get; }

        internal abstract b2Shape Clone();

        internal abstract void ComputeMass(float density, out float mass, out Vec2 center, out float inertia);

        internal abstract void ComputeAabb(Xf xf, out Vec2 lower, out Vec2 upper);
    }

    public class b2CircleShape : b2Shape
    {
        internal Vec2 Position;

        public b2CircleShape()
        {
        }

        internal override ShapeKind Kind
        {
            get { return ShapeKind.Circle; }
        }

        internal override b2Shape Clone()
        {
            b2CircleShape copy = new b2CircleShape();
            copy.Radius = Radius;
            copy.Position = Position;
            return copy;
        }

        internal override void ComputeMass(float density, out float mass, out Vec2 center, out float inertia)
        {
            mass = density * (float)Math.PI * Radius * Radius;
            center = Position;
            inertia = mass * (0.5f * Radius * Radius + Vec2.Dot(Position, Position));
        }

        internal override void ComputeAabb(Xf xf, out Vec2 lower, out Vec2 upper)
        {
            Vec2 p = xf.Apply(Position);
            lower = new Vec2(p.X - Radius, p.Y - Radius);
            upper = new Vec2(p.X + Radius, p.Y + Radius);
        }
    }

    public class b2EdgeShape : b2Shape
    {
        internal Vec2 Vertex1;
        internal Vec2 Vertex2;

        public b2EdgeShape()
        {
            Radius = B2Settings.PolygonRadius;
        }

        internal override ShapeKind Kind
        {
            get { return ShapeKind.Edge; }
        }

        public virtual void Set(b2Vec2 v1, b2Vec2 v2)
        {
            Vertex1 = v1;
            Vertex2 = v2;
        }

        internal override b2Shape Clone()
        {
            b2EdgeShape copy = new b2EdgeShape();
            copy.Radius = Radius;
            copy.Vertex1 = Vertex1;
            copy.Vertex2 = Vertex2;
            return copy;
        }

        internal override void ComputeMass(float density, out float mass, out Vec2 center, out float inertia)
        {
            mass = 0f;
            center = 0.5f * (Vertex1 + Vertex2);
            inertia = 0f;
        }

        internal override void ComputeAabb(Xf xf, out Vec2 lower, out Vec2 upper)
        {
            Vec2 v1 = xf.Apply(Vertex1);
            Vec2 v2 = xf.Apply(Vertex2);
            Vec2 r = new Vec2(Radius, Radius);
            lower = Vec2.Min(v1, v2) - r;
            upper = Vec2.Max(v1, v2) + r;
        }
    }

    public class b2PolygonShape : b2Shape
    {
        internal Vec2[] Vertices = new Vec2[0];
        internal Vec2[] Normals = new Vec2[0];
        internal Vec2 Centroid;

        public b2PolygonShape()
        {
            Radius = B2Settings.PolygonRadius;
        }

        internal override ShapeKind Kind
        {
            get { return ShapeKind.Polygon; }
        }

        internal int Count
        {
            get { return Vertices.Length; }
        }

        public void SetAsBox(float hx, float hy)
        {
            Vertices = new[] { new Vec2(-hx, -hy), new Vec2(hx, -hy), new Vec2(hx, hy), new Vec2(-hx, hy) };
            Normals = new[] { new Vec2(0f, -1f), new Vec2(1f, 0f), new Vec2(0f, 1f), new Vec2(-1f, 0f) };
            Centroid = Vec2.Zero;
        }

        internal override b2Shape Clone()
        {
            b2PolygonShape copy = new b2PolygonShape();
            copy.Radius = Radius;
            copy.Vertices = (Vec2[])Vertices.Clone();
            copy.Normals = (Vec2[])Normals.Clone();
            copy.Centroid = Centroid;
            return copy;
        }

        // Mass, centroid and rotational inertia (about the body origin) of the polygon, as Box2D computes them.
        internal override void ComputeMass(float density, out float mass, out Vec2 center, out float inertia)
        {
            int count = Vertices.Length;
            if (count < 3)
            {
                mass = 0f;
                center = Centroid;
                inertia = 0f;
                return;
            }

            Vec2 c = Vec2.Zero;
            float area = 0f;
            float I = 0f;
            Vec2 s = Vec2.Zero;
            for (int i = 0; i < count; i++)
            {
                s = s + Vertices[i];
            }

            s = (1f / count) * s;
            const float inv3 = 1f / 3f;
            for (int i = 0; i < count; i++)
            {
                Vec2 e1 = Vertices[i] - s;
                Vec2 e2 = (i + 1 < count ? Vertices[i + 1] : Vertices[0]) - s;
                float D = Vec2.Cross(e1, e2);
                float triangleArea = 0.5f * D;
                area += triangleArea;
                c = c + triangleArea * inv3 * (e1 + e2);
                float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                I += (0.25f * inv3 * D) * (intx2 + inty2);
            }

            mass = density * area;
            c = area > 0f ? (1f / area) * c : Vec2.Zero;
            center = c + s;
            inertia = density * I + mass * (Vec2.Dot(center, center) - Vec2.Dot(c, c));
        }

        internal override void ComputeAabb(Xf xf, out Vec2 lower, out Vec2 upper)
        {
            if (Vertices.Length == 0)
            {
                lower = upper = xf.P;
                return;
            }

            lower = upper = xf.Apply(Vertices[0]);
            for (int i = 1; i < Vertices.Length; i++)
            {
                Vec2 v = xf.Apply(Vertices[i]);
                lower = Vec2.Min(lower, v);
                upper = Vec2.Max(upper, v);
            }

            Vec2 r = new Vec2(Radius, Radius);
            lower = lower - r;
            upper = upper + r;
        }
    }
}
