// Stand-in for Box2D in CocosSharp 1.6: the world (bodies, joints, contacts) and its Step: contact update with listener callbacks, impulse solver, integration.
using System;
using System.Collections.Generic;
using Box2D.Collision;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics.Contacts;
using Box2D.Dynamics.Joints;

namespace Box2D.Dynamics
{
    public struct b2ContactImpulse
    {
        public float[] normalImpulses;

        internal float[] tangentImpulses;
        internal int count;
    }

    public abstract class b2ContactListener
    {
        public virtual void BeginContact(b2Contact contact)
        {
        }

        public virtual void EndContact(b2Contact contact)
        {
        }

        public abstract void PreSolve(b2Contact contact, b2Manifold oldManifold);

        public abstract void PostSolve(b2Contact contact, ref b2ContactImpulse impulse);
    }

    public class b2World
    {
        private readonly Vec2 gravity;
        private readonly Dictionary<long, b2Contact> contacts = new Dictionary<long, b2Contact>();
        private readonly List<b2Joint> joints = new List<b2Joint>();
        private b2ContactListener listener;
        private int fixtureIds;
        private float previousInvDt;

        public b2World(b2Vec2 gravity)
        {
            this.gravity = gravity;
        }

        public b2Body BodyList { get; set; }

        internal bool ContinuousPhysics { get; private set; }

        internal int NextFixtureId()
        {
            return ++fixtureIds;
        }

        public b2Body CreateBody(b2BodyDef def)
        {
            if (def == null)
            {
                throw new ArgumentNullException("def");
            }

            b2Body body = new b2Body(def, this);
            body.Next = BodyList;
            if (BodyList != null)
            {
                BodyList.Prev = body;
            }

            BodyList = body;
            return body;
        }

        public void DestroyBody(b2Body b)
        {
            if (b == null || b.Destroyed || b.World != this)
            {
                return;
            }

            while (b.JointList != null)
            {
                DestroyJoint(b.JointList.Joint);
            }

            foreach (b2Contact contact in new List<b2Contact>(contacts.Values))
            {
                if (contact.FixtureA.Body == b || contact.FixtureB.Body == b)
                {
                    DestroyContact(contact);
                }
            }

            if (b.Prev != null)
            {
                b.Prev.Next = b.Next;
            }

            if (b.Next != null)
            {
                b.Next.Prev = b.Prev;
            }

            if (BodyList == b)
            {
                BodyList = b.Next;
            }

            b.Prev = null;
            b.Next = null;
            b.Destroyed = true;
        }

        public b2Joint CreateJoint(b2JointDef def)
        {
            if (def == null)
            {
                throw new ArgumentNullException("def");
            }

            b2Joint joint;
            if (def is b2MouseJointDef)
            {
                joint = new b2MouseJoint((b2MouseJointDef)def);
            }
            else if (def is b2RevoluteJointDef)
            {
                joint = new b2RevoluteJoint((b2RevoluteJointDef)def);
            }
            else if (def is b2WeldJointDef)
            {
                joint = new b2WeldJoint((b2WeldJointDef)def);
            }
            else
            {
                throw new NotSupportedException("Joint definition " + def.GetType().Name);
            }

            joints.Add(joint);
            joint.Link();
            if (!joint.CollideConnected)
            {
                foreach (b2Contact contact in new List<b2Contact>(contacts.Values))
                {
                    b2Body a = contact.FixtureA.Body;
                    b2Body b = contact.FixtureB.Body;
                    if ((a == joint.BodyA && b == joint.BodyB) || (a == joint.BodyB && b == joint.BodyA))
                    {
                        DestroyContact(contact);
                    }
                }
            }

            return joint;
        }

        public void DestroyJoint(b2Joint j)
        {
            if (j == null || j.Destroyed)
            {
                return;
            }

            j.Destroyed = true;
            joints.Remove(j);
            j.Unlink();
            if (j.BodyA != null)
            {
                j.BodyA.Awake = true;
            }

            if (j.BodyB != null)
            {
                j.BodyB.Awake = true;
            }
        }

        public void SetContactListener(b2ContactListener listener)
        {
            this.listener = listener;
        }

        public void SetContinuousPhysics(bool flag)
        {
            ContinuousPhysics = flag;
        }

        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            UpdateContacts();
            if (dt <= 0f || float.IsNaN(dt))
            {
                return;
            }

