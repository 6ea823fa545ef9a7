using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Dynamics;
using Restibo.DrawingSystem;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    /// <summary>
    /// Holds one DestructableWall as BallSource holds its ball: a sensor box where the wall
    /// stands, which adds, updates and draws the wall and makes it whole again when slept.
    /// </summary>
    public class DestructableWallSource : PhysicsObject
    {
        static Texture2D sourceTexture;
        public static DestructableWallListener wallListener = new DestructableWallListener();

        DestructableWall wall;
        Vector2 size;
        public int Threshold;

        public DestructableWallSource(World world, Vector2 position, float width, float height, int threshold, GraphicsDevice graphicsDevice)
            : base(world)
        {
            Position = position;
            size = new Vector2(width, height);
            Threshold = threshold;

            PolygonDef box = new PolygonDef();
            box.SetAsBox(width / 2, height / 2);
            box.Density = 0;
            box.IsSensor = true;
            shapes.Add(box);

            wall = new DestructableWall(world, width, height, graphicsDevice, threshold, true, this);
            wall.Position = position;
        }

        public static void LoadContent(GraphicsDevice graphics)
        {
            sourceTexture = DrawingHelper.CreateRectangleTexture(graphics, 256, 256, Color.Honeydew);
        }

        public override void AddToWorld()
        {
            base.AddToWorld();
            wall.AddToWorld();
        }

        public override void Update(float dt)
        {
            wall.Update(dt);
            base.Update(dt);
        }

        /// <summary>
        /// The wall comes back whole and asleep.
        /// </summary>
        public void SleepWall()
        {
            wall.setSensor(false);
            wall.Body.PutToSleep();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // A faint outline marks where the wall returns to.
            spriteBatch.Draw(sourceTexture, MPos, null, new Color(Color.White, 40), 0, new Vector2(sourceTexture.Width, sourceTexture.Height) / 2f, new Vector2(size.X * GameScreen.SCALE / 256, size.Y * GameScreen.SCALE / 256), SpriteEffects.None, 0);
            // A broken wall fades out in its own Draw.
            wall.Draw(spriteBatch);
        }

        public override string WriteData()
        {
            return wall.WriteData();
        }
    }

    /// <summary>
    /// A player holding at least the wall's threshold in spikes breaks it on touch.
    /// </summary>
    public class DestructableWallListener : ContactListener
    {
        public override void Add(ContactPoint point)
        {
            Break(point.Shape1.GetBody().GetUserData() as DestructableWall, point.Shape2.GetBody().GetUserData() as Player);
            Break(point.Shape2.GetBody().GetUserData() as DestructableWall, point.Shape1.GetBody().GetUserData() as Player);
        }

        static void Break(DestructableWall wall, Player player)
        {
            if (wall != null && player != null && player.spikeAmount >= wall.ds.Threshold)
            {
                wall.setSensor(true);
            }
        }
    }
}
