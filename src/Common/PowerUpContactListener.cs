/*
 * A contact listener tied to one power-up. When a contact joins a Player body with that same
 * PowerUp, in either shape order, the power-up grants its powers, is marked acquired, dies and is
 * removed from the world.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;
using Restibo.DrawingSystem;

namespace Restibo.Common
{
    public class PowerUpContactListener : ContactListener
    {
        private PowerUp p;

        public PowerUpContactListener(PowerUp p)
        {
            this.p = p;
        }

        public override void Add(ContactPoint point)
        {
            // Both shape orders are checked because either body may come first. The PowerUp test
            // is by reference, so contacts with other power-ups are ignored.
            if ((point.Shape2.GetBody().GetUserData() as Player) != null
                    && ((point.Shape1.GetBody().GetUserData() as PowerUp) == p))
            {
                Player thePlayer = ((Player)point.Shape2.GetBody().GetUserData());
                p.givePowers(thePlayer);
                p.Acquired = true;
                p.Die();
                p.RemoveFromWorld();
            }
            if ((point.Shape1.GetBody().GetUserData() as Player) != null
                    &&  ((point.Shape2.GetBody().GetUserData() as PowerUp) == p))
            {
                Player thePlayer = ((Player)point.Shape1.GetBody().GetUserData());
                p.givePowers(thePlayer);
                p.Acquired = true;
                p.Die();
                p.RemoveFromWorld();
            }
        }
    }
}
