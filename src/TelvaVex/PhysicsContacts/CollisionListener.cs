using System;
using System.Reflection;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using BriroVia;

namespace PhysicsContacts
{
    class CollisionListener : b2ContactListener
    {
        public override void BeginContact(b2Contact a)
        {
        }

        public override void EndContact(b2Contact a)
        {
        }

        public override void PreSolve(b2Contact a, Box2D.Collision.b2Manifold b)
        {
        }

        public override void PostSolve(b2Contact a, ref b2ContactImpulse b)
        {
            var count = a.GetManifold().pointCount;
            var impulse = 0f;
            ObjectView objA;
            ObjectView objB;

            for (int i = 0; i < count; i++)
            {
                impulse = Math.Max(impulse, b.normalImpulses[i]);
            }

            if (impulse < 0.001) return;

            objA = (ObjectView)a.GetFixtureA().Body.UserData;
            objB = (ObjectView)a.GetFixtureB().Body.UserData;
            Collide(objA, a, impulse);
            Collide(objB, a, impulse);
        }

        // Each body's own collision interactions, Interactions.Name(view, contact, impulse); the room's walls have no view.
        private static void Collide(ObjectView obj, b2Contact contact, float impulse)
        {
            if (obj == null || obj.Object == null) return;

            foreach (var interaction in obj.Object.Interactions)
            {
                if (!interaction.GetIsDirty()) continue;
                var method = typeof(Interactions).GetMethod(interaction.GetName().Substring(0, 1).ToUpper() + interaction.GetName().Substring(1), new Type[] { typeof(ObjectView), typeof(b2Contact), typeof(float) });
                if (method != null)
                {
                    method.Invoke(null, new object[] { obj, contact, impulse });
                }
            }
        }
    }
}