            float invDt = 1f / dt;
            float dtRatio = previousInvDt > 0f ? previousInvDt * dt : 1f;
            Dictionary<b2Body, Vec2> starts = new Dictionary<b2Body, Vec2>();
            for (b2Body body = BodyList; body != null && ContinuousPhysics; body = body.Next)
            {
                starts[body] = body.Center;
            }

            Solve(dt, dtRatio, Math.Max(1, velocityIterations), Math.Max(1, positionIterations));
            SolveContinuous(starts);
            previousInvDt = invDt;
            for (b2Body body = BodyList; body != null; body = body.Next)
            {
                body.Force = Vec2.Zero;
                body.Torque = 0f;
            }
        }

        // Finds new overlapping fixture pairs, re-evaluates every contact, and reports begin/end/pre-solve to the listener.
        private void UpdateContacts()
        {
            List<b2Fixture> fixtures = new List<b2Fixture>();
            List<Vec2> lowers = new List<Vec2>();
            List<Vec2> uppers = new List<Vec2>();
            for (b2Body body = BodyList; body != null; body = body.Next)
            {
                for (b2Fixture fixture = body.FixtureList; fixture != null; fixture = fixture.Next)
                {
                    Vec2 lower;
                    Vec2 upper;
                    fixture.ComputeAabb(out lower, out upper);
                    fixtures.Add(fixture);
                    lowers.Add(lower);
                    uppers.Add(upper);
                }
            }

            HashSet<long> overlapping = new HashSet<long>();
            for (int i = 0; i < fixtures.Count; i++)
            {
                for (int j = i + 1; j < fixtures.Count; j++)
                {
                    b2Fixture a = fixtures[i];
                    b2Fixture b = fixtures[j];
                    if (!Overlap(lowers[i], uppers[i], lowers[j], uppers[j]) || !ShouldCollide(a, b))
                    {
                        continue;
                    }

                    OrderPair(ref a, ref b);
                    long key = Key(a, b);
                    overlapping.Add(key);
                    if (!contacts.ContainsKey(key))
                    {
                        contacts.Add(key, new b2Contact(a, b));
                    }
                }
            }

            b2Manifold oldManifold = new b2Manifold();
            foreach (KeyValuePair<long, b2Contact> pair in new List<KeyValuePair<long, b2Contact>>(contacts))
            {
                b2Contact contact = pair.Value;
                if (contact.Destroyed)
                {
                    continue;
                }

                if (!overlapping.Contains(pair.Key))
                {
                    DestroyContact(contact);
                    continue;
                }

                bool wasTouching = contact.Touching;
                contact.Evaluate(oldManifold);
                bool touching = contact.Manifold.pointCount > 0;
                if (contact.IsSensor)
                {
                    contact.Manifold.pointCount = 0;
                }

                contact.Touching = touching;
                if (listener == null)
                {
                    continue;
                }

                if (touching && !wasTouching)
                {
                    listener.BeginContact(contact);
                }
                else if (!touching && wasTouching)
                {
                    listener.EndContact(contact);
                }

                if (touching && !contact.IsSensor && !contact.Destroyed)
                {
                    listener.PreSolve(contact, oldManifold);
                }
            }
        }

