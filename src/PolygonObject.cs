using Microsoft.Xna.Framework;
using Box2DX.Dynamics;
using Restibo.Common;
using Restibo.DrawingSystem;

namespace Restibo
{
    /// <summary>
    /// A physics body drawn as a filled polygon. Camera and Drawer are shared by every polygon.
    /// </summary>
    public abstract class PolygonObject : PhysicsObject
    {
        public static Vector2 Camera;
        public static PolyDrawer Drawer;

        public PolygonObject(World world)
            : base(world)
        {
        }
    }
}
