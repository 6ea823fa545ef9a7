/*
 * A sensor-only tree that shows the collected keys and ends the level on contact.
 * KeyTreeContactListener, a Box2D contact listener, checks each persisting contact between a tree
 * and a player and sets GameScreen.victory when the player's victory check passes. The tree holds
 * a reference to the player so Draw can overlay an outline of every key the player has acquired at
 * fixed offsets on the tree sprite. Its textures are static and come from LoadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;
using Box2DX;
using Restibo.ScreenSystem;

namespace Restibo.Common
{
    public class KeyTreeContactListener : ContactListener
    {
        public KeyTreeContactListener()
        {
            //Nothing needed
        }

        /// <summary>
        /// Box2D gives a contact's two shapes in no set order, so both pairings of tree and player
        /// are checked; either one passing checkVictory is enough.
        /// </summary>
        public override void Persist(ContactPoint point)
        {
            if ((point.Shape2.GetBody().GetUserData() is Keytree) &&
                point.Shape1.GetBody().GetUserData() is Player)
            {
                Player pl = (Player)point.Shape1.GetBody().GetUserData();
                if (pl.checkVictory())
                    GameScreen.victory = true;
            }
            if ((point.Shape1.GetBody().GetUserData() is Keytree) &&
                point.Shape2.GetBody().GetUserData() is Player)
            {
                Player pl = (Player)point.Shape2.GetBody().GetUserData();
                if (pl.checkVictory())
                    GameScreen.victory = true;
            }
        }
    }
    public class Keytree : PhysicsObject
    {
        static Texture2D treeTexture;
        static Texture2D[] KeyTexture = new Texture2D[7];
        Player player;
        /// <summary>
        /// Pixel offsets from the tree's centre for the outline of each of the seven keys, indexed
        /// like the player's KeysAcquired.
        /// </summary>
        Vector2[] keylocation = new Vector2[7];
        Vector2 size = new Vector2();

        public static KeyTreeContactListener ktlistener = new KeyTreeContactListener();

        public Keytree(World world, float width, float height,Player p)
            : base(world) 
        {
            player = p;
            keylocation[0] = new Vector2(30f, 800f);
            keylocation[1] = new Vector2(680f, 800);
            keylocation[2] = new Vector2(170, 120);
            keylocation[3] = new Vector2(850f, 550f);
            keylocation[4] = new Vector2(0f, 370f);
            keylocation[5] = new Vector2(795f, 210f);
            keylocation[6] = new Vector2(540f, -20f);


            PolygonDef tree = new PolygonDef();
            // SetAsBox takes half extents, so the box is 3 times width across and 4 times height
            // tall; as a sensor it reports contacts without pushing the player away.
            tree.SetAsBox(width * 1.5f, height * 2.0f);
            tree.Density = 0f;
            tree.Friction = 0f;
            tree.Restitution = 0f;
            tree.IsSensor = true;
            tree.UserData = this;
            shapes.Add(tree);
            size = new Vector2(width, height);
        }
        public override void Update( float dt)
        {
            // Set on every update so gravity is not applied to the tree's body.
            Body.IgnoresGravity = true;

            base.Update(dt);
        }

        public override string WriteData()
        {
            // A key tree cannot be written out as level data.
            throw new NotSupportedException();
        }
        public static void LoadContent(ContentManager content)
        {
            treeTexture = content.Load<Texture2D>(@"Content\KeyTree");
            KeyTexture[0] = content.Load<Texture2D>(@"Content\Keys\KeyOutline1");
            KeyTexture[1] = content.Load<Texture2D>(@"Content\Keys\KeyOutline2");
            KeyTexture[2] = content.Load<Texture2D>(@"Content\Keys\KeyOutline3");
            KeyTexture[3] = content.Load<Texture2D>(@"Content\Keys\KeyOutline4");
            KeyTexture[4] = content.Load<Texture2D>(@"Content\Keys\KeyOutline5");
            KeyTexture[5] = content.Load<Texture2D>(@"Content\Keys\KeyOutline6");
            KeyTexture[6] = content.Load<Texture2D>(@"Content\Keys\KeyOutline7");
        }




        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(treeTexture.Width, treeTexture.Height) / 2;
            // The scale maps a 256-pixel texture to size times GameScreen.SCALE pixels on each
            // axis; layer depth is 0.02.
            spriteBatch.Draw(treeTexture, MPos, null, Color.White, Angle, origin, new Vector2(size.X * GameScreen.SCALE / 256, size.Y * GameScreen.SCALE / 256), SpriteEffects.None, 20f / 1000f);

            for (int i = 0; i < player.KeysAcquired.Length; i++)
            {
                if (player.KeysAcquired[i])
                {
                    // Outlines reuse the tree's origin, rotation and scale, with the offset added
                    // to MPos as it stands.
                    spriteBatch.Draw(KeyTexture[i], MPos+keylocation[i], null, Color.White, Angle, origin, new Vector2(size.X * GameScreen.SCALE / 256, size.Y * GameScreen.SCALE / 256), SpriteEffects.None, 20f / 1000f);
                }
            }
        }

    }
}