        private void Solve(float dt, float dtRatio, int velocityIterations, int positionIterations)
        {
            List<b2Body> bodies = new List<b2Body>();
            for (b2Body body = BodyList; body != null; body = body.Next)
            {
                bodies.Add(body);
            }

            foreach (b2Body body in bodies)
            {
                if (!body.IsDynamic || !body.Awake)
                {
                    continue;
                }

                Vec2 v = body.LinearVelocity + dt * (body.GravityScale * gravity + body.InvMass * body.Force);
                float w = body.AngularVelocity + dt * body.InvInertia * body.Torque;
                v = (1f / (1f + dt * body.LinearDamping)) * v;
                body.LinearVelocity = v;
                body.AngularVelocity = body.FixedRotation ? 0f : w;
            }

            List<ContactConstraint> constraints = new List<ContactConstraint>();
            foreach (b2Contact contact in contacts.Values)
            {
                if (!contact.Touching || contact.IsSensor || contact.Destroyed || contact.Manifold.pointCount == 0)
                {
                    continue;
                }

                b2Body a = contact.FixtureA.Body;
                b2Body b = contact.FixtureB.Body;
                if (!(a.IsDynamic && a.Awake) && !(b.IsDynamic && b.Awake))
                {
                    continue;
                }

                a.Awake = true;
                b.Awake = true;
                constraints.Add(new ContactConstraint(contact));
            }

            List<b2Joint> activeJoints = new List<b2Joint>();
            foreach (b2Joint joint in joints)
            {
                if (joint.BodyA != null && joint.BodyB != null && (joint.BodyA.IsDynamic || joint.BodyB.IsDynamic))
                {
                    activeJoints.Add(joint);
                }
            }

            foreach (ContactConstraint constraint in constraints)
            {
                constraint.WarmStart(dtRatio);
            }

            foreach (b2Joint joint in activeJoints)
            {
                joint.InitVelocityConstraints(dt, dtRatio);
            }

            for (int i = 0; i < velocityIterations; i++)
            {
                foreach (b2Joint joint in activeJoints)
                {
                    joint.SolveVelocityConstraints(dt);
                }

                foreach (ContactConstraint constraint in constraints)
                {
                    constraint.SolveVelocity();
                }
            }

            foreach (b2Body body in bodies)
            {
                if (!body.IsDynamic || !body.Awake)
                {
                    continue;
                }

                Vec2 translation = dt * body.LinearVelocity;
                if (translation.LengthSquared > B2Settings.MaxTranslation * B2Settings.MaxTranslation)
                {
                    body.LinearVelocity = (B2Settings.MaxTranslation / translation.Length) * body.LinearVelocity;
                }

                float rotation = dt * body.AngularVelocity;
                if (rotation * rotation > B2Settings.MaxRotation * B2Settings.MaxRotation)
                {
                    body.AngularVelocity *= B2Settings.MaxRotation / Math.Abs(rotation);
                }

                body.Center = body.Center + dt * body.LinearVelocity;
                body.AngleValue += dt * body.AngularVelocity;
            }

            for (int i = 0; i < positionIterations; i++)
            {
                float minSeparation = 0f;
                foreach (ContactConstraint constraint in constraints)
                {
                    minSeparation = Math.Min(minSeparation, constraint.SolvePosition());
                }

                bool jointsOkay = true;
                foreach (b2Joint joint in activeJoints)
                {
                    jointsOkay &= joint.SolvePositionConstraints();
                }

                if (minSeparation >= -3f * B2Settings.LinearSlop && jointsOkay)
                {
                    break;
                }
            }

            foreach (b2Body body in bodies)
            {
                if (body.IsDynamic)
                {
                    body.SynchronizeTransform();
                }
            }

            if (listener == null)
            {
                return;
            }

            foreach (ContactConstraint constraint in constraints)
            {
                b2Contact contact = constraint.Contact;
                if (contact.Destroyed || contact.FixtureA.Body.Destroyed || contact.FixtureB.Body.Destroyed)
                {
                    continue;
                }

                b2ContactImpulse impulse = constraint.Impulses();
                listener.PostSolve(contact, ref impulse);
            }
        }

        // Continuous physics, as far as the game needs it: a fast dynamic body whose centre passed through a
        // static edge or polygon side during the step is moved back along its path to where it touches it, so
        // the next step's contact bounces it off instead of letting it tunnel out of the room.
        private void SolveContinuous(Dictionary<b2Body, Vec2> starts)
        {
            foreach (KeyValuePair<b2Body, Vec2> start in starts)
            {
                b2Body body = start.Key;
                if (!body.IsDynamic || body.Destroyed || body.FixtureList == null)
                {
                    continue;
                }

                float radius = float.MaxValue;
                for (b2Fixture fixture = body.FixtureList; fixture != null; fixture = fixture.Next)
                {
                    radius = Math.Min(radius, CoreRadius(fixture.Shape));
                }

                Vec2 c0 = start.Value;
                float best = 1f;
                for (b2Body other = BodyList; other != null; other = other.Next)
                {
                    for (b2Fixture fixture = other.IsDynamic ? null : other.FixtureList; fixture != null; fixture = fixture.Next)
                    {
                        if (fixture.IsSensor || !ShouldCollide(body.FixtureList, fixture))
                        {
                            continue;
                        }

                        if (fixture.Shape.Kind == ShapeKind.Edge)
                        {
                            b2EdgeShape edge = (b2EdgeShape)fixture.Shape;
                            best = Math.Min(best, SweepSide(other.Transform.Apply(edge.Vertex1), other.Transform.Apply(edge.Vertex2), c0, body.Center, radius, true));
                        }
                        else if (fixture.Shape.Kind == ShapeKind.Polygon)
                        {
                            b2PolygonShape polygon = (b2PolygonShape)fixture.Shape;
                            for (int i = 0; i < polygon.Count; i++)
                            {
                                best = Math.Min(best, SweepSide(other.Transform.Apply(polygon.Vertices[i]), other.Transform.Apply(polygon.Vertices[(i + 1) % polygon.Count]), c0, body.Center, radius, false));
                            }
                        }
                    }
                }

                if (best < 1f)
                {
                    body.Center = c0 + best * (body.Center - c0);
                    body.SynchronizeTransform();
                }
            }
        }

