// Stand-in for Box2D in CocosSharp 1.6: joints (mouse, revolute with limit and motor, weld) solved as Box2D's velocity and position constraints.
using System;
using Box2D.Common;

namespace Box2D.Dynamics.Joints
{
    public class b2JointDef
    {
        public b2Body BodyA;
        public b2Body BodyB;
        public bool CollideConnected;

        public b2JointDef()
        {
        }
    }

    public class b2JointEdge
    {
        public b2Joint Joint;
        public b2JointEdge Next;

        internal b2JointEdge Prev;
        internal b2Body Other;
    }

    public abstract class b2Joint
    {
        private readonly b2JointEdge edgeA = new b2JointEdge();
        private readonly b2JointEdge edgeB = new b2JointEdge();

        internal b2Joint(b2JointDef def)
        {
            BodyA = def.BodyA;
            BodyB = def.BodyB;
            CollideConnected = def.CollideConnected;
            if (BodyA == null || BodyB == null)
            {
                throw new ArgumentException("A joint needs BodyA and BodyB");
            }
        }

        internal b2Body BodyA { get; private set; }

        internal b2Body BodyB { get; private set; }

        internal bool CollideConnected { get; private set; }

        internal bool Destroyed { get; set; }

        public virtual b2Body GetBodyA()
        {
            return BodyA;
        }

        public virtual b2Body GetBodyB()
        {
            return BodyB;
        }

        // Adds the joint at the head of both bodies' joint lists.
        internal void Link()
        {
            LinkEdge(edgeA, BodyA, BodyB);
            LinkEdge(edgeB, BodyB, BodyA);
            BodyA.Awake = true;
            BodyB.Awake = true;
        }

        internal void Unlink()
        {
            UnlinkEdge(edgeA, BodyA);
            UnlinkEdge(edgeB, BodyB);
        }

        private void LinkEdge(b2JointEdge edge, b2Body body, b2Body other)
        {
            edge.Joint = this;
            edge.Other = other;
            edge.Prev = null;
            edge.Next = body.JointList;
            if (body.JointList != null)
            {
                body.JointList.Prev = edge;
            }

            body.JointList = edge;
        }

