/*
 * A single contact listener that serves every power-up. Whenever a Player body touches a body
 * whose user data is any PowerUp, in either shape order, that power-up grants its powers, is
 * marked acquired, dies and is removed from the world.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;
using Restibo.DrawingSystem;

namespace Restibo.Common
{
    public class PowerUpListenerList : ContactListener
    {
        public PowerUpListenerList()
        {
        }

        public override void Add(ContactPoint point)
        {
            // The power-up is taken from the contact's body user data rather than stored, so the
            // listener needs no constructor state and one instance covers all power-ups.
            if ((point.Shape2.GetBody().GetUserData() as Player) != null
                    && (point.Shape1.GetBody().GetUserData() as PowerUp) != null)
            {
                PowerUp p = (PowerUp)(point.Shape1.GetBody().GetUserData());
                Player thePlayer = ((Player)point.Shape2.GetBody().GetUserData());
                p.givePowers(thePlayer);
                p.Acquired = true;
                p.Die();
                p.RemoveFromWorld();
            }
            if ((point.Shape1.GetBody().GetUserData() as Player) != null
                    && (point.Shape2.GetBody().GetUserData() as PowerUp) != null)
            {
                PowerUp p = (PowerUp)(point.Shape2.GetBody().GetUserData());
                Player thePlayer = ((Player)point.Shape1.GetBody().GetUserData());
                p.givePowers(thePlayer);
                p.Acquired = true;
                p.Die();
                p.RemoveFromWorld();
            }
        }
    }
}
