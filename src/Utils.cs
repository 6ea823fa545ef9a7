using Microsoft.Xna.Framework;
using Box2DX.Common;

namespace Restibo
{
    public static class Utils
    {
        public static Vector2 Convert(Vec2 v)
        {
            return new Vector2(v.X, v.Y);
        }

        public static Vec2 Convert(Vector2 v)
        {
            return new Vec2(v.X, v.Y);
        }
    }

    /// <summary>
    /// Particle kinds; each value is the particle's life in updates.
    /// </summary>
    public enum Particles
    {
        POWERUPPARTICLE = 40
    }
}
