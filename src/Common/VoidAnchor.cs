/*
 * Places an anchor point in the physics world and tracks whether a player is near it. Each
 * VoidAnchor builds its own sensor circle and creates an InnerAnchor partner at the same position;
 * the partner is a static, sleeping sensor that links back through its va field. The shared
 * AnchorListenerList reacts when a Player touches an InnerAnchor: it makes that VoidAnchor the
 * player's nearestAnchor, resets oldAnchorDistance, stores the current distance, and sets
 * outerIntersect so Draw adds a white ring. LoadContent must run before the first constructor,
 * which hands the static anchorTexture to the base and reads its Width, and before any Draw, which
 * needs anchorRing.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;
using Box2DX.Collision;
using Restibo.DrawingSystem;

namespace Restibo.Common
{
    /// <summary>
    /// The anchor's own shape is a sensor circle, while contact handling for players goes through
    /// the separate InnerAnchor body.
    /// </summary>
    public class VoidAnchor : CircleObject
    {
        private const float MIN_VELOCITY = 5.0f;

        /// <summary>
        /// Set by AnchorListenerList when a player picks this anchor as nearest, and cleared when
        /// the player moves to another anchor or leaves; Draw reads it to show the ring.
        /// </summary>
        public bool outerIntersect = false;
        public bool innerIntersect = false;
        

        /// <summary>
        /// Created in each constructor; contacts on this body, not on the anchor itself, are what
        /// the listener handles.
        /// </summary>
        private InnerAnchor anchorOrbit;

        /// <summary>
        /// While this is non-null, Draw shows the ring whatever outerIntersect says.
        /// </summary>
        public Joint rotationalJoint = null;

        /// <summary>
        /// A single static listener instance that all anchors share.
        /// </summary>
        public static AnchorListenerList anchorList = new AnchorListenerList();

        /// <summary>
        /// Both static textures stay null until LoadContent has run.
        /// </summary>
        private static Texture2D anchorRing;
        private static Texture2D anchorTexture;

        /// <summary>
        /// Uses the static anchorTexture, so a null texture here means LoadContent was not called
        /// first.
        /// </summary>
        public VoidAnchor(World world, GraphicsDevice graphicsDevice, Vector2 Position) :
            base(world, anchorTexture, 0, 0, 0)
        {
            this.texture = anchorTexture;
            // Each anchor creates its own 12-radius black texture for its partner rather than
            // sharing one.
            this.anchorOrbit = new InnerAnchor(world, DrawingHelper.CreateCircleTexture(graphicsDevice, 12, Color.Black), this);

            this.Position = Position;
            anchorOrbit.Position = Position;

            anchorOrbit.AddToWorld();
            // Keeps the partner body from falling.
            anchorOrbit.Body.IgnoresGravity = true;

            CircleDef shapeDef = new CircleDef();
            // Drops whatever shapes the base constructor added, so the single sensor below is the
            // anchor's only shape.
            shapes.Clear();
            // Texture pixels are scaled down by 100 to get the physics radius, e.g. a texture 24
            // pixels wide gives a radius of 0.24.
            shapeDef.Radius = texture.Width / 100.0f;
            shapeDef.Density = 0.0f;
            shapeDef.Friction = 0.0f;
            shapeDef.Restitution = 0.0f;
            // A sensor reports contacts but takes part in no collision response, so players pass
            // through it.
            shapeDef.IsSensor = true;
            // Lets contact code get from the shape back to this anchor.
            shapeDef.UserData = this;
            shapes.Add(shapeDef);
        }

        /// <summary>
        /// Builds the 12-radius black anchor texture and the larger 15-radius white ring drawn
        /// behind it.
        /// </summary>
        public static void LoadContent(GraphicsDevice graphics)
        {
            anchorTexture = DrawingHelper.CreateCircleTexture(graphics, 12, Color.Black);
            anchorRing = DrawingHelper.CreateCircleTexture(graphics, 15, Color.White);
        }

        /// <summary>
        /// Same steps as the first constructor, but the caller supplies the texture that sets both
        /// the drawn image and the sensor radius.
        /// </summary>
        public VoidAnchor(World world, GraphicsDevice graphicsDevice, Texture2D texture, Vector2 Position) :
            base(world, texture, 0, 0, 0)
        {
            this.texture = texture;
            this.anchorOrbit = new InnerAnchor(world, DrawingHelper.CreateCircleTexture(graphicsDevice, 12, Color.Black), this);

            this.Position = Position;
            anchorOrbit.Position = Position;

            anchorOrbit.AddToWorld();
            anchorOrbit.Body.IgnoresGravity = true;

            CircleDef shapeDef = new CircleDef();
            shapes.Clear();
            shapeDef.Radius = texture.Width / 100.0f;
            shapeDef.Density = 0.0f;
            shapeDef.Friction = 0.0f;
            shapeDef.Restitution = .0f;
            shapeDef.IsSensor = true;
            shapeDef.UserData = true;
            shapes.Add(shapeDef);
        }

        /// <summary>
        /// Read by the listener's Remove through the player's orbitingAnchor to decide whether
        /// leaving contact clears the nearest anchor.
        /// </summary>
        private bool isActive = false;
        public bool IsActive
        {
            get { return isActive;}
            set { isActive = value; }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Centers the ring on MPos by using half its size as the origin.
            Vector2 anchorOrigin = new Vector2(anchorRing.Width, anchorRing.Height) / 2.0f;

            if (rotationalJoint != null || outerIntersect)
            {
                // Drawn before base.Draw, so within the same batch the anchor texture is submitted
                // after the ring.
                spriteBatch.Draw(anchorRing, MPos, null, Color.White, Angle, anchorOrigin, 1.0f, SpriteEffects.None, 0.0f);
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Writes a tag line, then X, then Y, each ending in a newline; a position of (3, 4.5)
        /// gives "&lt;VoidAnchor&gt;\n3\n4.5\n".
        /// </summary>
        public override string WriteData()
        {
            string write = "<VoidAnchor>\n";
            write += Position.X + "\n";
            write += Position.Y + "\n";
            return write;
        }
    }

    /// <summary>
    /// Uses a fixed radius of 3 rather than one taken from the texture, and keeps a reference to
    /// the VoidAnchor it belongs to.
    /// </summary>
    public class InnerAnchor : CircleObject
    {
        public VoidAnchor va;
        public InnerAnchor(World world, Texture2D texture, VoidAnchor v) : 
            base(world, texture, 0, 0, 0)
        {
            this.va = v;

            CircleDef shapeDef = new CircleDef();
            shapes.Clear();
            shapeDef.Radius = 3.0f;
            shapeDef.Density = 0.0f;
            shapeDef.Friction = 0.0f;
            shapeDef.Restitution = 0.0f;
            shapeDef.IsSensor = true;
            shapeDef.UserData = this;
            shapes.Add(shapeDef);

            // The body has to exist before it can be made static and put to sleep, so it stays
            // fixed at its position.
            AddToWorld();
            Body.SetStatic(true);
            Body.PutToSleep();
        }
    }

    /// <summary>
    /// Every callback checks both shape orders, because either shape of a contact may belong to the
    /// player.
    /// </summary>
    public class AnchorListenerList : ContactListener
    {
        public AnchorListenerList()
            : base()
        {
        }

        /// <summary>
        /// A new contact only claims the anchor while the player has no orbitJoint, so touching
        /// another anchor during an orbit changes nothing.
        /// </summary>
        public override void Add(ContactPoint point)
        {
            if (

                point.Shape2.GetBody().GetUserData() is Player &&
                point.Shape1.GetBody().GetUserData() is InnerAnchor)
            {
                Player p = (Player)point.Shape2.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape1.GetBody().GetUserData()).va;
                if (p.orbitJoint == null)
                {
                    p.nearestAnchor = anchor;
                    // Reset to a large value whenever a new nearest anchor is taken.
                    p.oldAnchorDistance = 99999;
                    // The distance between the two bodies' centers after Utils.Convert; the
                    // argument order does not change the result.
                    p.AnchorDistance = Vector2.Distance(
                    Utils.Convert(point.Shape2.GetBody().GetPosition()),
                    Utils.Convert(point.Shape1.GetBody().GetPosition()));

                    anchor.outerIntersect = true;
                }
            }
            // Mirror of the branch above with the player as Shape1.
            if (

                point.Shape1.GetBody().GetUserData() is Player &&
                point.Shape2.GetBody().GetUserData() is InnerAnchor)
            {
                Player p = (Player)point.Shape1.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape2.GetBody().GetUserData()).va;
                if (p.orbitJoint == null)
                {
                    p.nearestAnchor = anchor;
                    p.oldAnchorDistance = 99999;
                    p.AnchorDistance = Vector2.Distance(
                    Utils.Convert(point.Shape2.GetBody().GetPosition()),
                    Utils.Convert(point.Shape1.GetBody().GetPosition()));

                    anchor.outerIntersect = true;
                }

            }


        }

        /// <summary>
        /// Unlike Add, this does not check orbitJoint; it only acts when the touched anchor differs
        /// from the current nearestAnchor.
        /// </summary>
        public override void Persist(ContactPoint point)
        {
            if (

                point.Shape2.GetBody().GetUserData() is InnerAnchor &&
                point.Shape1.GetBody().GetUserData() is Player)
            {
                Player p = (Player)point.Shape1.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape2.GetBody().GetUserData()).va;
                if (p.nearestAnchor != anchor)
                {
                    // Clears the ring on the previous anchor so only the newly chosen one keeps
                    // outerIntersect set.
                    if (p.nearestAnchor != null)
                    {
                        p.nearestAnchor.outerIntersect = false;
                    }

                    p.nearestAnchor = anchor;
                    p.oldAnchorDistance = 99999;
                    p.AnchorDistance = Vector2.Distance(
                    Utils.Convert(point.Shape2.GetBody().GetPosition()),
                    Utils.Convert(point.Shape1.GetBody().GetPosition()));
                    anchor.outerIntersect = true;
                }
            }
            if (

                point.Shape1.GetBody().GetUserData() is InnerAnchor &&
                point.Shape2.GetBody().GetUserData() is Player)
            {
                Player p = (Player)point.Shape2.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape1.GetBody().GetUserData()).va;
                if (p.nearestAnchor != anchor)
                {
                    if (p.nearestAnchor != null)
                    {
                        p.nearestAnchor.outerIntersect = false;
                    }

                    p.nearestAnchor = anchor;
                    p.oldAnchorDistance = 99999;
                    p.AnchorDistance = Vector2.Distance(
                    Utils.Convert(point.Shape2.GetBody().GetPosition()),
                    Utils.Convert(point.Shape1.GetBody().GetPosition()));
                    anchor.outerIntersect = true;
                }
            }

        }

        /// <summary>
        /// Leaving contact clears nearestAnchor and the flag only when the player has an
        /// orbitingAnchor that is not active; otherwise both stay as they are.
        /// </summary>
        public override void Remove(ContactPoint point)
        {
            if (

                point.Shape2.GetBody().GetUserData() is InnerAnchor &&
                point.Shape1.GetBody().GetUserData() is Player)
            {
                Player p = (Player)point.Shape1.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape2.GetBody().GetUserData()).va;
                if (p.orbitingAnchor != null && !p.orbitingAnchor.IsActive)
                {
                    p.nearestAnchor = null;
                    anchor.outerIntersect = false;
                }
            }
            if (

                point.Shape1.GetBody().GetUserData() is InnerAnchor &&
                point.Shape2.GetBody().GetUserData() is Player)
            {
                Player p = (Player)point.Shape2.GetBody().GetUserData();
                VoidAnchor anchor = ((InnerAnchor)point.Shape1.GetBody().GetUserData()).va;
                if (p.orbitingAnchor != null && !p.orbitingAnchor.IsActive)
                {
                    p.nearestAnchor = null;
                    anchor.outerIntersect = false;
                }

            }


        }

    }
}
