/*
 * The base for pickups: a circle with zero density, friction and restitution whose one shape is
 * made a sensor, so bodies pass through it while contacts are still reported; subclasses define
 * what givePowers grants, and it stops drawing once Dead.
 */
using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;
using Microsoft.Xna.Framework.Graphics;
namespace Restibo.Common
{
    public abstract class PowerUp : CircleObject
    {
        bool acquired;
        public static PowerUpListenerList ListenerList = new PowerUpListenerList();
        public abstract void givePowers(Player pl);

        public PowerUp(World world, Texture2D texture)
            : base(world, texture, 0f, 0f, 0f)
        {
            shapes[0].IsSensor = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!Dead)
                base.Draw(spriteBatch);
        }

        public bool Acquired
        {
            get { return acquired; }
            set { acquired = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
        }
    }
}
