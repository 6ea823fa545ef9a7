// Stand-in for the Box2DX physics library, written for this game: only the members the game calls.
// The world: bodies, contact finding and events, and the step solver.
using System;
using System.Collections.Generic;
using Box2DX.Collision;
using Box2DX.Common;

namespace Box2DX.Dynamics
{
    // A touching pair of shapes and its solver data, per contact point.
    internal sealed class Contact
    {
        public readonly Shape Shape1;
        public readonly Shape Shape2;
        public readonly long Key;
        public readonly ContactPoint Point = new ContactPoint();
        public Manifold Manifold;
        public int Stamp;
        public bool IsNew = true;
        public bool Removed;

        public float Friction;
        public float Restitution;
        public readonly Vec2[] RA = new Vec2[2];
        public readonly Vec2[] RB = new Vec2[2];
        public readonly float[] NormalMass = new float[2];
        public readonly float[] TangentMass = new float[2];
        public readonly float[] NormalImpulse = new float[2];
        public readonly float[] TangentImpulse = new float[2];
        public readonly float[] Bias = new float[2];

        public Contact(Shape shape1, Shape shape2, long key)
        {
            Shape1 = shape1;
            Shape2 = shape2;
            Key = key;
            Point.Shape1 = shape1;
            Point.Shape2 = shape2;
        }
    }

    /// <summary>
    /// Holds the bodies, joints and contacts and advances them in time.
    /// </summary>
    public class World
    {
        private readonly List<Body> bodies = new List<Body>();
        private readonly List<Joint> joints = new List<Joint>();
        private readonly List<Contact> contacts = new List<Contact>();
        private readonly Dictionary<long, Contact> contactMap = new Dictionary<long, Contact>();
        private readonly List<Contact> solid = new List<Contact>();
        private readonly List<Joint> activeJoints = new List<Joint>();
        private ContactListener[] listeners = new ContactListener[0];
        private ContactFilter filter;
        private readonly Vec2 gravity;
        private readonly bool doSleep;
        private readonly Body groundBody;
        private int stamp;
        private int shapeIds;
        // While set, bodies leaving the world are only marked; their contacts are handled later.
        private bool deferRemoval;

        /// <summary>
        /// Bodies outside the bounds are not stopped; they keep moving.
        /// </summary>
        public World(AABB worldBounds, Vec2 gravity, bool doSleep)
        {
            this.gravity = gravity;
            this.doSleep = doSleep;
            groundBody = CreateBody(new BodyDef());
        }

        internal int NextShapeId()
        {
            return shapeIds++;
        }

        public Body CreateBody(BodyDef def)
        {
            Body body = new Body(def, this);
            bodies.Add(body);
            return body;
        }

        /// <summary>
        /// Takes the body out of the world with its joints; its contacts get Remove. Harmless on a
        /// body already gone.
        /// </summary>
        public void DestroyBody(Body body)
        {
            if (body == null || body.world != this || !body.alive)
                return;
            body.alive = false;
            for (int i = joints.Count - 1; i >= 0; i--)
            {
                if (joints[i].body1 == body || joints[i].body2 == body)
                {
                    joints[i].alive = false;
                    joints.RemoveAt(i);
                }
            }
            if (deferRemoval)
                return;
            deferRemoval = true;
            try
            {
                RemoveDeadContacts();
            }
            finally
            {
                deferRemoval = false;
            }
            CompactContacts();
            bodies.Remove(body);
        }

        /// <summary>
        /// Makes a DistanceJoint from a DistanceJointDef.
        /// </summary>
        public Joint CreateJoint(JointDef def)
        {
            DistanceJointDef distanceDef = def as DistanceJointDef;
            if (distanceDef == null || distanceDef.body1 == null || distanceDef.body2 == null)
                throw new ArgumentException("Only initialized distance joints are supported.");
            Joint joint = new DistanceJoint(distanceDef);
            if (joint.body1.alive && joint.body2.alive)
                joints.Add(joint);
            else
                joint.alive = false;
            return joint;
        }

        /// <summary>
        /// Harmless on a joint already gone.
        /// </summary>
        public void DestroyJoint(Joint joint)
        {
            if (joint == null || !joint.alive)
                return;
            joint.alive = false;
            joints.Remove(joint);
        }

        /// <summary>
        /// A static body without shapes at the origin, for anchoring joints.
        /// </summary>
        public Body GetGroundBody()
        {
            return groundBody;
        }

        /// <summary>
        /// Adds a listener; every listener given hears every contact event.
        /// </summary>
        public void SetContactListener(ContactListener listener)
        {
            if (listener == null || Array.IndexOf(listeners, listener) >= 0)
                return;
            ContactListener[] grown = new ContactListener[listeners.Length + 1];
            Array.Copy(listeners, grown, listeners.Length);
            grown[listeners.Length] = listener;
            listeners = grown;
        }

