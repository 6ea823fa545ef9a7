// Stand-in for the Box2DX physics library, written for this game: only the members the game calls.
// Bodies, contact callbacks and the distance joint.
using System;
using Box2DX.Collision;
using Box2DX.Common;

namespace Box2DX.Dynamics
{
    // Tuning values of the solver.
    internal static class Settings
    {
        public const float LinearSlop = 0.005f;
        public const float Baumgarte = 0.2f;
        public const float MaxCorrection = 0.2f;
        public const float VelocityThreshold = 1f;
        public const float MaxTranslation = 4f;
        public const float MaxRotation = 0.5f * (float)Math.PI;
        public const float LinearSleepTolerance = 0.01f;
        public const float AngularSleepTolerance = 2f / 180f * (float)Math.PI;
        public const float TimeToSleep = 0.5f;
        public const int MinVelocityIterations = 8;
        public const int MinPositionIterations = 3;
    }

    public class BodyDef
    {
        public Vec2 Position;
        public float Angle;
        public object UserData;
        public bool AllowSleep = true;
    }

    /// <summary>
    /// A rigid body. A body that left the world still answers from its last state.
    /// </summary>
    public class Body
    {
        internal World world;
        internal bool alive = true;
        internal object userData;
        internal bool allowSleep;

        internal XForm xf;
        internal float angle;
        internal Vec2 localCenter;
        internal Vec2 center;
        internal Vec2 linearVelocity;
        internal float angularVelocity;

        internal float mass;
        internal float invMass;
        internal float inertia;
        internal float invInertia;
        internal bool staticFlag;

        internal bool sleeping;
        internal float sleepTime;

        internal Shape shapeList;
        internal Shape lastShape;
        internal AABB aabb;
        internal int checkStamp;

        internal Body(BodyDef def, World world)
        {
            this.world = world;
            userData = def.UserData;
            allowSleep = def.AllowSleep;
            angle = def.Angle;
            xf.Set(def.Position, def.Angle);
            center = def.Position;
        }

        // Can move: alive, has mass, not asleep.
        internal bool IsActive
        {
            get { return alive && invMass > 0f && !sleeping; }
        }

        // Inverse mass and inertia as the solver sees them: zero for anything that cannot move.
        internal float SolverInvMass
        {
            get { return IsActive ? invMass : 0f; }
        }

        internal float SolverInvInertia
        {
            get { return IsActive ? invInertia : 0f; }
        }

        public Shape CreateShape(ShapeDef def)
        {
            Shape shape;
            if (def is CircleDef)
                shape = new CircleShape((CircleDef)def);
            else if (def is PolygonDef)
                shape = new PolygonShape((PolygonDef)def);
            else
                throw new ArgumentException("Unknown shape definition.");
            shape.body = this;
            shape.id = world.NextShapeId();
            if (lastShape == null)
                shapeList = shape;
            else
                lastShape.next = shape;
            lastShape = shape;
            UpdateAabb();
            return shape;
        }

        /// <summary>
        /// Mass, centre and inertia from the shape densities; a body without mass is static.
        /// </summary>
        public void SetMassFromShapes()
        {
            mass = 0f;
            inertia = 0f;
            Vec2 weighted = new Vec2(0f, 0f);
            for (Shape s = shapeList; s != null; s = s.next)
            {
                float m, i;
                Vec2 c;
                s.ComputeMass(out m, out c, out i);
                mass += m;
                weighted += c * m;
                inertia += i;
            }
            localCenter = mass > 0f ? weighted * (1f / mass) : new Vec2(0f, 0f);
            inertia = mass > 0f ? inertia - mass * localCenter.LengthSquared() : 0f;
            center = xf.Apply(localCenter);
            UpdateMassFlags();
        }

        private void UpdateMassFlags()
        {
            invMass = staticFlag || mass <= 0f ? 0f : 1f / mass;
            invInertia = invMass > 0f && inertia > 0f ? 1f / inertia : 0f;
            if (invMass == 0f)
            {
                linearVelocity = new Vec2(0f, 0f);
                angularVelocity = 0f;
            }
        }

