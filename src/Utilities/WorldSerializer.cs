/*
 * An empty class with only a parameterless constructor; it holds no state and does nothing.
 */
using Box2DX.Dynamics;
using Restibo.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Restibo.DrawingSystem;

namespace Restibo.Utilities
{
    public class WorldSerializer
    {
        public WorldSerializer()
        {
        }
    }
}
