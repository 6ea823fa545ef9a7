/*
 * Runs the main play area: it builds a Box2DX physics world, fills it from a level file plus
 * hand-placed terrain, pickups and props, then steps, culls and draws that world each frame.
 * Objects are filed into a 7×7 grid of map sections: objectList is used for drawing, sleeping and
 * removal, and updateObjectList for the few types that get per-frame Update calls.
 * determineLocation maps a position to a cell, and CheckSong tracks the player's cell to swap
 * music and put other cells to sleep. Update wraps and clamps the player, then Simulate updates
 * only the current cell, removes dead objects with particle effects and steps the world. Draw
 * follows the player with a static camera shared with PolygonObject and lays a black overlay whose
 * alpha TransitionOn and TransitionOff move between 252 and 0. LoadContent must run before Update,
 * HandleInput or Draw, since it creates Player, the grid lists and the terrain they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Restibo.Common;

#region GameScreen.cs - Where most of this game is played
/* 
 * This is the screen where the actual game lives. 
 */
#endregion

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// Screen that owns the physics world, the section grid and the player; the fields below are
    /// shared by loading, simulation and drawing.
    /// </summary>
    public class GameScreen : Screen
    {
        #region Field Region

        /// <summary>
        /// Pixels per physics unit: positions are multiplied by it for drawing and section lookup,
        /// and pixel offsets are divided by it to get back to world units (20 px / 50 = 0.4 units).
        /// </summary>
        public const float SCALE = 50;
        /// <summary>
        /// Alpha of the full-screen black overlay drawn last in Draw. It starts at 252 and moves in
        /// steps of 4, so it stays a multiple of 4 and hits 0 and 252 exactly, which the equality
        /// tests in TransitionOn and TransitionOff depend on.
        /// </summary>
        public byte TRANSITION_ALPHA = 252;
        protected const float MARGIN_X = 34, MARGIN_Y = 50;
        /// <summary>
        /// Size of the physics bounds, computed in the constructor and exposed through Width and
        /// Height.
        /// </summary>
        private float WIDHT, HEIGHT;

        /// <summary>
        /// Section grid indexed [x section, y section] as returned by determineLocation; each cell
        /// holds the objects to draw, sleep and remove there. This initial array is replaced by the
        /// parser's grid in LoadContent.
        /// </summary>
        List<PhysicsObject>[,] objectList = new List<PhysicsObject>[7, 7];
        /// <summary>
        /// Per-cell lists of objects whose Update is called by Simulate while the player is in that
        /// cell; one object can be listed in several cells.
        /// </summary>
        List<PhysicsObject>[,] updateObjectList = new List<PhysicsObject>[7, 7];
        /// <summary>
        /// Scratch list for objects found dead during Simulate. They are removed after the scans,
        /// so the grid lists are not changed while being looped over, and the list is cleared at
        /// the end of each Simulate.
        /// </summary>
        List<PhysicsObject> tempObjects = new List<PhysicsObject>();
        public List<SavePoint> savePoints = new List<SavePoint>();
        SavePoint lastSave;
        bool dataChanged;
        bool restart;

        int slot;
        /// <summary>
        /// Static, so it is shared by every GameScreen and keeps its value across screens; once
        /// true, Update removes p5 and UpdateObjectList stops putting Friends to sleep.
        /// </summary>
        public static bool victory = false;
        public Player Player;
        Key Key;

        Texture2D background, restiboTex, circleTex;
        Texture2D[] transitions = new Texture2D[6];
        Texture2D[] thoughts = new Texture2D[17];
        Texture2D[] tree_thoughts = new Texture2D[2];
        ParticleGenerator particles;
        Random randGen = new Random();

        /// <summary>
        /// Previous (opx, opy) and current (px, py) section of the player, refreshed by CheckSong;
        /// px and py index the grids in Simulate and pick the drawn neighbourhood in Draw.
        /// </summary>
        int opx, opy, px, py;

        Box2DX.Dynamics.World world;
        Box2DX.Collision.AABB aabb;
        Vector2[] platforms;
        Vector2[] platforms2;
        Vector2[] platforms3;
        Vector2[] platforms4;
        Vector2[] platforms5;
        Vector2[] platforms6;
        Vector2[] platforms7;
        Vector2[] platforms8;
        /// <summary>
        /// Ground pieces kept as fields so Draw can draw them directly; they are not put into
        /// objectList. p5 is set to null once victory removes it.
        /// </summary>
        Terrain p1, p2, p4, p5, p6, p7, p8;
        Vector2[] tutPlat1;
        Vector2[] tutPlat2;
        Vector2[] tutPlat3;
        Vector2[] tutPlat4;
        Vector2[] tutPlat5;
        Vector2[] tutPlat6;
        Vector2[] des;
        /// <summary>
        /// Pickup and hazard arrays iterated in LoadContent; none of them is assigned in this
        /// class, so they must be filled before LoadContent reaches its pickup loops.
        /// </summary>
        public Bubble[] bubbles;
        public Feather[] feathers;
        public Spring[] springs;
        public Spike[] spikes;
        public ClawP[] claws;
        public Key[] keys;
        public Blackhole[] blackholes;
        public Keytree keytree;

        string nextSong;
        int songtimer;
        /// <summary>
        /// 7×7 song names indexed [px, py]; songLocations is used when the player walks into a
        /// section, saveLocations when CheckSong is told the move was a teleport.
        /// </summary>
        string[,] songLocations;
        string[,] saveLocations;

        DataParser parser;

        ParallaxLayer parallax;

        /// <summary>
        /// Static camera offset in pixels, shared by all instances; each time it is set here it is
        /// also copied to PolygonObject.Camera so polygons draw with the same offset.
        /// </summary>
        static Vector2 camera;
        public static Vector2 Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        /// <summary>
        /// Left and right edges, in world units, of the shaft area; several platforms, tutorial
        /// ledges, props, thought images and the translucent column in Draw are placed relative to
        /// them.
        /// </summary>
        float X1, X2;

        #endregion

        #region Constructor Region

        /// <summary>
        /// Sets up the song tables, the physics bounds and world, and the terrain outlines; the
        /// bodies themselves are created later in LoadContent. The screen starts in TransitionOn
        /// with the overlay at 252.
        /// </summary>
        public GameScreen(float width,float height,int slot,Vector2 gravity, bool restart)
            : base()
        {
            songLocations = new string[7, 7]{{"buffer","buffer","buffer","buffer","buffer","Thejet","Thejet"},
                                             {"Rococo","Rococo","buffer","Omnomnom","buffer","buffer","buffer"},
                                             {"Rococo","Rococo","buffer","Omnomnom","buffer","Gar","Gar"},
                                             {"Rococo","Rococo","Omnomnom","Omnomnom","buffer","Gar","Gar"},
                                             {"buffer","buffer","Lulz","Lulz","buffer","buffer","buffer"},
                                             {"Octopus","buffer","Lulz","Lulz","buffer","Thejet","Thejet"},
                                             {"Octopus","buffer","Lulz","Lulz","buffer","Thejet","Thejet"}};

            saveLocations = new string[7, 7] { {"Octopus","Octopus","Lulz","Lulz","Lulz","Thejet","Thejet"},
                                             {"Rococo","Rococo","Omnomnom","Omnomnom","Omnomnom","Gar","Gar"},
                                             {"Rococo","Rococo","Omnomnom","Omnomnom","Omnomnom","Gar","Gar"},
                                             {"Rococo","Rococo","Omnomnom","Omnomnom","Omnomnom","Gar","Gar"},
                                             {"Octopus","Octopus","Lulz","Lulz","Lulz","Thejet","Thejet"},
                                             {"Octopus","Octopus","Lulz","Lulz","Lulz","Thejet","Thejet"},
                                             {"Octopus","Octopus","Lulz","Lulz","Lulz","Thejet","Thejet"}};
            State = ScreenState.TransitionOn;
            this.slot = slot;
            this.restart = restart;
            aabb = new Box2DX.Collision.AABB();
            // Physics bounds in world units: x from -30.72 to 660.72 and y from -675 (the top,
            // since negative y is higher on screen) to 50. Update wraps and clamps the player just
            // inside these.
            aabb.LowerBound = new Box2DX.Common.Vec2(-30.72f,-675f);
            aabb.UpperBound = new Box2DX.Common.Vec2(660.72f, 50f);

            // 660.72 - (-30.72) gives a width of 691.44, and 50 - (-675) gives a height of 725.
            WIDHT = aabb.UpperBound.X - aabb.LowerBound.X;
            HEIGHT = aabb.UpperBound.Y - aabb.LowerBound.Y;
            // Gravity arrives as an XNA vector and is converted to a Box2DX vector for the world.
            world = new Box2DX.Dynamics.World(aabb, Utils.Convert(gravity), true);

            X1 = 540f;
            X2 = 568f;

            // Each outline is the four corners of an axis-aligned box, in order around it;
            // platforms spans x -30.72..85 and y 0..40. platforms5, 6 and 7 make a strip from 85
            // to 115 at y 0..15, and platforms8 lies at y 25..40, which leaves a gap from 15 to 25
            // between them.
            platforms = new Vector2[4]{new Vector2(aabb.LowerBound.X,0),new Vector2(85f,0),new Vector2(85f,40f),new Vector2(aabb.LowerBound.X,40f)};
            platforms2 = new Vector2[4] { new Vector2(X2, 0), new Vector2(aabb.UpperBound.X, 0), new Vector2(aabb.UpperBound.X, 40), new Vector2(X2, 40) };
            platforms3 = new Vector2[4] { new Vector2(X1,30) , new Vector2(X2,30), new Vector2(X2,40), new Vector2(X1,40f) };
            platforms4 = new Vector2[4] { new Vector2(115f, 0f), new Vector2(X1, 0f), new Vector2(X1, 40), new Vector2(115, 40) };
            platforms5 = new Vector2[4] { new Vector2(97f, 0f), new Vector2(102f, 0), new Vector2(102, 15), new Vector2(97, 15) };
            platforms6 = new Vector2[4] { new Vector2(85f, 0f), new Vector2(97, 0), new Vector2(97, 15), new Vector2(85, 15) };
            platforms7 = new Vector2[4] { new Vector2(102, 0f), new Vector2(115, 0), new Vector2(115, 15), new Vector2(102, 15) };
            platforms8 = new Vector2[4] { new Vector2(85f, 25f), new Vector2(115, 25f), new Vector2(115, 40), new Vector2(85, 40) };
            // Thin ledges, one unit thick, placed inside the shaft between X1 and X2.
            tutPlat1 = new Vector2[4]{new Vector2(X1+9f,3f) , new Vector2(X2,3f), new Vector2(X2,4), new Vector2(X1+9,4f) };
            tutPlat2 = new Vector2[4] { new Vector2(X1 + 8, 21f), new Vector2(X2, 21f), new Vector2(X2, 22), new Vector2(X1 + 8f, 22) };
            tutPlat3 = new Vector2[4] { new Vector2(X1, 19f), new Vector2(X2-2, 19f), new Vector2(X2-2, 20), new Vector2(X1, 20f) };
            tutPlat4 = new Vector2[4] { new Vector2(X1, 13f), new Vector2(X2 - 9, 13f), new Vector2(X2 - 9, 14), new Vector2(X1, 14f) };
            tutPlat5 = new Vector2[4] { new Vector2(X1, 8f), new Vector2(X1 + 7, 8f), new Vector2(X1 + 7, 9), new Vector2(X1, 9f) };

            TRANSITION_OFF_TIME = 62;
            TRANSITION_ON_TIME = 62;

            // Particle system shared by the player's effects, pickup bursts and save effects;
            // Update advances it and Draw draws it.
            particles = new ParticleGenerator(200, 50);
            parallax = new ParallaxLayer();
            nextSong = "Rococo";

            // Stops whatever song was playing; LoadContent later starts "Octopus".
            Main.audio.StopSong();
        }

        #endregion

        #region Loading/Saving

        /// <summary>
        /// Loads shared content, builds the level and places the player. Order matters: static
        /// content loads first, then the listeners are set, and the update grid is initialised
        /// before the import loop adds to it. Player must exist before the pickup loops and Keytree
        /// use it.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            Restibo.Common.Void.LoadContent(this.ScreenManager.GraphicsDevice);
            VoidAnchor.LoadContent(this.ScreenManager.GraphicsDevice);
            Player.LoadContent(this.ScreenManager.ContentManager);
            Terrain.LoadContent(this.ScreenManager.ContentManager);
            ClawP.LoadContent(this.ScreenManager.ContentManager);
            Feather.LoadContent(this.ScreenManager.ContentManager);
            Bubble.LoadContent(this.ScreenManager.ContentManager);
            Spike.LoadContent(this.ScreenManager.ContentManager);
            Spring.LoadContent(this.ScreenManager.ContentManager);
            VoidGate.LoadContent(this.ScreenManager.ContentManager);
            SavePoint.LoadContent(this.ScreenManager.ContentManager);
            Ball.LoadContent(this.ScreenManager.ContentManager);
            Keytree.LoadContent(this.ScreenManager.ContentManager);
            DestructableWallSource.LoadContent(this.ScreenManager.GraphicsDevice);
            DestructableWall.LoadContent(this.ScreenManager.GraphicsDevice);
            Mountain.LoadContent(this.ScreenManager.GraphicsDevice);
            Blackhole.LoadContent(this.ScreenManager.ContentManager);
            Friends.LoadContent(this.ScreenManager.ContentManager);
            Restibo.Common.Key.LoadContent(this.ScreenManager.ContentManager);
            parallax.LoadContent(this.ScreenManager.ContentManager);

            // The world gets the contact listeners held as static members of several object
            // classes, plus a contact filter from Friends.
            world.SetContactListener(Terrain.terrainListener);
            world.SetContactListener(Mountain.mountainListener);
            world.SetContactListener(Restibo.Common.Void.voidListener);
            world.SetContactListener(PowerUp.ListenerList);
            world.SetContactListener(VoidAnchor.anchorList);
            world.SetContactListener(Keytree.ktlistener);
            world.SetContactListener(DestructableWallSource.wallListener);
            world.SetContactFilter(Friends.fcf);

            circleTex = Restibo.DrawingSystem.DrawingHelper.CreateCircleTexture(ScreenManager.GraphicsDevice, 6, Color.Green);

            // Every updateObjectList cell needs a list before the import loop below and the
            // Friends, Blackhole and Keytree code add to it.
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                    updateObjectList[i, j] = new List<PhysicsObject>();
            }

            parser = new DataParser(world,this.ScreenManager.GraphicsDevice);
            parser.Game = this;
            // The parser returns the level's objects already filed into a 7×7 grid, which replaces
            // objectList.
            objectList = parser.importLevel("Content//Levels//final13.RLVL", new Vector2(0, 0), false, ScreenManager.PolyDrawer);

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    foreach (PhysicsObject po in objectList[i, j])
                    {
                        // Save points from the level are tied to this screen and collected, so
                        // HandleInput and Draw reach all of them whatever cell they are in.
                        if (po is SavePoint)
                        {
                            ((SavePoint)po).Game = this;
                            savePoints.Add((SavePoint)po);
                        }

                        // Only these types get per-frame Update calls. A VoidGate is also listed
                        // in the columns to its left and right, guarded at columns 0 and 6, so it
                        // keeps updating while the player is beside its section.
                        if (po is BallSource || po is DestructableWallSource || po is VoidGate || po is Player)
                        {
                            updateObjectList[i, j].Add(po);
                            if (i - 1 >= 0 && po is VoidGate)
                                updateObjectList[i - 1, j].Add(po);
                            if (i + 1 < 7 && po is VoidGate)
                                updateObjectList[i + 1, j].Add(po);
                        }

                        AddObject(po);
                        // Everything except balls, destructable walls, the player and void gates
                        // becomes static, and every body starts asleep.
                        if (!(po is Ball) && !(po is DestructableWall) && !(po is Player) && !(po is VoidGate))
                            po.Body.SetStatic(true);
                        po.Body.PutToSleep();
                    }
                }
            }

            background = ScreenManager.ContentManager.Load<Texture2D>("Content//background");
            restiboTex = ScreenManager.ContentManager.Load<Texture2D>("Content//Restibo//RestiboFull");

            // Transition strips T1..T6 fill transitions[0..5], and thought images t_1..t_16 fill
            // thoughts[0..15].
            for (int i = 0; i < 6; i++)
                transitions[i] = ScreenManager.ContentManager.Load<Texture2D>("Content//Transitions//T" + (i + 1));

            for (int i = 0; i < 16; i++)
                thoughts[i] = ScreenManager.ContentManager.Load<Texture2D>("Content//Thoughts//t_" + (i + 1));

            tree_thoughts[0] = ScreenManager.ContentManager.Load<Texture2D>("Content//Thoughts//t_KeyTree");
            tree_thoughts[1] = ScreenManager.ContentManager.Load<Texture2D>("Content//Thoughts//t_KeyTreeUnlock");

            #region terrain
            // Each Terrain is built from an outline and that outline's first corner.
            p1 = new Terrain(world, platforms, platforms[0], 0, 1, 0f);
            p2 = new Terrain(world, platforms2, platforms2[0], 0, 1, 0f);
            p4 = new Terrain(world, platforms4, platforms4[0], 0, 1, 0f);
            p5 = new Terrain(world, platforms5, platforms5[0], 0, 1, 0f);
            p6 = new Terrain(world, platforms6, platforms6[0], 0, 1, 0f);
            p7 = new Terrain(world, platforms7, platforms7[0], 0, 1, 0f);
            p8 = new Terrain(world, platforms8, platforms8[0], 0, 1, 0f);

            Terrain shaftFloor = new Terrain(world, platforms3, platforms3[0], 0, 1, 0f);
            Terrain tutTerrain1 = new Terrain(world, tutPlat1, tutPlat1[0], 0, 1, 0f);
            Terrain tutTerrain2 = new Terrain(world, tutPlat2, tutPlat2[0], 0, 1, 0f);
            Terrain tutTerrain4 = new Terrain(world, tutPlat4, tutPlat4[0], 0, 1, 0f);
            Terrain tutTerrain5 = new Terrain(world, tutPlat5, tutPlat5[0], 0, 1, 0f);

            AddObject(p1);
            AddObject(p2);
            AddObject(p4);
            AddObject(p5);
            AddObject(p6);
            AddObject(p7);
            AddObject(p8);
            AddObject(shaftFloor);
            // These pieces are put into cell [6,0] directly. determineLocation gives that same
            // cell here: x near 540..568 gives 540 * 50 / 4500 = 6, and y between 3 and 40 is
            // above -500 px, so the row is 0.
            Vector2 location = determineLocation(shaftFloor);
            objectList[6, 0].Add(shaftFloor);
            AddObject(tutTerrain1);
            location = determineLocation(tutTerrain1);
            objectList[6, 0].Add(tutTerrain1);
            AddObject(tutTerrain2);
            location = determineLocation(tutTerrain2);
            objectList[6, 0].Add(tutTerrain2);
            AddObject(tutTerrain4);
            location = determineLocation(tutTerrain4);
            objectList[6, 0].Add(tutTerrain4);
            AddObject(tutTerrain5);
            location = determineLocation(tutTerrain5);
            objectList[6, 0].Add(tutTerrain5);
            #endregion
            
            // Props placed relative to the shaft; each is added to the world and filed in the cell
            // of its position.
            Restibo.Common.Void v1 = new Restibo.Common.Void(world, 4, ScreenManager.GraphicsDevice);
            v1.Position = new Vector2(X2 - 4.5f, 14.5f);
            AddObject(v1);
            location = determineLocation(v1);
            objectList[(int)location.X, (int)location.Y].Add(v1);

            Restibo.Common.Void v2 = new Restibo.Common.Void(world, 3, ScreenManager.GraphicsDevice);
            v2.Position = new Vector2(X1 + 11, 10);
            AddObject(v2);
            location = determineLocation(v2);
            objectList[(int)location.X, (int)location.Y].Add(v2);

            VoidAnchor va = new VoidAnchor(world,ScreenManager.GraphicsDevice, new Vector2(X1+11,9));
            AddObject(va);
            location = determineLocation(va);
            objectList[(int)location.X, (int)location.Y].Add(va);

            Mountain m1 = new Mountain(world,2,2, ScreenManager.GraphicsDevice);
            m1.Position = new Vector2(X1+5.5f, 25);
            AddObject(m1);
            location = determineLocation(m1);
            objectList[(int)location.X, (int)location.Y].Add(m1);

            Mountain m2 = new Mountain(world,2,2, ScreenManager.GraphicsDevice);
            m2.Position = new Vector2(X1+3.5f, 4);
            AddObject(m2);
            location = determineLocation(m2);
            objectList[(int)location.X, (int)location.Y].Add(m2);

            Mountain m3 = new Mountain(world,2,2, ScreenManager.GraphicsDevice);
            m3.Position = new Vector2(100, 8);
            AddObject(m3);
            location = determineLocation(m3);
            objectList[(int)location.X, (int)location.Y].Add(m3);

            Mountain m4 = new Mountain(world,2,2, ScreenManager.GraphicsDevice);
            m4.Position = new Vector2(100, 20);
            AddObject(m4);
            location = determineLocation(m4);
            objectList[(int)location.X, (int)location.Y].Add(m4);

            // Fourteen Friends spawn at (100, 20), which is cell [1,0]: 5000 / 4500 = 1.11
            // truncates to 1, and 1000 px > -500 gives row 0. They also go into that cell's update
            // list, and Simulate updates them even while they are asleep.
            for (int i = 0; i < 14; i++)
            {
                Friends f = new Friends(world,1);
                f.Position = new Vector2(100, 20);
                AddObject(f);
                location = determineLocation(f);
                objectList[(int)location.X, (int)location.Y].Add(f);
                updateObjectList[(int)location.X, (int)location.Y].Add(f);
            }

            // One hand-placed save point just right of the shaft, added to the same list as the
            // save points from the level.
            SavePoint sp1 = new SavePoint(this.ScreenManager.GraphicsDevice, world, new Vector2(X2 + 2f, -0.57f), 1,this);
            savePoints.Add(sp1);
            AddObject(sp1);
            location = determineLocation(sp1);
            objectList[(int)location.X, (int)location.Y].Add(sp1);

            this.des = new Vector2[4]{new Vector2(18f,-6),new Vector2(19,-6),new Vector2(19,-5),new Vector2(18,-5)};

            // The section of the player's starting position seeds both the previous and current
            // section. If a restart or the save data then moves the player to another section, the
            // first CheckSong sees a change, swaps the song and sleeps the other cells.
            Player = new Player(world, 1f, 1f, .5f);
            Vector2 loc = determineLocation(Player);
            opx = (int)loc.X;
            opy = (int)loc.Y;
            px = (int)loc.X;
            py = (int)loc.Y;

            // A restart puts the player in the shaft at (X2 - 2, 29); otherwise the save data for
            // this slot is read.
            if(restart)
                Player.Position = new Vector2(X2-2, 29f);
            else
                parser.LoadSaveData(slot);

            AddObject(Player);

            // Bubbles already acquired are counted into totalBubbles instead of being placed; the
            // others are filed in their cell, added to the world and made static. The feather,
            // spring, spike and claw loops below do the same without counting.
            Player.totalBubbles = 0;
            foreach (Bubble bub in bubbles)
            {
                if (!bub.Acquired)
                {
                    location = determineLocation(bub);
                    objectList[(int)location.X, (int)location.Y].Add(bub);
                    bub.AddToWorld();
                    bub.Body.SetStatic(true);
                }
                else
                {
                    Player.totalBubbles++;
                }
            }

            foreach (Feather f in feathers)
            {
                if (!f.Acquired)
                {
                    location = determineLocation(f);
                    objectList[(int)location.X, (int)location.Y].Add(f);
                    f.AddToWorld();
                    f.Body.SetStatic(true);
                }
            }

            foreach (Spring s in springs)
            {
                if (!s.Acquired)
                {
                    location = determineLocation(s);
                    objectList[(int)location.X, (int)location.Y].Add(s);
                    s.AddToWorld();
                    s.Body.SetStatic(true);
                }
            }

            foreach (Spike s in spikes)
            {
                if (!s.Acquired)
                {
                    location = determineLocation(s);
                    objectList[(int)location.X, (int)location.Y].Add(s);
                    s.AddToWorld();
                    s.Body.SetStatic(true);
                }
            }

            foreach (ClawP c in claws)
            {
                if (!c.Acquired)
                {
                    location = determineLocation(c);
                    objectList[(int)location.X, (int)location.Y].Add(c);
                    c.AddToWorld();
                    c.Body.SetStatic(true);
                }
            }

            // Null entries in keys are skipped. Acquired keys set Player.KeysAcquired at their
            // Number, so Number must be a valid index there.
            foreach (Key k in keys)
            {
                if (k != null && !k.Acquired)
                {
                    location = determineLocation(k);
                    objectList[(int)location.X, (int)location.Y].Add(k);
                    k.AddToWorld();
                    k.Body.SetStatic(true);
                }

                if (k != null && k.Acquired)
                    Player.KeysAcquired[k.Number] = true;
            }

            // Blackholes are always placed, whatever their state, and also go into the update list
            // of their cell.
            foreach (Blackhole b in blackholes)
            {
                location = determineLocation(b);
                objectList[(int)location.X, (int)location.Y].Add(b);
                updateObjectList[(int)location.X, (int)location.Y].Add(b);
                b.AddToWorld();
                b.Body.SetStatic(true);
            }

            // Keytree at (92.5, -10.5) falls in cell [1,1]: 4625 / 4500 truncates to 1, and -525
            // px is below -500 but above -4000, which gives row 1.
            keytree = new Keytree(world, 6, 6, Player);
            keytree.Position = new Vector2(92.5f, -10.5f);
            location = determineLocation(keytree);
            objectList[(int)location.X, (int)location.Y].Add(keytree);
            updateObjectList[(int)location.X, (int)location.Y].Add(keytree);
            keytree.AddToWorld();
            keytree.Body.SetStatic(true);

            Player.IsGrounded = true;

            // Starts the opening music; later section changes swap it through CheckSong.
            Main.audio.SwapSong("Octopus");
        }

        

        #endregion

        #region Management Methods

        /// <summary>
        /// Only adds the body to the physics world; callers file the object into objectList
        /// themselves.
        /// </summary>
        public void AddObject(PhysicsObject obj)
        {
            obj.AddToWorld();
        }

        /// <summary>
        /// Finds the cell from the object's current position, so the object must still be in that
        /// cell's list for the removal to find it; the body leaves the world either way.
        /// </summary>
        public void RemoveObject(PhysicsObject obj)
        {
            Vector2 section = determineLocation(obj);
            objectList[(int)section.X, (int)section.Y].Remove(obj);
            obj.RemoveFromWorld();
        }

        /// <summary>
        /// This method decides how the screen fades into
        /// the next one to load (Next). 
        /// </summary>
        public void TransitionOff()
        {
            // At 252 the overlay is fully faded in, so the next screen is added, the title music
            // starts and this screen removes itself. Starting from Active (alpha 0), this takes 63
            // updates of +4.
            if (TRANSITION_ALPHA == 252)
            {
                ScreenManager.AddScreen(Next);
                Main.audio.SwapSong("Title");
                ScreenManager.RemoveScreen(this);
                return;
            }
            TRANSITION_ALPHA += 4;
        }

        /// <summary>
        /// This method decides how this screen fades
        /// in from the last one
        /// </summary>
        public void TransitionOn()
        {
            // Starting from 252, it takes 252 / 4 = 63 updates to reach 0, after which the screen
            // becomes Active.
            if (TRANSITION_ALPHA == 0)
            {
                State = ScreenState.Active;
                return;
            }
            TRANSITION_ALPHA -= 4;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set to true by Simulate whenever a power-up is collected.
        /// </summary>
        public bool DataChanged
        {
            get { return dataChanged; }
            set { dataChanged = value; }
        }

        public DataParser Data
        {
            get { return parser; }
        }

        /// <summary>
        /// Save slot the screen was built with; LoadContent reads save data from it when not
        /// restarting.
        /// </summary>
        public int Slot
        {
            get {return slot;}
        }

        public float Width
        {
            get {return WIDHT;}
        }

        public float Height
        {
            get{return HEIGHT;}
        }

        /// <summary>
        /// Read by CreateSaveParticles, which needs it to be non-null.
        /// </summary>
        public SavePoint LastSavePoint
        {
            get { return lastSave; }
            set { lastSave = value; }
        }

        public List<SavePoint> SavePoints
        {
            get { return savePoints; }
        }

        #endregion

        #region Update

        /// <summary>
        /// Runs the transition step, then wraps and clamps the player and advances particles and
        /// physics. Only the Inactive state, set by pausing, skips the rest, so the world keeps
        /// simulating during fades.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            switch (State)
            {
                case ScreenState.TransitionOn:
                    TransitionOn();
                    break;
                case ScreenState.TransitionOff:
                    TransitionOff();
                    break;
                case ScreenState.Inactive:
                    return;
            }

            // Horizontal wrap: below -30.72 + 10.24 = -20.48 the player jumps to 660.72 - 12.8 =
            // 647.92, and the reverse at the right edge. The camera is recomputed at once so it is
            // centred on the new spot right away.
            if (Player.Position.X <= aabb.LowerBound.X + 10.24f)
            {
                Player.Position = new Vector2(aabb.UpperBound.X - 12.8f, Player.Position.Y);
                if(!Player.Hanging)
                {
                    // Centres the player: with a game width of 1280 and x = 100, X = -5000 + 640 =
                    // -4360, and the vertical term adds 25 px. While the player is hanging, the
                    // claw location is followed instead, as Draw does.
                    Camera = new Vector2(-Player.Position.X * SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Position.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                else
                {
                    Camera = new Vector2(-Player.Claw_Location.X* SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Claw_Location.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                PolygonObject.Camera = Camera;
            }
            else if (Player.Position.X >= aabb.UpperBound.X - 12.8f)
            {
                Player.Position = new Vector2(aabb.LowerBound.X + 10.24f, Player.Position.Y);
                if (!Player.Hanging)
                {
                    Camera = new Vector2(-Player.Position.X * SCALE + ((Main)ScreenManager.Game).GameWidth/2, -Player.Position.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                else
                {
                    Camera = new Vector2(-Player.Claw_Location.X * SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Claw_Location.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                    PolygonObject.Camera = Camera;
            }

            // Top clamp, three units inside the upper bound of -675.
            if (Player.Position.Y < -672f)
            {
                Player.Position = new Vector2(Player.Position.X, -672f);
                if (!Player.Hanging)
                {
                    Camera = new Vector2(-Player.Position.X * SCALE + ((Main)ScreenManager.Game).GameWidth/2, -Player.Position.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                else
                {
                    Camera = new Vector2(-Player.Claw_Location.X * SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Claw_Location.Y * SCALE + ((Main)ScreenManager.Game).GameHeight /2+ 25);
                }
                PolygonObject.Camera = Camera;
            }

            // Once victory is set, the small block p5 (x 97..102, y 0..15) leaves the world;
            // setting it to null makes this run only once and stops Draw from drawing it.
            if (victory && p5 != null)
            {
                p5.RemoveFromWorld();
                p5 = null;
            }

            Player.AddParticles(particles, ScreenManager.Input);
            particles.Update();
            // Physics advances by a fixed 1/FPS per update rather than by measured frame time.
            Simulate(1f / Main.FPS);
        }

        /// <summary>
        /// Maps a position to its grid cell. Columns are 4500 px (90 units) wide and truncated
        /// toward zero, so x from -30.72 up to 90 gives 0, and x of 630 or more gives 7, which
        /// CheckSong clamps to 6 for px. Rows use pixel-Y bands that match the background bands in
        /// Draw, e.g. y = -10.5 is -525 px, which gives row 1.
        /// </summary>
        public Vector2 determineLocation(PhysicsObject po)
        {
            Vector2 section = new Vector2();
            section.X = (int)((po.Position.X * SCALE) / (4500));
            float pixelY = po.Position.Y*SCALE;
            if(pixelY > -500)
            {
                    section.Y = 0;
            }
            else if(pixelY > -4000)
            {
                    section.Y = 1;
            }
            else if(pixelY > -7500)
            {
                section.Y = 2;
            }
            else if (pixelY > -12000)
            {
                section.Y = 3;
            }
            else if (pixelY > -17500)
            {
                section.Y = 4;
            }
            else if (pixelY > -24000)
            {
                section.Y = 5;
            }
            else if (pixelY > -32000)
            {
                section.Y = 6;
            }

                // Positions below -32000 px (y under -640) match no band and leave Y at its
                // default of 0.
                return section;
        }

        /// <summary>
        /// Puts to sleep the objects of every cell other than (x, y); the test is true whenever
        /// either index differs. Save points are never put to sleep, and Friends are slept only
        /// while victory is false. Destructable wall sources and ball sources also sleep what they
        /// spawned before their own body sleeps.
        /// </summary>
        public void UpdateObjectList(int x, int y)
        {
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    for (int k = 0; k < objectList[i, j].Count; k++)
                    {
                        if (Math.Abs(x - i) >= 1 || Math.Abs(y - j) >= 1)
                        {
                            if (!(objectList[i, j][k] is SavePoint) && (!(objectList[i, j][k] is Friends) || !victory ))
                            {
                                if (objectList[i, j][k] is DestructableWallSource)
                                    ((DestructableWallSource)objectList[i, j][k]).SleepWall();
                                if (objectList[i, j][k] is BallSource)
                                    ((BallSource)objectList[i, j][k]).SleepBall();
                                objectList[i, j][k].Body.PutToSleep();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the player's section and, on a change, swaps the music and sleeps all other
        /// cells, including the one just left. The teleport flag picks saveLocations instead of
        /// songLocations; Simulate passes false.
        /// </summary>
        public void CheckSong(bool teleport)
        {
            Vector2 section = determineLocation(Player);

            opx = px;
            opy = py;
            px = (int)section.X;
            py = (int)section.Y;

            // Only px is clamped to 0..6; the rows from determineLocation are 0..6 already.
            if (px > 6)
                px = 6;
            if (px < 0)
                px = 0;

            if (px != opx || py != opy)
            {
                if (teleport)
                    Main.audio.SwapSong(saveLocations[px, py]);
                else
                    Main.audio.SwapSong(songLocations[px, py]);
                UpdateObjectList((int)section.X, (int)section.Y);
            }

        }

        /// <summary>
        /// One simulation tick: refresh the section, update the current cell's update list, collect
        /// dead objects, play pickup effects, remove them, then step the world. Objects in other
        /// cells get no Update calls.
        /// </summary>
        public void Simulate(float dt)
        {   
            CheckSong(false);

            // Awake objects update, and Friends and VoidGates update even while asleep; dead ones
            // are only collected here.
            for (int i = 0; i < updateObjectList[px, py].Count; i++)
            {
                if (updateObjectList[px, py][i].Dead)
                    tempObjects.Add(updateObjectList[px, py][i]);
                else if (!updateObjectList[px, py][i].Body.IsSleeping() || updateObjectList[px, py][i] is Friends || updateObjectList[px, py][i] is VoidGate)
                    updateObjectList[px, py][i].Update(dt);
            }
            
            // Dead power-ups in the current cell are gathered too, since pickups are not in the
            // update lists.
            for (int i = 0; i < objectList[px, py].Count; i++)
            {
                if (objectList[px, py][i] is PowerUp && objectList[px, py][i].Dead)
                    tempObjects.Add(objectList[px, py][i]);
            }

            // For each removed power-up, every type except Bubble sets happyAni to 30. Five
            // particles with the pickup's texture appear within about 0.4 units (Next(-20, 20) px
            // / 50) and drift upward, and dataChanged is raised.
            for (int i = 0; i < tempObjects.Count; i++)
            {
                if (tempObjects[i] is PowerUp)
                {
                    if (!(tempObjects[i] is Bubble))
                        Player.happyAni = 30;
                    particles.addParticle((int)Particles.POWERUPPARTICLE, tempObjects[i].Position + new Vector2(randGen.Next(-20, 20),randGen.Next(-20,20))/SCALE, new Vector2(0,-.01f), .5f, (float)(randGen.NextDouble() * Math.PI * 2),.05f,0,4,((PowerUp)tempObjects[i]).Texture,Color.White,SpriteBlendMode.AlphaBlend);
                    particles.addParticle((int)Particles.POWERUPPARTICLE, tempObjects[i].Position + new Vector2(randGen.Next(-20, 20), randGen.Next(-20, 20)) / SCALE, new Vector2(0, -.01f), .5f, (float)(randGen.NextDouble() * Math.PI * 2), .05f, 0, 4, ((PowerUp)tempObjects[i]).Texture, Color.White, SpriteBlendMode.AlphaBlend);
                    particles.addParticle((int)Particles.POWERUPPARTICLE, tempObjects[i].Position + new Vector2(randGen.Next(-20, 20), randGen.Next(-20, 20)) / SCALE, new Vector2(0, -.01f), .5f, (float)(randGen.NextDouble() * Math.PI * 2), .05f, 0, 4, ((PowerUp)tempObjects[i]).Texture, Color.White, SpriteBlendMode.AlphaBlend);
                    particles.addParticle((int)Particles.POWERUPPARTICLE, tempObjects[i].Position + new Vector2(randGen.Next(-20, 20), randGen.Next(-20, 20)) / SCALE, new Vector2(0, -.01f), .5f, (float)(randGen.NextDouble() * Math.PI * 2), .05f, 0, 4, ((PowerUp)tempObjects[i]).Texture, Color.White, SpriteBlendMode.AlphaBlend);
                    particles.addParticle((int)Particles.POWERUPPARTICLE, tempObjects[i].Position + new Vector2(randGen.Next(-20, 20), randGen.Next(-20, 20)) / SCALE, new Vector2(0, -.01f), .5f, (float)(randGen.NextDouble() * Math.PI * 2), .05f, 0, 4, ((PowerUp)tempObjects[i]).Texture, Color.White, SpriteBlendMode.AlphaBlend);
                    dataChanged = true;
                }

                // Removal goes through RemoveObject, so each dead object must still sit in the
                // cell its position maps to.
                RemoveObject(tempObjects[i]);
            }
            tempObjects.Clear();

            // One velocity iteration and one position iteration per world step.
            int velocityIterations = 1;
            int positionIterations = 1;


            world.Step(dt, velocityIterations, positionIterations);
        }

        #endregion

        #region Input and HandleInput
        /// <summary>
        /// Handles pause and quit input, then forwards the input to the player and to every save
        /// point.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // P on its press edge, or a fresh middle-button press, opens the pause screen; setting
            // Inactive makes Update return early.
            if ((input.KeyboardState.IsKeyDown(Keys.P) && input.LastKeyboardState.IsKeyUp(Keys.P) )
                || ((input.MouseState.MiddleButton == ButtonState.Pressed && input.LastMouseState.MiddleButton == ButtonState.Released)))
            {
                ScreenManager.AddScreen(new PauseScreen(Player));
                State = ScreenState.Inactive;
            }

            // Escape acts on release (down last frame, up now). Next is set before TransitionOff
            // so that TransitionOff can add it when the fade completes.
            if (input.LastKeyboardState.IsKeyDown(Keys.Escape) && input.KeyboardState.IsKeyUp(Keys.Escape))
            {
                Next = new MainMenu();
                State = ScreenState.TransitionOff;
            }
            
            // The player and all save points get the input in the same call, whatever section they
            // are in.
            Player.HandleInput(input);
            for (int i = 0; i < savePoints.Count; i++)
                savePoints[i].HandleInput(input,Player);
            base.HandleInput(input);
        }

        #endregion

        #region SaveParticles
        /// <summary>
        /// Spawns ten particles with the Restibo texture spread across the full width of
        /// LastSavePoint, centred on it, and up to half its height on the positive-y side.
        /// Dimensions are in pixels and are divided by SCALE; LastSavePoint must be set first.
        /// </summary>
        public void CreateSaveParticles()
        {
            for (int i = 0; i < 10; i++)
            {
                Vector2 pos = LastSavePoint.Position + new Vector2((float)(randGen.NextDouble()*LastSavePoint.Dimensions.X/SCALE) - LastSavePoint.Dimensions.X/SCALE/2, (float)(randGen.NextDouble()*LastSavePoint.Dimensions.Y/SCALE/2));
                particles.addParticle((int)Particles.POWERUPPARTICLE, pos, new Vector2(0, -.01f), .4f, (float)(randGen.NextDouble() * Math.PI * 2), .1f, 0, 4, restiboTex, Color.White, SpriteBlendMode.AlphaBlend);
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws in three SpriteBatch passes: the background with only the vertical camera offset,
        /// the world with the full camera translation, then the fade overlay untranslated.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Uses a light clear colour while y > -120 (-6000 px, nearer the ground) and a dark
            // one once the player climbs higher.
            if (Player.Position.Y > -120)
                ScreenManager.GraphicsDevice.Clear(new Color(196, 230, 226));
            else
                ScreenManager.GraphicsDevice.Clear(new Color(28, 66, 62));

            // Ends the batch that is open on entry so it can be reopened with a camera transform.
            ScreenManager.SpriteBatch.End();

            
            // The camera is recomputed every frame from the player, or from the claw location
            // while hanging, and shared with PolygonObject.
            if (!Player.Hanging)
            {
                Camera = new Vector2(-Player.Position.X * SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Position.Y * SCALE + ((Main)ScreenManager.Game).GameHeight / 2 + 25);
            }
            else
            {
                Camera = new Vector2(-Player.Claw_Location.X * SCALE + ((Main)ScreenManager.Game).GameWidth / 2, -Player.Claw_Location.Y * SCALE + ((Main)ScreenManager.Game).GameHeight / 2 + 25);
            }
            PolygonObject.Camera = Camera;

            // Translated only by Camera.Y, so these bands span the screen width at any x. Each
            // band ends where the one above begins: -4000 + 3500 = -500, -7500 + 3500 = -4000,
            // down to -24000 + 6500 = -17500, the same borders as determineLocation's rows.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(0, Camera.Y, 0));
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(0, -4000), null, new Color(159, 215, 205), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth,3500), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(0, -7500), null, new Color(116, 195, 192), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 3500), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(0, -12000), null, new Color(88, 184, 174), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 4500), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(0, -17500), null, new Color(77, 167, 157), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 5500), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(0, -24000), null, new Color(53, 125, 118), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 6500), SpriteEffects.None, 0);

            // Transition strips sit on each band border, stretched to the screen width at a height
            // scale of 1.
            ScreenManager.SpriteBatch.Draw(transitions[0], new Vector2(0, -500), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(transitions[1], new Vector2(0, -4000), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(transitions[2], new Vector2(0, -7500), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(transitions[3], new Vector2(0, -12000), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(transitions[4], new Vector2(0, -17500), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(transitions[5], new Vector2(0, -24000), null, Color.White, 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, 1), SpriteEffects.None, 0);

            // This batch has no x translation, so Camera.X is added by hand to place a translucent
            // column 1400 px wide (28 units × 50) over the shaft from X1 to X2.
            ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, new Vector2(Camera.X + (X1 * GameScreen.SCALE), 0), null, new Color(Color.White, 96), 0f, Vector2.Zero, new Vector2((X2 - X1) * GameScreen.SCALE, 1500), SpriteEffects.None, 0f);


            parallax.Draw(ScreenManager.SpriteBatch, Camera);
            
            ScreenManager.SpriteBatch.End();
            // Everything from here on is in world pixels, translated by the full camera.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(Camera.X, Camera.Y, 0));

            //hardcode text in for now
            ScreenManager.SpriteBatch.Draw(thoughts[0], new Vector2((X2 - 12)*SCALE - 400, 1500 - thoughts[0].Height - 2-2), null, new Color(Color.White,200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            // Thought images sit at fixed pixel spots around the shaft and the Keytree, drawn at
            // alpha 200 and scaled to 0.5 or 0.65.
            ScreenManager.SpriteBatch.Draw(thoughts[1], new Vector2(-15+(X1 + 1)*SCALE, 1050), null, new Color(Color.White, 200),0,Vector2.Zero,.65f,SpriteEffects.None,0);
            ScreenManager.SpriteBatch.Draw(thoughts[2], new Vector2((X1 + 6)*SCALE, -100), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[3], new Vector2((X2 + 4)*SCALE, -200), null, new Color(Color.White, 200), 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[4], new Vector2((X2)*SCALE, -200), null, new Color(Color.White, 200), 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[7], new Vector2((X2)*SCALE - thoughts[7].Width - 10, 1500 - thoughts[7].Height - 2-3), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[8], new Vector2((X2 - 13)*SCALE, 800), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[9], new Vector2((X1 + 15)*SCALE, 250), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(thoughts[13], new Vector2((X1 + 15)*SCALE, -100), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(tree_thoughts[0], new Vector2(3850f, -200), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.Draw(tree_thoughts[1], new Vector2(4850f, -200), null, new Color(Color.White, 200), 0, Vector2.Zero, .65f, SpriteEffects.None, 0);

            // Only the 3×3 block of cells around the player's section is drawn, since |px - i| < 2
            // means within one column. Save points are skipped here because all of them are drawn
            // just after, in any cell.
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    if (Math.Abs(px - i) < 2 && Math.Abs(py - j) < 2)
                    {
                        for (int k = 0; k < objectList[i, j].Count; k++)
                        {
                            if (!(objectList[i, j][k] is SavePoint))
                                objectList[i, j][k].Draw(ScreenManager.SpriteBatch);
                        }
                    }
                }
            }

            for (int i = 0; i < savePoints.Count; i++)
                savePoints[i].Draw(ScreenManager.SpriteBatch);

            // Ground pieces held as fields are not in objectList, so they are drawn here every
            // frame; p5 is drawn only until victory removes it.
            p1.Draw(ScreenManager.SpriteBatch);
            p2.Draw(ScreenManager.SpriteBatch);
            p4.Draw(ScreenManager.SpriteBatch);
            p6.Draw(ScreenManager.SpriteBatch);
            p7.Draw(ScreenManager.SpriteBatch);
            p8.Draw(ScreenManager.SpriteBatch);

            if(p5!=null)
                p5.Draw(ScreenManager.SpriteBatch);

            particles.Draw(this.ScreenManager.SpriteBatch, Camera);

            // The player is drawn last in this pass, over particles and terrain.
            Player.Draw(this.ScreenManager.SpriteBatch);

            ScreenManager.SpriteBatch.End();

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Covers the whole screen in black at TRANSITION_ALPHA; this is skipped at 0, once the
            // fade-in has finished.
            if(TRANSITION_ALPHA != 0)
                ScreenManager.SpriteBatch.Draw(ScreenManager.Pixel, Vector2.Zero, null, new Color(Color.Black, TRANSITION_ALPHA), 0, Vector2.Zero, new Vector2(((Main)ScreenManager.Game).GameWidth, ((Main)ScreenManager.Game).GameHeight), SpriteEffects.None, 0);

            base.Draw(gameTime);
        }

        #endregion
    }
}