        public void SetContactFilter(ContactFilter filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Advances the world by dt. The iteration counts are raised to a stable minimum.
        /// </summary>
        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            if (dt <= 0f)
                return;
            deferRemoval = true;
            try
            {
                stamp++;
                FindContacts();
                DispatchEvents();
            }
            finally
            {
                deferRemoval = false;
            }
            CompactContacts();
            bodies.RemoveAll(b => !b.alive);

            PrepareSolver(dt);
            int velocitySteps = Math.Max(velocityIterations, Settings.MinVelocityIterations);
            for (int i = 0; i < velocitySteps; i++)
            {
                for (int j = 0; j < activeJoints.Count; j++)
                    activeJoints[j].SolveVelocity();
                for (int j = 0; j < solid.Count; j++)
                    SolveVelocity(solid[j]);
            }

            IntegratePositions(dt);
            int positionSteps = Math.Max(positionIterations, Settings.MinPositionIterations);
            for (int i = 0; i < positionSteps; i++)
            {
                for (int j = 0; j < activeJoints.Count; j++)
                    activeJoints[j].SolvePosition();
                for (int j = 0; j < solid.Count; j++)
                    SolvePosition(solid[j]);
            }
            UpdateSleep(dt);
        }

        // Tests every awake moving body against every other body. Each pair is looked at once, by
        // whichever of its bodies comes first; bodies woken on the way are tested too.
        private void FindContacts()
        {
            bool again = true;
            while (again)
            {
                again = WakeJointedBodies();
                int count = bodies.Count;
                for (int i = 0; i < count; i++)
                {
                    Body a = bodies[i];
                    if (!a.IsActive || a.shapeList == null || a.checkStamp == stamp)
                        continue;
                    a.checkStamp = stamp;
                    again = true;
                    for (int j = 0; j < count; j++)
                    {
                        Body b = bodies[j];
                        if (b == a || !b.alive || b.shapeList == null || b.checkStamp == stamp || !a.aabb.Overlaps(b.aabb))
                            continue;
                        for (Shape sa = a.shapeList; sa != null; sa = sa.next)
                            for (Shape sb = b.shapeList; sb != null; sb = sb.next)
                                CheckPair(sa, sb);
                    }
                }
            }
        }

        // A joint with one moving body wakes the other; true if any body woke.
        private bool WakeJointedBodies()
        {
            bool woke = false;
            for (int i = 0; i < joints.Count; i++)
            {
                Body b1 = joints[i].body1;
                Body b2 = joints[i].body2;
                if ((b1.IsActive || b2.IsActive) && (b1.sleeping || b2.sleeping))
                {
                    b1.WakeUp();
                    b2.WakeUp();
                    woke = true;
                }
            }
            return woke;
        }

        private void CheckPair(Shape sa, Shape sb)
        {
            Shape s1 = sa.id < sb.id ? sa : sb;
            Shape s2 = sa.id < sb.id ? sb : sa;
            long key = ((long)s1.id << 32) | (uint)s2.id;
            Contact contact;
            bool exists = contactMap.TryGetValue(key, out contact);
            if (!exists && filter != null && !filter.ShouldCollide(s1, s2))
                return;
            Manifold m = new Manifold();
            Collider.Collide(s1, s1.body.xf, s2, s2.body.xf, ref m);
            if (m.Count == 0)
                return;
            if (!exists)
            {
                contact = new Contact(s1, s2, key);
                contactMap.Add(key, contact);
                contacts.Add(contact);
            }
            if (contact.Stamp != stamp - 1 || contact.Manifold.Count != m.Count)
            {
                // Last step's impulses only help while the contact looks the same.
                contact.NormalImpulse[0] = contact.NormalImpulse[1] = 0f;
                contact.TangentImpulse[0] = contact.TangentImpulse[1] = 0f;
            }
            contact.Manifold = m;
            contact.Stamp = stamp;
            // Touching an awake moving body wakes the other one, static bodies included.
            s1.body.WakeUp();
            s2.body.WakeUp();
        }

        // Add for new contacts, Persist for lasting ones, Remove for parted pairs that were checked
        // this step and for pairs whose body left the world. Pairs not checked (both bodies asleep
        // or static) stay as they are, silently.
        private void DispatchEvents()
        {
            int count = contacts.Count;
            for (int i = 0; i < count; i++)
            {
                Contact c = contacts[i];
                Body b1 = c.Shape1.body;
                Body b2 = c.Shape2.body;
                if (c.Removed)
                    continue;
                if (!b1.alive || !b2.alive || (c.Stamp != stamp && (b1.checkStamp == stamp || b2.checkStamp == stamp)))
                {
                    RemoveContact(c);
                    continue;
                }
                if (c.Stamp != stamp)
                    continue;
                bool added = c.IsNew;
                c.IsNew = false;
                ContactListener[] current = listeners;
                for (int k = 0; k < current.Length; k++)
                {
                    if (added)
                        current[k].Add(c.Point);
                    else
                        current[k].Persist(c.Point);
                }
            }
            RemoveDeadContacts();
        }

