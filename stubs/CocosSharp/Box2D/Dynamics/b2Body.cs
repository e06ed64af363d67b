// Stand-in for Box2D in CocosSharp 1.6: bodies, body and fixture definitions, fixtures and collision filters (Box2D port style: public fields).
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics.Joints;

namespace Box2D.Dynamics
{
    public enum b2BodyType
    {
        b2_staticBody = 0,
        b2_dynamicBody = 2
    }

    public class b2BodyDef
    {
        public b2BodyType type;
        public b2Vec2 position;
        public float angle;
        public object userData;


        public b2BodyDef()
        {
            type = b2BodyType.b2_staticBody;
        }
    }

    public struct b2Filter
    {
        public ushort categoryBits;
        public ushort maskBits;

        internal static b2Filter Default
        {
            get
            {
                b2Filter filter = default(b2Filter);
                filter.categoryBits = 0x0001;
                filter.maskBits = 0xFFFF;
                return filter;
            }
        }
    }

    public class b2FixtureDef
    {
        public b2Shape shape;
        public float density;
        public float friction = 0.2f;
        public float restitution;

        internal b2Filter filter = b2Filter.Default;

        public b2FixtureDef()
        {
        }
    }

    public class b2Fixture
    {
        public b2Body Body;
        public b2Fixture Next;
        public float Friction;
        public float Restitution;

        private bool isSensor;

        internal b2Fixture(b2Body body, b2FixtureDef def)
        {
            Body = body;
            Shape = def.shape.Clone();
            Density = def.density;
            Friction = def.friction;
            Restitution = def.restitution;
                        Filter = def.filter;
            Id = body.World.NextFixtureId();
        }

        internal b2Shape Shape { get; private set; }

        internal float Density { get; private set; }

        internal b2Filter Filter { get; private set; }

        internal int Id { get; private set; }

        public bool IsSensor
        {
            get { return isSensor; }
            set
            {
                if (isSensor != value)
                {
                    isSensor = value;
                    Body.SetAwake(true);
                }
            }
        }

        public virtual void SetFilterData(b2Filter filter)
        {
            Filter = filter;
        }

        internal void ComputeAabb(out Vec2 lower, out Vec2 upper)
        {
            Shape.ComputeAabb(Body.Transform, out lower, out upper);
        }
    }

    public class b2Body
    {
        public b2Fixture FixtureList;
        public b2JointEdge JointList;
        public b2Body Next;
        public b2World World;
        public object UserData;
        public float LinearDamping;
        public float Mass;

        internal b2Body Prev;
        internal Xf Transform;
        internal Vec2 LocalCenter;
        internal Vec2 Center;
        internal float AngleValue;
        internal Vec2 LinearVelocity;
        internal float AngularVelocity;
        internal Vec2 Force;
        internal float Torque;
        internal float InvMass;
        internal float Inertia;
        internal float InvInertia;
        internal float GravityScale;
        internal bool FixedRotation;
        internal bool Awake;
        internal bool Destroyed;
        internal b2BodyType BodyType;

        internal b2Body(b2BodyDef def, b2World world)
        {
            World = world;
            BodyType = def.type;
            Transform = new Xf(def.position, def.angle);
            Center = Transform.P;
            AngleValue = def.angle;
            GravityScale = 1f;
            Awake = true;
            UserData = def.userData;
            ResetMassData();
        }

        public float Angle
        {
            get { return AngleValue; }
        }

        public b2Vec2 Position
        {
            get { return Transform.P; }
        }

        public b2Vec2 WorldCenter
        {
            get { return Center; }
        }

        internal bool IsDynamic
        {
            get { return BodyType == b2BodyType.b2_dynamicBody; }
        }

        public virtual b2Fixture CreateFixture(b2FixtureDef def)
        {
            if (def == null || def.shape == null)
            {
                throw new ArgumentNullException("def");
            }

            b2Fixture fixture = new b2Fixture(this, def);
            fixture.Next = FixtureList;
            FixtureList = fixture;
            if (def.density > 0f)
            {
                ResetMassData();
            }

            return fixture;
        }

        public virtual b2Fixture CreateFixture(b2Shape shape, float density)
        {
            b2FixtureDef def = new b2FixtureDef();
            def.shape = shape;
            def.density = density;
            return CreateFixture(def);
        }

        public virtual void ApplyForce(b2Vec2 force, b2Vec2 point)
        {
            if (!IsDynamic)
            {
                return;
            }

            Awake = true;
            Vec2 f = force;
            Force = Force + f;
            Torque += Vec2.Cross((Vec2)point - Center, f);
        }

        public virtual void SetAwake(bool flag)
        {
            Awake = flag;
            if (!flag)
            {
                LinearVelocity = Vec2.Zero;
                AngularVelocity = 0f;
                Force = Vec2.Zero;
                Torque = 0f;
            }
        }

        public virtual void SetFixedRotation(bool flag)
        {
            if (FixedRotation == flag)
            {
                return;
            }

            FixedRotation = flag;
            AngularVelocity = 0f;
            ResetMassData();
        }

        public virtual void SetTransform(b2Vec2 position, float angle)
        {
            Transform = new Xf(position, angle);
            AngleValue = angle;
            Center = Transform.Apply(LocalCenter);
        }

        public virtual void SetType(b2BodyType type)
        {
            if (BodyType == type)
            {
                return;
            }

            BodyType = type;
            ResetMassData();
            if (type == b2BodyType.b2_staticBody)
            {
                LinearVelocity = Vec2.Zero;
                AngularVelocity = 0f;
            }

            Force = Vec2.Zero;
            Torque = 0f;
            Awake = true;
        }

        internal void ResetMassData()
        {
            Mass = 0f;
            InvMass = 0f;
            Inertia = 0f;
            InvInertia = 0f;
            LocalCenter = Vec2.Zero;
            if (!IsDynamic)
            {
                Center = Transform.P;
                return;
            }

            Vec2 localCenter = Vec2.Zero;
            for (b2Fixture fixture = FixtureList; fixture != null; fixture = fixture.Next)
            {
                if (fixture.Density == 0f)
                {
                    continue;
                }

                float mass;
                Vec2 center;
                float inertia;
                fixture.Shape.ComputeMass(fixture.Density, out mass, out center, out inertia);
                Mass += mass;
                localCenter = localCenter + mass * center;
                Inertia += inertia;
            }

            if (Mass > 0f)
            {
                InvMass = 1f / Mass;
                localCenter = InvMass * localCenter;
            }
            else
            {
                Mass = 1f;
                InvMass = 1f;
            }

            if (Inertia > 0f && !FixedRotation)
            {
                Inertia -= Mass * Vec2.Dot(localCenter, localCenter);
                InvInertia = Inertia > 0f ? 1f / Inertia : 0f;
            }
            else
            {
                Inertia = 0f;
                InvInertia = 0f;
            }

            Vec2 oldCenter = Center;
            LocalCenter = localCenter;
            Center = Transform.Apply(LocalCenter);
            LinearVelocity = LinearVelocity + Vec2.Cross(AngularVelocity, Center - oldCenter);
        }

        // Rebuilds the origin transform from the centre of mass and the angle.
        internal void SynchronizeTransform()
        {
            Transform.Q = new Rot(AngleValue);
            Transform.P = Center - Transform.Q.Apply(LocalCenter);
        }

        internal bool IsJoinedWithoutCollision(b2Body other)
        {
            for (b2JointEdge edge = JointList; edge != null; edge = edge.Next)
            {
                if (edge.Other == other && !edge.Joint.CollideConnected)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