        public Vec2 GetPosition()
        {
            return xf.Position;
        }

        public float GetAngle()
        {
            return angle;
        }

        public Vec2 GetWorldCenter()
        {
            return center;
        }

        public Vec2 GetLinearVelocity()
        {
            return linearVelocity;
        }

        public void SetLinearVelocity(Vec2 v)
        {
            if (invMass == 0f)
                return;
            linearVelocity = v;
            if (v.X != 0f || v.Y != 0f)
                WakeUp();
        }

        public float GetAngularVelocity()
        {
            return angularVelocity;
        }

        public void SetAngularVelocity(float w)
        {
            if (invMass == 0f)
                return;
            angularVelocity = w;
            if (w != 0f)
                WakeUp();
        }

        /// <summary>
        /// Changes the velocities as an impulse at a world point would; no effect on static bodies.
        /// </summary>
        public void ApplyImpulse(Vec2 impulse, Vec2 point)
        {
            if (invMass == 0f)
                return;
            WakeUp();
            linearVelocity += impulse * invMass;
            angularVelocity += invInertia * MathUtil.Cross(point - center, impulse);
        }

        /// <summary>
        /// Moves the body origin and sets its angle; the sleep state is left as it is.
        /// </summary>
        public bool SetXForm(Vec2 position, float angle)
        {
            this.angle = angle;
            xf.Set(position, angle);
            center = xf.Apply(localCenter);
            UpdateAabb();
            return true;
        }

        public void PutToSleep()
        {
            sleeping = true;
            sleepTime = 0f;
            linearVelocity = new Vec2(0f, 0f);
            angularVelocity = 0f;
        }

        public bool IsSleeping()
        {
            return sleeping;
        }

        /// <summary>
        /// A static body never moves; making it dynamic again takes the mass from its shapes.
        /// </summary>
        public void SetStatic(bool flag)
        {
            staticFlag = flag;
            if (flag)
                UpdateMassFlags();
            else
                SetMassFromShapes();
        }

        public bool IgnoresGravity { get; set; }

        public object GetUserData()
        {
            return userData;
        }

        public Shape GetShapeList()
        {
            return shapeList;
        }

        internal void WakeUp()
        {
            if (sleeping)
            {
                sleeping = false;
                sleepTime = 0f;
            }
        }

        // Rebuilds the origin transform from the centre of mass and angle.
        internal void SynchronizeTransform()
        {
            xf.Set(new Vec2(0f, 0f), angle);
            xf.Position = center - xf.Rotate(localCenter);
        }

        internal void UpdateAabb()
        {
            aabb.LowerBound = new Vec2(float.MaxValue, float.MaxValue);
            aabb.UpperBound = new Vec2(float.MinValue, float.MinValue);
            for (Shape s = shapeList; s != null; s = s.next)
                s.AddToAabb(xf, Collider.TouchMargin, ref aabb);
        }
    }

    /// <summary>
    /// The two shapes of a contact, always in the same order for the same contact.
    /// </summary>
    public class ContactPoint
    {
        public Shape Shape1;
        public Shape Shape2;
    }

    /// <summary>
    /// Hears contacts starting (Add), going on (Persist) and ending (Remove).
    /// </summary>
    public class ContactListener
    {
        public virtual void Add(ContactPoint point)
        {
        }

        public virtual void Persist(ContactPoint point)
        {
        }

        public virtual void Remove(ContactPoint point)
        {
        }
    }

    /// <summary>
    /// Decides whether two shapes may touch at all; asked when a pair first comes near.
    /// </summary>
    public class ContactFilter
    {
        public virtual bool ShouldCollide(Shape shape1, Shape shape2)
        {
            return true;
        }
    }

    public class JointDef
    {
        internal Body body1;
        internal Body body2;
    }

    public abstract class Joint
    {
        internal Body body1;
        internal Body body2;
        internal bool alive = true;

