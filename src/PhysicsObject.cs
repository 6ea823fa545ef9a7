using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Dynamics;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    /// <summary>
    /// Base of every object in the world. Shapes are gathered before the body exists; AddToWorld
    /// makes the body from BodyDef, with this object as its user data.
    /// </summary>
    public abstract class PhysicsObject
    {
        protected World world;
        protected List<ShapeDef> shapes = new List<ShapeDef>();
        public BodyDef BodyDef = new BodyDef();
        public Body Body;
        bool dead;

        public PhysicsObject(World world)
        {
            this.world = world;
        }

        /// <summary>
        /// In world units; before the body exists it is kept in BodyDef.
        /// </summary>
        public Vector2 Position
        {
            get { return Body != null ? Utils.Convert(Body.GetPosition()) : Utils.Convert(BodyDef.Position); }
            set
            {
                if (Body != null)
                    Body.SetXForm(Utils.Convert(value), Body.GetAngle());
                else
                    BodyDef.Position = Utils.Convert(value);
            }
        }

        /// <summary>
        /// Position in pixels.
        /// </summary>
        public Vector2 MPos
        {
            get { return Position * GameScreen.SCALE; }
        }

        public float Angle
        {
            get { return Body != null ? Body.GetAngle() : BodyDef.Angle; }
        }

        public bool Dead
        {
            get { return dead; }
        }

        public void Die()
        {
            dead = true;
        }

        public virtual void AddToWorld()
        {
            BodyDef.UserData = this;
            Body = world.CreateBody(BodyDef);
            foreach (ShapeDef shape in shapes)
                Body.CreateShape(shape);
            Body.SetMassFromShapes();
        }

        /// <summary>
        /// The body keeps answering after it leaves the world, so Position still reads.
        /// </summary>
        public void RemoveFromWorld()
        {
            if (Body != null)
                world.DestroyBody(Body);
        }

        public virtual void Update(float dt)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// The object's level entry: a tag line, then one value a line.
        /// </summary>
        public abstract string WriteData();
    }
}