        // The fraction of the move c0 -> c1 at which a body of this radius touches the side v1 v2, when its
        // centre crosses the side's line within the side; 1 when it does not. A polygon's sides (counter-
        // clockwise) are crossed from outside only; an edge from either side.
        private static float SweepSide(Vec2 v1, Vec2 v2, Vec2 c0, Vec2 c1, float radius, bool twoSided)
        {
            Vec2 along = v2 - v1;
            float length = along.Normalize();
            if (length <= 0f)
            {
                return 1f;
            }

            Vec2 normal = new Vec2(along.Y, -along.X);
            float d0 = Vec2.Dot(c0 - v1, normal);
            if (twoSided && d0 < 0f)
            {
                normal = -normal;
                d0 = -d0;
            }

            float d1 = Vec2.Dot(c1 - v1, normal);
            if (d0 < 0f || d1 >= 0f)
            {
                return 1f;
            }

            Vec2 crossing = c0 + (d0 / (d0 - d1)) * (c1 - c0);
            float s = Vec2.Dot(crossing - v1, along);
            if (s < -radius || s > length + radius)
            {
                return 1f;
            }

            return Math.Max(0f, (d0 - radius) / (d0 - d1));
        }

        private static float CoreRadius(b2Shape shape)
        {
            b2PolygonShape polygon = shape as b2PolygonShape;
            if (polygon == null)
            {
                return shape.Radius;
            }

            float radius = float.MaxValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                radius = Math.Min(radius, Math.Abs(Vec2.Dot(polygon.Vertices[i] - polygon.Centroid, polygon.Normals[i])));
            }

            return radius;
        }

        private void DestroyContact(b2Contact contact)
        {
            if (contact.Destroyed)
            {
                return;
            }

            contact.Destroyed = true;
            contacts.Remove(Key(contact.FixtureA, contact.FixtureB));
            if (contact.Touching && listener != null)
            {
                contact.Touching = false;
                listener.EndContact(contact);
            }
        }

        private static bool Overlap(Vec2 lowerA, Vec2 upperA, Vec2 lowerB, Vec2 upperB)
        {
            float margin = B2Settings.AabbExtension;
            return lowerB.X - upperA.X <= margin && lowerA.X - upperB.X <= margin && lowerB.Y - upperA.Y <= margin && lowerA.Y - upperB.Y <= margin;
        }

        private static bool ShouldCollide(b2Fixture a, b2Fixture b)
        {
            b2Body bodyA = a.Body;
            b2Body bodyB = b.Body;
            if (bodyA == bodyB || (!bodyA.IsDynamic && !bodyB.IsDynamic))
            {
                return false;
            }

            if (a.Shape.Kind == ShapeKind.Edge && b.Shape.Kind == ShapeKind.Edge)
            {
                return false;
            }

            b2Filter filterA = a.Filter;
            b2Filter filterB = b.Filter;
            if ((filterA.maskBits & filterB.categoryBits) == 0 || (filterA.categoryBits & filterB.maskBits) == 0)
            {
                return false;
            }

            return !bodyA.IsJoinedWithoutCollision(bodyB);
        }

        // Box2D orders shape pairs so that edges and polygons come first against circles and edges first against polygons.
        private static void OrderPair(ref b2Fixture a, ref b2Fixture b)
        {
            int rankA = Rank(a.Shape.Kind);
            int rankB = Rank(b.Shape.Kind);
            if (rankB > rankA || (rankA == rankB && b.Id < a.Id))
            {
                b2Fixture swap = a;
                a = b;
                b = swap;
            }
        }

        private static int Rank(ShapeKind kind)
        {
            switch (kind)
            {
                case ShapeKind.Edge:
                    return 2;
                case ShapeKind.Polygon:
                    return 1;
                default:
                    return 0;
            }
        }

        private static long Key(b2Fixture a, b2Fixture b)
        {
            int low = Math.Min(a.Id, b.Id);
            int high = Math.Max(a.Id, b.Id);
            return ((long)low << 32) | (uint)high;
        }
    }
}
