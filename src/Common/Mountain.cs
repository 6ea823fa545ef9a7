/*
 * Defines a rectangular sensor area that detects overlaps without any collision response; it is
 * drawn as a stretched black square and written out as a tagged block of text. The constructor
 * adds the box definition to the inherited shapes list instead of creating fixtures directly.
 * LoadContent must run once before any Draw, because the shared texture is static.
 */
using Box2DX.Collision;
using Box2DX.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
	public class Mountain : PhysicsObject
	{
		private Vector2 size;

		public static MountainContactListener mountainListener = new MountainContactListener();

		private static Texture2D mountainTexture;

		public Mountain(World world, float width, float height, GraphicsDevice graphicsDevice) : base(world)
		{
			PolygonDef polygonDef = new PolygonDef();
			// SetAsBox takes half-extents, so halving the arguments gives a box exactly width by
			// height.
			polygonDef.SetAsBox(width / 2f, height / 2f);
			polygonDef.Density = 0f;
			polygonDef.Friction = 0f;
			polygonDef.Restitution = 0f;
			// As a sensor, the box reports overlaps to the contact listener, but bodies pass
			// through it.
			polygonDef.IsSensor = true;
			polygonDef.UserData = this;
			this.shapes.Add(polygonDef);
			this.size = new Vector2(width, height);
		}

		public override void Update(float dt)
		{
			// Gravity is switched off again on every step, before the base update runs.
			this.Body.IgnoresGravity = true;
			base.Update(dt);
		}

		public static void LoadContent(GraphicsDevice graphics)
		{
			Mountain.mountainTexture = DrawingHelper.CreateRectangleTexture(graphics, 256, 256, Color.Black);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			Vector2 origin = new Vector2(Mountain.mountainTexture.Width, Mountain.mountainTexture.Height) / 2f;
			// Stretches the 256-pixel square to size * SCALE pixels. For example, a width of 2
			// with a SCALE of 50 gives a horizontal scale of 100 / 256, about 0.39.
			spriteBatch.Draw(Mountain.mountainTexture, this.MPos, null, Color.White, this.Angle, origin, new Vector2(this.size.X * GameScreen.SCALE / 256f, this.size.Y * GameScreen.SCALE / 256f), SpriteEffects.None, 0.02f);
		}

		public override string WriteData()
		{
			// Writes one value per line: the tag, then X, Y, width and height.
			string text = "<Mountain>\n";
			text = text + this.Position.X + "\n";
			text = text + this.Position.Y + "\n";
			text = text + this.size.X + "\n";
			text = text + this.size.Y + "\n";
			return text;
		}
	}
}
