/*
 * Turns physics contact results into game interactions. Only PostSolve acts: it takes the
 * strongest normal impulse of a contact and, if that is large enough, runs each dirty interaction
 * of both touching objects by reflection.
 */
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
            // Only the first pointCount impulses belong to this contact. For example, impulses 0.2
            // and 0.5 give 0.5.
            var count = a.GetManifold().pointCount;
            var impulse = 0f;
            ObjectView objA;
            ObjectView objB;

            for (int i = 0; i < count; i++)
            {
                impulse = Math.Max(impulse, b.normalImpulses[i]);
            }

            // Contacts weaker than 0.001 trigger nothing.
            if (impulse < 0.001) return;

            objA = (ObjectView)a.GetFixtureA().Body.UserData;
            objB = (ObjectView)a.GetFixtureB().Body.UserData;
            if (objA == null || objB == null) return;

            foreach (var interaction in objA.Object.Interactions)
            {
                if (interaction.GetIsDirty())
                {
                    // The name with its first letter upper-cased ("bounce" becomes "Bounce") picks
                    // a public static Interactions method, called with the view, contact and
                    // impulse. Unmatched names are skipped.
                    var methodA = typeof(Interactions).GetMethod(interaction.GetName().Substring(0, 1).ToUpper() + interaction.GetName().Substring(1));
                    if (methodA != null)
                    {
                        methodA.Invoke(null, new object[] { objA, a, impulse });
                    }
                }
            }

            // The same dispatch runs for the second body, passing objB.
            foreach (var otherInteraction in objB.Object.Interactions)
            {
                if (!otherInteraction.GetIsDirty()) continue;
                var methodB = typeof(Interactions).GetMethod(otherInteraction.GetName().Substring(0, 1).ToUpper() + otherInteraction.GetName().Substring(1));
                if (methodB == null) continue;
                methodB.Invoke(null, new object[] { objB, a, impulse });
            }
        }
    }
}