        private static void UnlinkEdge(b2JointEdge edge, b2Body body)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }

            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }

            if (body.JointList == edge)
            {
                body.JointList = edge.Next;
            }

            edge.Prev = null;
            edge.Next = null;
        }

        internal abstract void InitVelocityConstraints(float dt, float dtRatio);

        internal abstract void SolveVelocityConstraints(float dt);

        internal abstract bool SolvePositionConstraints();

        // Solves the 2x2 system [a11 a12; a12 a22] x = b (zero when singular).
        internal static Vec2 Solve22(float a11, float a12, float a22, Vec2 b)
        {
            float det = a11 * a22 - a12 * a12;
            if (det == 0f)
            {
                return Vec2.Zero;
            }

            det = 1f / det;
            return new Vec2(det * (a22 * b.X - a12 * b.Y), det * (a11 * b.Y - a12 * b.X));
        }

        internal static Vec2 Rotate(b2Body body, Vec2 localAnchor)
        {
            return new Rot(body.AngleValue).Apply(localAnchor - body.LocalCenter);
        }

        // The point-to-point constraint the revolute and weld joints share: pins the anchor at rA on A to the one at rB on B.
        // Solves the point's mass matrix K x = rhs.
        internal static Vec2 SolvePoint(b2Body a, b2Body b, Vec2 rA, Vec2 rB, Vec2 rhs)
        {
            float mA = a.InvMass;
            float mB = b.InvMass;
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            float k11 = mA + mB + rA.Y * rA.Y * iA + rB.Y * rB.Y * iB;
            float k12 = -rA.Y * rA.X * iA - rB.Y * rB.X * iB;
            float k22 = mA + mB + rA.X * rA.X * iA + rB.X * rB.X * iB;
            return Solve22(k11, k12, k22, rhs);
        }

        // Warm start: applies the linear impulse P at the anchors and an angular impulse to both bodies.
        internal static void ApplyImpulse(b2Body a, b2Body b, Vec2 rA, Vec2 rB, Vec2 P, float angular)
        {
            a.LinearVelocity = a.LinearVelocity - a.InvMass * P;
            a.AngularVelocity -= a.InvInertia * (Vec2.Cross(rA, P) + angular);
            b.LinearVelocity = b.LinearVelocity + b.InvMass * P;
            b.AngularVelocity += b.InvInertia * (Vec2.Cross(rB, P) + angular);
        }

        // Turns A one way and B the other by an angular impulse (velocity step).
        internal static void ApplyAngularImpulse(b2Body a, b2Body b, float impulse)
        {
            a.AngularVelocity -= a.InvInertia * impulse;
            b.AngularVelocity += b.InvInertia * impulse;
        }

        // Turns A one way and B the other by an angular correction (position step).
        internal static void ApplyAngleCorrection(b2Body a, b2Body b, float impulse)
        {
            a.AngleValue -= a.InvInertia * impulse;
            b.AngleValue += b.InvInertia * impulse;
        }

        // Velocity step of the point constraint; returns the impulse applied.
        internal static Vec2 SolvePointVelocity(b2Body a, b2Body b, Vec2 rA, Vec2 rB)
        {
            Vec2 cdot = b.LinearVelocity + Vec2.Cross(b.AngularVelocity, rB) - a.LinearVelocity - Vec2.Cross(a.AngularVelocity, rA);
            Vec2 P = SolvePoint(a, b, rA, rB, -cdot);
            a.LinearVelocity = a.LinearVelocity - a.InvMass * P;
            a.AngularVelocity -= a.InvInertia * Vec2.Cross(rA, P);
            b.LinearVelocity = b.LinearVelocity + b.InvMass * P;
            b.AngularVelocity += b.InvInertia * Vec2.Cross(rB, P);
            return P;
        }

        // Position step of the point constraint: moves the bodies so the anchors meet. True when the anchors were
        // within LinearSlop and the joint's angular error is within AngularSlop (the joint is solved).
        internal static bool SolvePointPosition(b2Body a, b2Body b, Vec2 localAnchorA, Vec2 localAnchorB, float angularError)
        {
            Vec2 ra = Rotate(a, localAnchorA);
            Vec2 rb = Rotate(b, localAnchorB);
            Vec2 error = b.Center + rb - a.Center - ra;
            Vec2 P = -SolvePoint(a, b, ra, rb, error);
            a.Center = a.Center - a.InvMass * P;
            a.AngleValue -= a.InvInertia * Vec2.Cross(ra, P);
            b.Center = b.Center + b.InvMass * P;
            b.AngleValue += b.InvInertia * Vec2.Cross(rb, P);
            return error.Length <= B2Settings.LinearSlop && angularError <= B2Settings.AngularSlop;
        }
    }

    public class b2MouseJointDef : b2JointDef
    {
        public b2Vec2 target;
        public float maxForce;
        public float frequencyHz = 5f;

        internal float dampingRatio = 0.7f;

        public b2MouseJointDef()
        {
        }
    }

    // Pulls a point of body B towards a target with a soft spring of at most maxForce.
    public class b2MouseJoint : b2Joint
    {
        private readonly Vec2 localAnchorB;
        private readonly float dampingRatio;
        private Vec2 targetA;
        private float maxForce;
        private float frequencyHz;
        private Vec2 impulse;
        private Vec2 rB;
        private float mass11;
        private float mass12;
        private float mass22;
        private Vec2 C;
        private float gamma;

        internal b2MouseJoint(b2MouseJointDef def)
            : base(def)
        {
            targetA = def.target;
            localAnchorB = BodyB.Transform.ApplyT(targetA);
            maxForce = def.maxForce;
            frequencyHz = def.frequencyHz;
            dampingRatio = def.dampingRatio;
        }

        public virtual float GetMaxForce()
        {
            return maxForce;
        }

        public virtual void SetMaxForce(float force)
        {
            maxForce = force;
        }

        public virtual void SetTarget(b2Vec2 target)
        {
            BodyB.Awake = true;
            targetA = target;
        }

        internal override void InitVelocityConstraints(float dt, float dtRatio)
        {
            b2Body b = BodyB;
            float mB = b.InvMass;
            float iB = b.InvInertia;
            float mass = b.IsDynamic ? b.Mass : 0f;
            float omega = 2f * (float)Math.PI * frequencyHz;
            float d = 2f * mass * dampingRatio * omega;
            float k = mass * omega * omega;
            gamma = dt * (d + dt * k);
            if (gamma != 0f)
            {
                gamma = 1f / gamma;
            }

            float beta = dt * k * gamma;
            rB = Rotate(b, localAnchorB);
            float k11 = mB + iB * rB.Y * rB.Y + gamma;
            float k12 = -iB * rB.X * rB.Y;
            float k22 = mB + iB * rB.X * rB.X + gamma;
            float det = k11 * k22 - k12 * k12;
            if (det != 0f)
            {
                det = 1f / det;
            }

            mass11 = det * k22;
            mass12 = -det * k12;
            mass22 = det * k11;
            C = beta * (b.Center + rB - targetA);
            b.AngularVelocity *= 0.98f;
            impulse = dtRatio * impulse;
            b.LinearVelocity = b.LinearVelocity + mB * impulse;
            b.AngularVelocity += iB * Vec2.Cross(rB, impulse);
        }

        internal override void SolveVelocityConstraints(float dt)
        {
            b2Body b = BodyB;
            Vec2 cdot = b.LinearVelocity + Vec2.Cross(b.AngularVelocity, rB);
            Vec2 rhs = -(cdot + C + gamma * impulse);
            Vec2 delta = new Vec2(mass11 * rhs.X + mass12 * rhs.Y, mass12 * rhs.X + mass22 * rhs.Y);
            Vec2 oldImpulse = impulse;
            impulse = impulse + delta;
            float maxImpulse = dt * maxForce;
            if (impulse.LengthSquared > maxImpulse * maxImpulse)
            {
                impulse = maxImpulse <= 0f ? Vec2.Zero : (maxImpulse / impulse.Length) * impulse;
            }

            delta = impulse - oldImpulse;
            b.LinearVelocity = b.LinearVelocity + b.InvMass * delta;
            b.AngularVelocity += b.InvInertia * Vec2.Cross(rB, delta);
        }

        internal override bool SolvePositionConstraints()
        {
            return true;
        }
    }

    public class b2RevoluteJointDef : b2JointDef
    {
        public b2Vec2 localAnchorA;
        public b2Vec2 localAnchorB;
        public bool enableLimit;
        public float lowerAngle;
        public float upperAngle;
        public bool enableMotor;
        public float maxMotorTorque;

        public b2RevoluteJointDef()
        {
        }
    }

    // Pins a point of A to a point of B; optional angle limit and motor (a brake at speed 0 with maxMotorTorque).
    public class b2RevoluteJoint : b2Joint
    {
        private readonly Vec2 localAnchorA;
        private readonly Vec2 localAnchorB;
        private readonly float referenceAngle;
        private readonly bool enableLimit;
        private readonly float lowerAngle;
        private readonly float upperAngle;
        private readonly bool enableMotor;
        private readonly float maxMotorTorque;
        private readonly float motorSpeed;
        private Vec2 linearImpulse;
        private float limitImpulse;
        private float motorImpulse;
        private LimitState limitState;
        private Vec2 rA;
        private Vec2 rB;
        private float motorMass;

        private enum LimitState
        {
            Inactive,
            AtLower,
            AtUpper,
            Equal
        }

        internal b2RevoluteJoint(b2RevoluteJointDef def)
            : base(def)
        {
            localAnchorA = def.localAnchorA;
            localAnchorB = def.localAnchorB;
            referenceAngle = 0f;
            enableLimit = def.enableLimit;
            lowerAngle = def.lowerAngle;
            upperAngle = def.upperAngle;
            enableMotor = def.enableMotor;
            maxMotorTorque = def.maxMotorTorque;
            motorSpeed = 0f;
        }

        public virtual b2Vec2 GetReactionForce(float inv_dt)
        {
            return inv_dt * linearImpulse;
        }

        internal override void InitVelocityConstraints(float dt, float dtRatio)
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            rA = Rotate(a, localAnchorA);
            rB = Rotate(b, localAnchorB);
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            motorMass = iA + iB;
            if (motorMass > 0f)
            {
                motorMass = 1f / motorMass;
            }

            bool fixedRotation = iA + iB == 0f;
            if (!enableMotor || fixedRotation)
            {
                motorImpulse = 0f;
            }

            if (enableLimit && !fixedRotation)
            {
                float jointAngle = b.AngleValue - a.AngleValue - referenceAngle;
                LimitState state;
                if (Math.Abs(upperAngle - lowerAngle) < 2f * B2Settings.AngularSlop)
                {
                    state = LimitState.Equal;
                }
                else if (jointAngle <= lowerAngle)
                {
                    state = LimitState.AtLower;
                }
                else if (jointAngle >= upperAngle)
                {
                    state = LimitState.AtUpper;
                }
                else
                {
                    state = LimitState.Inactive;
                }

                if (state != limitState)
                {
                    limitImpulse = 0f;
                }

                limitState = state;
            }
            else
            {
                limitState = LimitState.Inactive;
                limitImpulse = 0f;
            }

            linearImpulse = dtRatio * linearImpulse;
            limitImpulse *= dtRatio;
            motorImpulse *= dtRatio;
            ApplyImpulse(a, b, rA, rB, linearImpulse, motorImpulse + limitImpulse);
        }

        internal override void SolveVelocityConstraints(float dt)
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            if (enableMotor && limitState != LimitState.Equal && iA + iB > 0f)
            {
                float cdot = b.AngularVelocity - a.AngularVelocity - motorSpeed;
                float lambda = -motorMass * cdot;
                float old = motorImpulse;
                float max = dt * maxMotorTorque;
                motorImpulse = Math.Max(-max, Math.Min(old + lambda, max));
                lambda = motorImpulse - old;
                ApplyAngularImpulse(a, b, lambda);
            }

            if (limitState != LimitState.Inactive && iA + iB > 0f)
            {
                float cdot = b.AngularVelocity - a.AngularVelocity;
                float lambda = -motorMass * cdot;
                float old = limitImpulse;
                if (limitState == LimitState.AtLower)
                {
                    limitImpulse = Math.Max(old + lambda, 0f);
                }
                else if (limitState == LimitState.AtUpper)
                {
                    limitImpulse = Math.Min(old + lambda, 0f);
                }
                else
                {
                    limitImpulse = old + lambda;
                }

                lambda = limitImpulse - old;
                ApplyAngularImpulse(a, b, lambda);
            }

            linearImpulse = linearImpulse + SolvePointVelocity(a, b, rA, rB);
        }

        internal override bool SolvePositionConstraints()
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            float angularError = 0f;
            if (enableLimit && limitState != LimitState.Inactive && iA + iB > 0f)
            {
                float angle = b.AngleValue - a.AngleValue - referenceAngle;
                float C = 0f;
                float maxCorrection = B2Settings.MaxAngularCorrection;
                if (limitState == LimitState.Equal)
                {
                    C = Math.Max(-maxCorrection, Math.Min(angle - lowerAngle, maxCorrection));
                    angularError = Math.Abs(C);
                }
                else if (limitState == LimitState.AtLower)
                {
                    C = angle - lowerAngle;
                    angularError = -C;
                    C = Math.Max(-maxCorrection, Math.Min(C + B2Settings.AngularSlop, 0f));
                }
                else
                {
                    C = angle - upperAngle;
                    angularError = C;
                    C = Math.Max(0f, Math.Min(C - B2Settings.AngularSlop, maxCorrection));
                }

                float impulse = -motorMass * C;
                ApplyAngleCorrection(a, b, impulse);
            }

            return SolvePointPosition(a, b, localAnchorA, localAnchorB, angularError);
        }
    }

    public class b2WeldJointDef : b2JointDef
    {
        public b2Vec2 localAnchorA;
        public b2Vec2 localAnchorB;

        public b2WeldJointDef()
        {
        }
    }

    // Glues two bodies together: a point constraint plus a relative-angle constraint.
    internal sealed class b2WeldJoint : b2Joint
    {
        private readonly Vec2 localAnchorA;
        private readonly Vec2 localAnchorB;
        private readonly float referenceAngle;
        private Vec2 linearImpulse;
        private float angularImpulse;
        private Vec2 rA;
        private Vec2 rB;

        internal b2WeldJoint(b2WeldJointDef def)
            : base(def)
        {
            localAnchorA = def.localAnchorA;
            localAnchorB = def.localAnchorB;
            referenceAngle = 0f;
        }

        internal override void InitVelocityConstraints(float dt, float dtRatio)
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            rA = Rotate(a, localAnchorA);
            rB = Rotate(b, localAnchorB);
            linearImpulse = dtRatio * linearImpulse;
            angularImpulse *= dtRatio;
            ApplyImpulse(a, b, rA, rB, linearImpulse, angularImpulse);
        }

        internal override void SolveVelocityConstraints(float dt)
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            if (iA + iB > 0f)
            {
                float cdot2 = b.AngularVelocity - a.AngularVelocity;
                float lambda = -cdot2 / (iA + iB);
                angularImpulse += lambda;
                ApplyAngularImpulse(a, b, lambda);
            }

            linearImpulse = linearImpulse + SolvePointVelocity(a, b, rA, rB);
        }

        internal override bool SolvePositionConstraints()
        {
            b2Body a = BodyA;
            b2Body b = BodyB;
            float iA = a.InvInertia;
            float iB = b.InvInertia;
            float angularError = 0f;
            if (iA + iB > 0f)
            {
                float C2 = b.AngleValue - a.AngleValue - referenceAngle;
                angularError = Math.Abs(C2);
                float impulse = -C2 / (iA + iB);
                ApplyAngleCorrection(a, b, impulse);
            }

            return SolvePointPosition(a, b, localAnchorA, localAnchorB, angularError);
        }
    }
}
