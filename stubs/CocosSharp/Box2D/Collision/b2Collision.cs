// Stand-in for Box2D in CocosSharp 1.6: the contact manifold and the narrow phase (circles, polygons and edges, in world space, as Box2D's b2Collide*).
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;

namespace Box2D.Collision
{
    public class b2Manifold
    {
        public int pointCount;

        // World normal from fixture A to fixture B.
        internal Vec2 Normal;
        internal readonly ManifoldPoint[] Points = { new ManifoldPoint(), new ManifoldPoint() };

        internal void CopyFrom(b2Manifold other)
        {
            pointCount = other.pointCount;
            Normal = other.Normal;
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i].CopyFrom(other.Points[i]);
            }
        }

        internal void AddPoint(Vec2 onA, Vec2 onB, int id)
        {
            if (pointCount >= Points.Length)
            {
                return;
            }

            ManifoldPoint point = Points[pointCount++];
            point.OnA = onA;
            point.OnB = onB;
            point.Point = 0.5f * (onA + onB);
            point.Separation = Vec2.Dot(onB - onA, Normal);
            point.Id = id;
            point.NormalImpulse = 0f;
            point.TangentImpulse = 0f;
        }
    }

    internal sealed class ManifoldPoint
    {
        internal Vec2 Point;
        internal Vec2 OnA;
        internal Vec2 OnB;
        internal float Separation;
        internal int Id;
        internal float NormalImpulse;
        internal float TangentImpulse;

        internal void CopyFrom(ManifoldPoint other)
        {
            Point = other.Point;
            OnA = other.OnA;
            OnB = other.OnB;
            Separation = other.Separation;
            Id = other.Id;
            NormalImpulse = other.NormalImpulse;
            TangentImpulse = other.TangentImpulse;
        }
    }

    internal static class Collide
    {
        private struct WorldPolygon
        {
            internal Vec2[] Vertices;
            internal Vec2[] Normals;
            internal float Radius;
        }

        private struct ClipVertex
        {
            internal Vec2 V;
            internal int Id;
        }

        // Fills manifold (pointCount 0 when apart) for shape A under xfA against shape B under xfB; the normal points from A to B.
        internal static void Evaluate(b2Manifold manifold, b2Shape a, Xf xfA, b2Shape b, Xf xfB)
        {
            manifold.pointCount = 0;
            switch (a.Kind)
            {
                case ShapeKind.Circle:
                    if (b.Kind == ShapeKind.Circle)
                    {
                        Circles(manifold, (b2CircleShape)a, xfA, (b2CircleShape)b, xfB);
                    }

                    break;
                case ShapeKind.Polygon:
                    if (b.Kind == ShapeKind.Circle)
                    {
                        PolygonCircle(manifold, ToWorld((b2PolygonShape)a, xfA), (b2CircleShape)b, xfB);
                    }
                    else if (b.Kind == ShapeKind.Polygon)
                    {
                        Polygons(manifold, ToWorld((b2PolygonShape)a, xfA), ToWorld((b2PolygonShape)b, xfB));
                    }

                    break;
                case ShapeKind.Edge:
                    if (b.Kind == ShapeKind.Circle)
                    {
                        PolygonCircle(manifold, ToWorld((b2EdgeShape)a, xfA), (b2CircleShape)b, xfB);
                    }
                    else if (b.Kind == ShapeKind.Polygon)
                    {
                        Polygons(manifold, ToWorld((b2EdgeShape)a, xfA), ToWorld((b2PolygonShape)b, xfB));
                    }

                    break;
            }
        }

        private static WorldPolygon ToWorld(b2PolygonShape shape, Xf xf)
        {
            WorldPolygon result;
            result.Vertices = new Vec2[shape.Count];
            result.Normals = new Vec2[shape.Count];
            for (int i = 0; i < shape.Count; i++)
            {
                result.Vertices[i] = xf.Apply(shape.Vertices[i]);
                result.Normals[i] = xf.Q.Apply(shape.Normals[i]);
            }

            result.Radius = shape.Radius;
            return result;
        }

        // An edge is a two-sided polygon of two vertices.
        private static WorldPolygon ToWorld(b2EdgeShape shape, Xf xf)
        {
            Vec2 v1 = xf.Apply(shape.Vertex1);
            Vec2 v2 = xf.Apply(shape.Vertex2);
            Vec2 normal = (v2 - v1).Skew.Normalized();
            WorldPolygon result;
            result.Vertices = new[] { v1, v2 };
            result.Normals = new[] { normal, -normal };
            result.Radius = shape.Radius;
            return result;
        }

        private static void Circles(b2Manifold manifold, b2CircleShape a, Xf xfA, b2CircleShape b, Xf xfB)
        {
            Vec2 pA = xfA.Apply(a.Position);
            Vec2 pB = xfB.Apply(b.Position);
            Vec2 d = pB - pA;
            float radius = a.Radius + b.Radius;
            if (d.LengthSquared > radius * radius)
            {
                return;
            }

            Vec2 normal = d.LengthSquared > float.Epsilon * float.Epsilon ? d.Normalized() : new Vec2(1f, 0f);
            manifold.Normal = normal;
            manifold.AddPoint(pA + a.Radius * normal, pB - b.Radius * normal, 0);
        }

        private static void PolygonCircle(b2Manifold manifold, WorldPolygon polygon, b2CircleShape circle, Xf xfB)
        {
            Vec2 c = xfB.Apply(circle.Position);
            float radius = polygon.Radius + circle.Radius;
            int count = polygon.Vertices.Length;
            int normalIndex = 0;
            float separation = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                float s = Vec2.Dot(polygon.Normals[i], c - polygon.Vertices[i]);
                if (s > radius)
                {
                    return;
                }

                if (s > separation)
                {
                    separation = s;
                    normalIndex = i;
                }
            }

            Vec2 v1 = polygon.Vertices[normalIndex];
            Vec2 v2 = polygon.Vertices[normalIndex + 1 < count ? normalIndex + 1 : 0];
            Vec2 normal;
            Vec2 planePoint;
            if (separation < float.Epsilon)
            {
                normal = polygon.Normals[normalIndex];
                planePoint = 0.5f * (v1 + v2);
            }
            else
            {
                float u1 = Vec2.Dot(c - v1, v2 - v1);
                float u2 = Vec2.Dot(c - v2, v1 - v2);
                if (u1 <= 0f)
                {
                    if (Vec2.DistanceSquared(c, v1) > radius * radius)
                    {
                        return;
                    }

                    normal = (c - v1).Normalized();
                    planePoint = v1;
                }
                else if (u2 <= 0f)
                {
                    if (Vec2.DistanceSquared(c, v2) > radius * radius)
                    {
                        return;
                    }

                    normal = (c - v2).Normalized();
                    planePoint = v2;
                }
                else
                {
                    planePoint = 0.5f * (v1 + v2);
                    normal = polygon.Normals[normalIndex];
                    if (Vec2.Dot(c - planePoint, normal) > radius)
                    {
                        return;
                    }
                }
            }

            manifold.Normal = normal;
            Vec2 onA = c + (polygon.Radius - Vec2.Dot(c - planePoint, normal)) * normal;
            Vec2 onB = c - circle.Radius * normal;
            manifold.AddPoint(onA, onB, normalIndex);
        }

        private static float FindMaxSeparation(WorldPolygon poly1, WorldPolygon poly2, out int edgeIndex)
        {
            int bestIndex = 0;
            float maxSeparation = float.MinValue;
            for (int i = 0; i < poly1.Vertices.Length; i++)
            {
                Vec2 n = poly1.Normals[i];
                Vec2 v1 = poly1.Vertices[i];
                float si = float.MaxValue;
                for (int j = 0; j < poly2.Vertices.Length; j++)
                {
                    float sij = Vec2.Dot(n, poly2.Vertices[j] - v1);
                    if (sij < si)
                    {
                        si = sij;
                    }
                }

                if (si > maxSeparation)
                {
                    maxSeparation = si;
                    bestIndex = i;
                }
            }

            edgeIndex = bestIndex;
            return maxSeparation;
        }

        private static void Polygons(b2Manifold manifold, WorldPolygon polyA, WorldPolygon polyB)
        {
            if (polyA.Vertices.Length < 2 || polyB.Vertices.Length < 2)
            {
                return;
            }

            float totalRadius = polyA.Radius + polyB.Radius;
            int edgeA;
            float separationA = FindMaxSeparation(polyA, polyB, out edgeA);
            if (separationA > totalRadius)
            {
                return;
            }

            int edgeB;
            float separationB = FindMaxSeparation(polyB, polyA, out edgeB);
            if (separationB > totalRadius)
            {
                return;
            }

            WorldPolygon poly1;
            WorldPolygon poly2;
            int edge1;
            bool flip;
            const float tolerance = 0.1f * B2Settings.LinearSlop;
            if (separationB > separationA + tolerance)
            {
                poly1 = polyB;
                poly2 = polyA;
                edge1 = edgeB;
                flip = true;
            }
            else
            {
                poly1 = polyA;
                poly2 = polyB;
                edge1 = edgeA;
                flip = false;
            }

            // The incident edge of poly2: the one most anti-parallel to the reference normal.
            Vec2 referenceNormal = poly1.Normals[edge1];
            int count2 = poly2.Vertices.Length;
            int incident = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < count2; i++)
            {
                float dot = Vec2.Dot(referenceNormal, poly2.Normals[i]);
                if (dot < minDot)
                {
                    minDot = dot;
                    incident = i;
                }
            }

            ClipVertex[] incidentEdge = new ClipVertex[2];
            incidentEdge[0].V = poly2.Vertices[incident];
            incidentEdge[0].Id = incident;
            int incident2 = incident + 1 < count2 ? incident + 1 : 0;
            incidentEdge[1].V = poly2.Vertices[incident2];
            incidentEdge[1].Id = incident2;

            int count1 = poly1.Vertices.Length;
            Vec2 v11 = poly1.Vertices[edge1];
            Vec2 v12 = poly1.Vertices[edge1 + 1 < count1 ? edge1 + 1 : 0];
            Vec2 tangent = (v12 - v11).Normalized();
            Vec2 normal = tangent.Skew;
            float frontOffset = Vec2.Dot(normal, v11);
            float sideOffset1 = -Vec2.Dot(tangent, v11) + totalRadius;
            float sideOffset2 = Vec2.Dot(tangent, v12) + totalRadius;

            ClipVertex[] clip1 = new ClipVertex[2];
            if (ClipSegmentToLine(clip1, incidentEdge, -tangent, sideOffset1, edge1) < 2)
            {
                return;
            }

            ClipVertex[] clip2 = new ClipVertex[2];
            if (ClipSegmentToLine(clip2, clip1, tangent, sideOffset2, edge1 + 16) < 2)
            {
                return;
            }

            manifold.Normal = flip ? -normal : normal;
            for (int i = 0; i < 2; i++)
            {
                Vec2 clipPoint = clip2[i].V;
                float separation = Vec2.Dot(normal, clipPoint) - frontOffset;
                if (separation > totalRadius)
                {
                    continue;
                }

                Vec2 onReference = clipPoint + (poly1.Radius - separation) * normal;
                Vec2 onIncident = clipPoint - poly2.Radius * normal;
                int id = (edge1 << 8) | (clip2[i].Id << 1) | (flip ? 1 : 0);
                if (flip)
                {
                    manifold.AddPoint(onIncident, onReference, id);
                }
                else
                {
                    manifold.AddPoint(onReference, onIncident, id);
                }
            }
        }

        private static int ClipSegmentToLine(ClipVertex[] output, ClipVertex[] input, Vec2 normal, float offset, int vertexIndex)
        {
            int count = 0;
            float distance0 = Vec2.Dot(normal, input[0].V) - offset;
            float distance1 = Vec2.Dot(normal, input[1].V) - offset;
            if (distance0 <= 0f)
            {
                output[count++] = input[0];
            }

            if (distance1 <= 0f)
            {
                output[count++] = input[1];
            }

            if (distance0 * distance1 < 0f && count < 2)
            {
                float interp = distance0 / (distance0 - distance1);
                output[count].V = input[0].V + interp * (input[1].V - input[0].V);
                output[count].Id = 32 + vertexIndex;
                count++;
            }

            return count;
        }
    }
}
