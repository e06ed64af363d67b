// Stand-in for Box2D in CocosSharp 1.6: a contact between two fixtures (its manifold, friction, restitution) and its sequential-impulse constraint.
using System;
using Box2D.Collision;
using Box2D.Common;

namespace Box2D.Dynamics.Contacts
{
    public class b2Contact
    {
        private readonly b2Manifold manifold = new b2Manifold();

        internal b2Contact(b2Fixture fixtureA, b2Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
        }

        internal b2Fixture FixtureA { get; private set; }

        internal b2Fixture FixtureB { get; private set; }

        internal bool Touching { get; set; }

        internal bool Destroyed { get; set; }

        internal b2Manifold Manifold
        {
            get { return manifold; }
        }

        internal bool IsSensor
        {
            get { return FixtureA.IsSensor || FixtureB.IsSensor; }
        }

        internal float Friction
        {
            get { return (float)Math.Sqrt(Math.Max(0f, FixtureA.Friction * FixtureB.Friction)); }
        }

        internal float Restitution
        {
            get { return Math.Max(FixtureA.Restitution, FixtureB.Restitution); }
        }

        public virtual b2Fixture GetFixtureA()
        {
            return FixtureA;
        }

        public virtual b2Fixture GetFixtureB()
        {
            return FixtureB;
        }

        public virtual b2Manifold GetManifold()
        {
            return manifold;
        }

        // Recomputes the manifold, keeping the impulses of points with the same feature id (warm starting).
        internal void Evaluate(b2Manifold previous)
        {
            previous.CopyFrom(manifold);
            Collide.Evaluate(manifold, FixtureA.Shape, FixtureA.Body.Transform, FixtureB.Shape, FixtureB.Body.Transform);
            for (int i = 0; i < manifold.pointCount; i++)
            {
                ManifoldPoint point = manifold.Points[i];
                for (int j = 0; j < previous.pointCount; j++)
                {
                    if (previous.Points[j].Id == point.Id)
                    {
                        point.NormalImpulse = previous.Points[j].NormalImpulse;
                        point.TangentImpulse = previous.Points[j].TangentImpulse;
                        break;
                    }
                }
            }
        }
    }

    // The velocity and position constraint of one touching contact during a step.
    internal sealed class ContactConstraint
    {
        private readonly b2Contact contact;
        private readonly b2Body bodyA;
        private readonly b2Body bodyB;
        private readonly float friction;
        private readonly float restitution;
        private readonly int pointCount;
        private readonly Vec2 normal;
        private readonly Vec2 localNormalA;
        private readonly Vec2[] rA = new Vec2[2];
        private readonly Vec2[] rB = new Vec2[2];
        private readonly Vec2[] localOnA = new Vec2[2];
        private readonly Vec2[] localOnB = new Vec2[2];
        private readonly float[] normalMass = new float[2];
        private readonly float[] tangentMass = new float[2];
        private readonly float[] velocityBias = new float[2];

        internal ContactConstraint(b2Contact contact)
        {
            this.contact = contact;
            bodyA = contact.FixtureA.Body;
            bodyB = contact.FixtureB.Body;
            friction = contact.Friction;
            restitution = contact.Restitution;
            b2Manifold manifold = contact.Manifold;
            pointCount = manifold.pointCount;
            normal = manifold.Normal;
            localNormalA = bodyA.Transform.Q.ApplyT(normal);
            Vec2 tangent = normal.Skew;
            float mA = bodyA.InvMass;
            float mB = bodyB.InvMass;
            float iA = bodyA.InvInertia;
            float iB = bodyB.InvInertia;
            for (int i = 0; i < pointCount; i++)
            {
                ManifoldPoint point = manifold.Points[i];
                rA[i] = point.Point - bodyA.Center;
                rB[i] = point.Point - bodyB.Center;
                localOnA[i] = bodyA.Transform.ApplyT(point.OnA);
                localOnB[i] = bodyB.Transform.ApplyT(point.OnB);
                float rnA = Vec2.Cross(rA[i], normal);
                float rnB = Vec2.Cross(rB[i], normal);
                float kNormal = mA + mB + iA * rnA * rnA + iB * rnB * rnB;
                normalMass[i] = kNormal > 0f ? 1f / kNormal : 0f;
                float rtA = Vec2.Cross(rA[i], tangent);
                float rtB = Vec2.Cross(rB[i], tangent);
                float kTangent = mA + mB + iA * rtA * rtA + iB * rtB * rtB;
                tangentMass[i] = kTangent > 0f ? 1f / kTangent : 0f;
                float vRel = Vec2.Dot(normal, RelativeVelocity(i));
                velocityBias[i] = vRel < -B2Settings.VelocityThreshold ? -restitution * vRel : 0f;
            }
        }

        internal b2Contact Contact
        {
            get { return contact; }
        }

