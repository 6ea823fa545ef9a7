/*
 * Builds a polygon body from vertices given in world units and stores those vertices for drawing
 * and saving. Draw scales the stored vertices to pixels and passes them to the shared PolyDrawer
 * with the shared camera. TerrainContactListener finds a Player touching a terrain body, sets
 * IsGrounded when a contact is added or persists, and clears it when a contact is removed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Dynamics;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    /// <summary>
    /// Ground: a convex polygon body at position, its vertices given in world units.
    /// </summary>
    public class Terrain : PolygonObject
    {
        static Texture2D terrainTexture;
        public static TerrainContactListener terrainListener = new TerrainContactListener();

        Vector2[] vertices;
        float density, friction, restitution;

        public Terrain(World world, Vector2[] vertices, Vector2 position, float density, float friction, float restitution)
            : base(world)
        {
            this.vertices = vertices;
            this.density = density;
            this.friction = friction;
            this.restitution = restitution;
            Position = position;

            PolygonDef polygon = new PolygonDef();
            // The polygon keeps as many vertices as were passed in, in the same order.
            polygon.VertexCount = vertices.Length;
            for (int i = 0; i < vertices.Length; i++)
                polygon.Vertices[i] = Utils.Convert(vertices[i] - position);
            polygon.Density = density;
            polygon.Friction = friction;
            polygon.Restitution = restitution;
            shapes.Add(polygon);
        }

        public static void LoadContent(ContentManager content)
        {
            terrainTexture = content.Load<Texture2D>("Content//Terrain");
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawing reads the stored world-unit vertices and not the body, so the terrain is
            // drawn where it was built.
            Vector2[] pixels = new Vector2[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                pixels[i] = vertices[i] * GameScreen.SCALE;
            Drawer.Draw(spriteBatch, pixels, Camera, terrainTexture);
        }

        /// <summary>
        /// The vertex count, each vertex's X and Y, then density, friction and restitution.
        /// </summary>
        public override string WriteData()
        {
            // Vertices are written as absolute points with no separate position. DataParser's
            // Terrain case reads them back this way and takes the first vertex as the position.
            string write = "<Terrain>\n" + vertices.Length + "\n";
            foreach (Vector2 v in vertices)
                write += v.X + "\n" + v.Y + "\n";
            write += density + "\n" + friction + "\n" + restitution + "\n";
            return write;
        }
    }

    /// <summary>
    /// Touching terrain grounds the player; parting clears it.
    /// </summary>
    public class TerrainContactListener : ContactListener
    {
        static Player PlayerOnTerrain(ContactPoint point)
        {
            // Either shape of a contact can be the terrain, so both sides are checked. A terrain
            // touching anything other than a Player gives null.
            if (point.Shape1.GetBody().GetUserData() is Terrain)
                return point.Shape2.GetBody().GetUserData() as Player;
            if (point.Shape2.GetBody().GetUserData() is Terrain)
                return point.Shape1.GetBody().GetUserData() as Player;
            return null;
        }

        public override void Add(ContactPoint point)
        {
            Player player = PlayerOnTerrain(point);
            if (player != null)
                player.IsGrounded = true;
        }

        public override void Persist(ContactPoint point)
        {
            // Grounding again on every step that a contact lasts keeps the player grounded. For
            // example, when one of two terrain contacts is removed, IsGrounded is set to false,
            // and the remaining contact sets it back to true.
            Add(point);
        }

        public override void Remove(ContactPoint point)
        {
            Player player = PlayerOnTerrain(point);
            // Any removed terrain contact clears IsGrounded, even if another contact still holds,
            // until Persist sets it again.
            if (player != null)
                player.IsGrounded = false;
        }
    }
}