        internal abstract void Prepare(float dt);

        internal abstract void SolveVelocity();

        internal abstract void SolvePosition();
    }

    public class DistanceJointDef : JointDef
    {
        internal Vec2 localAnchor1;
        internal Vec2 localAnchor2;
        internal float length;

        /// <summary>
        /// Joins two bodies at two world points, keeping their current distance.
        /// </summary>
        public void Initialize(Body body1, Body body2, Vec2 anchor1, Vec2 anchor2)
        {
            this.body1 = body1;
            this.body2 = body2;
            localAnchor1 = ToLocal(body1, anchor1);
            localAnchor2 = ToLocal(body2, anchor2);
            length = (anchor2 - anchor1).Length();
        }

        private static Vec2 ToLocal(Body body, Vec2 worldPoint)
        {
            Vec2 d = worldPoint - body.xf.Position;
            return new Vec2(body.xf.Cos * d.X + body.xf.Sin * d.Y, -body.xf.Sin * d.X + body.xf.Cos * d.Y);
        }
    }

    /// <summary>
    /// A rigid rod between two anchor points.
    /// </summary>
    public class DistanceJoint : Joint
    {
        private Vec2 localAnchor1;
        private Vec2 localAnchor2;
        private float length;
        private Vec2 r1;
        private Vec2 r2;
        private Vec2 u;
        private float jointMass;
        private float bias;

        internal DistanceJoint(DistanceJointDef def)
        {
            body1 = def.body1;
            body2 = def.body2;
            localAnchor1 = def.localAnchor1;
            localAnchor2 = def.localAnchor2;
            length = def.length;
        }

        // Anchor offsets from the centres, rod direction and effective mass; returns the rod length.
        private float ComputeAxis()
        {
            r1 = body1.xf.Rotate(localAnchor1 - body1.localCenter);
            r2 = body2.xf.Rotate(localAnchor2 - body2.localCenter);
            u = body2.center + r2 - body1.center - r1;
            float current = u.Normalize();
            if (current == 0f)
                u = new Vec2(0f, -1f);
            float cr1 = MathUtil.Cross(r1, u);
            float cr2 = MathUtil.Cross(r2, u);
            float k = body1.SolverInvMass + body1.SolverInvInertia * cr1 * cr1
                + body2.SolverInvMass + body2.SolverInvInertia * cr2 * cr2;
            jointMass = k > 0f ? 1f / k : 0f;
            return current;
        }

        // Velocity of anchor 2 relative to anchor 1.
        private Vec2 Relative()
        {
            return body2.linearVelocity + MathUtil.Cross(body2.angularVelocity, r2)
                - body1.linearVelocity - MathUtil.Cross(body1.angularVelocity, r1);
        }

        internal override void Prepare(float dt)
        {
            float current = ComputeAxis();
            // Along a circle the end drifts off the rod by (vt * dt)^2 / 2L each step; aiming
            // inward by that much keeps a swinging body from losing its speed.
            Vec2 v = Relative();
            float vn = MathUtil.Dot(u, v);
            float vtSquared = Math.Max(v.LengthSquared() - vn * vn, 0f);
            bias = current > 0f ? -vtSquared * dt / (2f * current) : 0f;
        }

        internal override void SolveVelocity()
        {
            Vec2 p = u * (-jointMass * (MathUtil.Dot(u, Relative()) - bias));
            body1.linearVelocity -= p * body1.SolverInvMass;
            body1.angularVelocity -= body1.SolverInvInertia * MathUtil.Cross(r1, p);
            body2.linearVelocity += p * body2.SolverInvMass;
            body2.angularVelocity += body2.SolverInvInertia * MathUtil.Cross(r2, p);
        }

        internal override void SolvePosition()
        {
            float c = MathUtil.Clamp(ComputeAxis() - length, -Settings.MaxCorrection, Settings.MaxCorrection);
            World.Push(body1, body2, r1, r2, u * (-jointMass * c));
        }
    }
}