        private Vec2 RelativeVelocity(int i)
        {
            return bodyB.LinearVelocity + Vec2.Cross(bodyB.AngularVelocity, rB[i]) - bodyA.LinearVelocity - Vec2.Cross(bodyA.AngularVelocity, rA[i]);
        }

        private void ApplyImpulse(int i, Vec2 impulse)
        {
            bodyA.LinearVelocity = bodyA.LinearVelocity - bodyA.InvMass * impulse;
            bodyA.AngularVelocity -= bodyA.InvInertia * Vec2.Cross(rA[i], impulse);
            bodyB.LinearVelocity = bodyB.LinearVelocity + bodyB.InvMass * impulse;
            bodyB.AngularVelocity += bodyB.InvInertia * Vec2.Cross(rB[i], impulse);
        }

        internal void WarmStart(float dtRatio)
        {
            Vec2 tangent = normal.Skew;
            for (int i = 0; i < pointCount; i++)
            {
                ManifoldPoint point = contact.Manifold.Points[i];
                point.NormalImpulse *= dtRatio;
                point.TangentImpulse *= dtRatio;
                ApplyImpulse(i, point.NormalImpulse * normal + point.TangentImpulse * tangent);
            }
        }

        internal void SolveVelocity()
        {
            Vec2 tangent = normal.Skew;
            for (int i = 0; i < pointCount; i++)
            {
                ManifoldPoint point = contact.Manifold.Points[i];
                float vt = Vec2.Dot(RelativeVelocity(i), tangent);
                float lambda = tangentMass[i] * -vt;
                float maxFriction = friction * point.NormalImpulse;
                float newImpulse = Math.Max(-maxFriction, Math.Min(point.TangentImpulse + lambda, maxFriction));
                lambda = newImpulse - point.TangentImpulse;
                point.TangentImpulse = newImpulse;
                ApplyImpulse(i, lambda * tangent);
            }

            for (int i = 0; i < pointCount; i++)
            {
                ManifoldPoint point = contact.Manifold.Points[i];
                float vn = Vec2.Dot(RelativeVelocity(i), normal);
                float lambda = -normalMass[i] * (vn - velocityBias[i]);
                float newImpulse = Math.Max(point.NormalImpulse + lambda, 0f);
                lambda = newImpulse - point.NormalImpulse;
                point.NormalImpulse = newImpulse;
                ApplyImpulse(i, lambda * normal);
            }
        }

        // Pushes the bodies apart along the normal (Baumgarte); returns the smallest separation.
        internal float SolvePosition()
        {
            float minSeparation = 0f;
            float mA = bodyA.InvMass;
            float mB = bodyB.InvMass;
            float iA = bodyA.InvInertia;
            float iB = bodyB.InvInertia;
            for (int i = 0; i < pointCount; i++)
            {
                Xf xfA = new Xf(Vec2.Zero, bodyA.AngleValue);
                xfA.P = bodyA.Center - xfA.Q.Apply(bodyA.LocalCenter);
                Xf xfB = new Xf(Vec2.Zero, bodyB.AngleValue);
                xfB.P = bodyB.Center - xfB.Q.Apply(bodyB.LocalCenter);
                Vec2 n = xfA.Q.Apply(localNormalA);
                Vec2 pA = xfA.Apply(localOnA[i]);
                Vec2 pB = xfB.Apply(localOnB[i]);
                float separation = Vec2.Dot(pB - pA, n);
                Vec2 point = 0.5f * (pA + pB);
                Vec2 ra = point - bodyA.Center;
                Vec2 rb = point - bodyB.Center;
                minSeparation = Math.Min(minSeparation, separation);
                float C = Math.Max(-B2Settings.MaxLinearCorrection, Math.Min(B2Settings.Baumgarte * (separation + B2Settings.LinearSlop), 0f));
                float rnA = Vec2.Cross(ra, n);
                float rnB = Vec2.Cross(rb, n);
                float K = mA + mB + iA * rnA * rnA + iB * rnB * rnB;
                float impulse = K > 0f ? -C / K : 0f;
                Vec2 P = impulse * n;
                bodyA.Center = bodyA.Center - mA * P;
                bodyA.AngleValue -= iA * Vec2.Cross(ra, P);
                bodyB.Center = bodyB.Center + mB * P;
                bodyB.AngleValue += iB * Vec2.Cross(rb, P);
            }

            return minSeparation;
        }

        internal b2ContactImpulse Impulses()
        {
            b2ContactImpulse impulse = new b2ContactImpulse();
            impulse.normalImpulses = new float[2];
            impulse.tangentImpulses = new float[2];
            impulse.count = pointCount;
            for (int i = 0; i < pointCount; i++)
            {
                impulse.normalImpulses[i] = contact.Manifold.Points[i].NormalImpulse;
                impulse.tangentImpulses[i] = contact.Manifold.Points[i].TangentImpulse;
            }

            return impulse;
        }
    }
}