        // Removes contacts of bodies that left the world, again while callbacks remove more.
        private void RemoveDeadContacts()
        {
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int i = 0; i < contacts.Count; i++)
                {
                    Contact c = contacts[i];
                    if (!c.Removed && (!c.Shape1.body.alive || !c.Shape2.body.alive))
                    {
                        RemoveContact(c);
                        changed = true;
                    }
                }
            }
        }

        private void RemoveContact(Contact c)
        {
            c.Removed = true;
            contactMap.Remove(c.Key);
            // A contact never announced with Add has nothing to take back.
            if (c.IsNew)
                return;
            ContactListener[] current = listeners;
            for (int k = 0; k < current.Length; k++)
                current[k].Remove(c.Point);
        }

        private void CompactContacts()
        {
            int kept = 0;
            for (int i = 0; i < contacts.Count; i++)
                if (!contacts[i].Removed)
                    contacts[kept++] = contacts[i];
            contacts.RemoveRange(kept, contacts.Count - kept);
        }

        // Applies gravity and sets up the joint and contact constraints, starting each contact from
        // last step's impulses.
        private void PrepareSolver(float dt)
        {
            for (int i = 0; i < bodies.Count; i++)
                if (bodies[i].IsActive && !bodies[i].IgnoresGravity)
                    bodies[i].linearVelocity += gravity * dt;

            activeJoints.Clear();
            for (int i = 0; i < joints.Count; i++)
            {
                if (joints[i].body1.IsActive || joints[i].body2.IsActive)
                {
                    joints[i].Prepare(dt);
                    activeJoints.Add(joints[i]);
                }
            }

            solid.Clear();
            for (int i = 0; i < contacts.Count; i++)
            {
                Contact c = contacts[i];
                Body a = c.Shape1.body;
                Body b = c.Shape2.body;
                if (c.Stamp != stamp || c.Shape1.IsSensor || c.Shape2.IsSensor || (!a.IsActive && !b.IsActive))
                    continue;
                c.Friction = (float)Math.Sqrt(c.Shape1.friction * c.Shape2.friction);
                c.Restitution = Math.Max(c.Shape1.restitution, c.Shape2.restitution);
                Vec2 n = c.Manifold.Normal;
                Vec2 t = new Vec2(n.Y, -n.X);
                for (int k = 0; k < c.Manifold.Count; k++)
                {
                    Vec2 p = k == 0 ? c.Manifold.Point0 : c.Manifold.Point1;
                    float separation = k == 0 ? c.Manifold.Separation0 : c.Manifold.Separation1;
                    Vec2 ra = c.RA[k] = p - a.center;
                    Vec2 rb = c.RB[k] = p - b.center;
                    c.NormalMass[k] = InverseMass(a, b, ra, rb, n);
                    c.TangentMass[k] = InverseMass(a, b, ra, rb, t);

                    float vn = MathUtil.Dot(RelativeVelocity(a, b, ra, rb), n);
                    if (c.Restitution > 0f && vn < -Settings.VelocityThreshold)
                        c.Bias[k] = -c.Restitution * vn;
                    else if (separation > 0f)
                        c.Bias[k] = -separation / dt;  // Still apart: may close the gap, no more.
                    else
                        c.Bias[k] = 0f;
                    ApplyImpulse(a, b, ra, rb, n * c.NormalImpulse[k] + t * c.TangentImpulse[k]);
                }
                solid.Add(c);
            }
        }

        // Inverse of the effective mass of two bodies along an axis through the given arms.
        private static float InverseMass(Body a, Body b, Vec2 ra, Vec2 rb, Vec2 axis)
        {
            float ca = MathUtil.Cross(ra, axis);
            float cb = MathUtil.Cross(rb, axis);
            float k = a.SolverInvMass + b.SolverInvMass + a.SolverInvInertia * ca * ca + b.SolverInvInertia * cb * cb;
            return k > 0f ? 1f / k : 0f;
        }

        private static Vec2 RelativeVelocity(Body a, Body b, Vec2 ra, Vec2 rb)
        {
            return b.linearVelocity + MathUtil.Cross(b.angularVelocity, rb) - a.linearVelocity - MathUtil.Cross(a.angularVelocity, ra);
        }

        private static void ApplyImpulse(Body a, Body b, Vec2 ra, Vec2 rb, Vec2 p)
        {
            a.linearVelocity -= p * a.SolverInvMass;
            a.angularVelocity -= a.SolverInvInertia * MathUtil.Cross(ra, p);
            b.linearVelocity += p * b.SolverInvMass;
            b.angularVelocity += b.SolverInvInertia * MathUtil.Cross(rb, p);
        }

        // Moves two bodies as a position impulse p from a toward b would.
        internal static void Push(Body a, Body b, Vec2 ra, Vec2 rb, Vec2 p)
        {
            if (a.IsActive)
            {
                a.center -= p * a.invMass;
                a.angle -= a.invInertia * MathUtil.Cross(ra, p);
                a.SynchronizeTransform();
            }
            if (b.IsActive)
            {
                b.center += p * b.invMass;
                b.angle += b.invInertia * MathUtil.Cross(rb, p);
                b.SynchronizeTransform();
            }
        }

        private static void SolveVelocity(Contact c)
        {
            Body a = c.Shape1.body;
            Body b = c.Shape2.body;
            Vec2 n = c.Manifold.Normal;
            Vec2 t = new Vec2(n.Y, -n.X);
            for (int k = 0; k < c.Manifold.Count; k++)
            {
                float lambda = -c.NormalMass[k] * (MathUtil.Dot(RelativeVelocity(a, b, c.RA[k], c.RB[k]), n) - c.Bias[k]);
                float total = Math.Max(c.NormalImpulse[k] + lambda, 0f);
                ApplyImpulse(a, b, c.RA[k], c.RB[k], n * (total - c.NormalImpulse[k]));
                c.NormalImpulse[k] = total;
            }
            for (int k = 0; k < c.Manifold.Count; k++)
            {
                float lambda = -c.TangentMass[k] * MathUtil.Dot(RelativeVelocity(a, b, c.RA[k], c.RB[k]), t);
                float limit = c.Friction * c.NormalImpulse[k];
                float total = MathUtil.Clamp(c.TangentImpulse[k] + lambda, -limit, limit);
                ApplyImpulse(a, b, c.RA[k], c.RB[k], t * (total - c.TangentImpulse[k]));
                c.TangentImpulse[k] = total;
            }
        }

        // Pushes overlapping bodies apart, measuring the overlap again from the current positions.
        private static void SolvePosition(Contact c)
        {
            Body a = c.Shape1.body;
            Body b = c.Shape2.body;
            Manifold m = new Manifold();
            Collider.Collide(c.Shape1, a.xf, c.Shape2, b.xf, ref m);
            for (int k = 0; k < m.Count; k++)
            {
                Vec2 p = k == 0 ? m.Point0 : m.Point1;
                float separation = k == 0 ? m.Separation0 : m.Separation1;
                float correction = MathUtil.Clamp(Settings.Baumgarte * (separation + Settings.LinearSlop), -Settings.MaxCorrection, 0f);
                if (correction < 0f)
                {
                    Vec2 ra = p - a.center;
                    Vec2 rb = p - b.center;
                    Push(a, b, ra, rb, m.Normal * (-correction * InverseMass(a, b, ra, rb, m.Normal)));
                }
            }
        }

        private void IntegratePositions(float dt)
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                Body b = bodies[i];
                if (!b.IsActive)
                    continue;
                // Cap the motion of one step so that nothing flies off through the ground.
                float move = b.linearVelocity.Length() * dt;
                if (move > Settings.MaxTranslation)
                    b.linearVelocity = b.linearVelocity * (Settings.MaxTranslation / move);
                float turn = Math.Abs(b.angularVelocity * dt);
                if (turn > Settings.MaxRotation)
                    b.angularVelocity = b.angularVelocity * (Settings.MaxRotation / turn);
                b.center += b.linearVelocity * dt;
                b.angle += b.angularVelocity * dt;
                b.SynchronizeTransform();
            }
        }

        // Refreshes the bounds of moved bodies and puts bodies to sleep after a still half second.
        private void UpdateSleep(float dt)
        {
            float linear = Settings.LinearSleepTolerance * Settings.LinearSleepTolerance;
            float angular = Settings.AngularSleepTolerance * Settings.AngularSleepTolerance;
            for (int i = 0; i < bodies.Count; i++)
            {
                Body b = bodies[i];
                if (!b.IsActive)
                    continue;
                b.UpdateAabb();
                bool still = b.linearVelocity.LengthSquared() <= linear && b.angularVelocity * b.angularVelocity <= angular;
                b.sleepTime = doSleep && b.allowSleep && still ? b.sleepTime + dt : 0f;
                if (b.sleepTime >= Settings.TimeToSleep)
                    b.PutToSleep();
            }
        }
    }
}
