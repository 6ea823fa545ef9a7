/*
 * Reads a level as a text stream of tagged entries with one value per line. It builds each object,
 * adds it to the physics world if asked, and files it in a 7 by 7 grid under the cell that
 * GameScreen.determineLocation returns. Pickups, keys and black holes go into lists that are
 * handed to the GameScreen. Save files hold the last save point's position, the player's counts,
 * one Acquired flag per pickup in the order Pickups builds, and each save point's bubble total,
 * and are read back in that same order. The Game setter must be called before importing, saving or
 * loading, because all three use game.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Dynamics;
using Restibo.Common;
using Restibo.DrawingSystem;
using Restibo.ScreenSystem;
using Restibo.Utilities;

namespace Restibo
{
    /// <summary>
    /// Reads the level, whose entries are what each object's WriteData writes, and writes and
    /// reads the save file of a slot.
    /// </summary>
    public class DataParser
    {
        World world;
        GraphicsDevice graphicsDevice;
        GameScreen game;

        public DataParser(World world, GraphicsDevice graphicsDevice)
        {
            this.world = world;
            this.graphicsDevice = graphicsDevice;
        }

        public GameScreen Game
        {
            set { game = value; }
        }

        public static string SavePath(int slot)
        {
            // Example: slot 2 gives save2.sav in the application base directory.
            return Path.Combine(AppContext.BaseDirectory, "save" + slot + ".sav");
        }

        static float ReadFloat(Reader reader)
        {
            // Invariant culture makes "1.5" parse the same way whatever decimal separator the
            // system uses. A missing line reaches Parse as null and throws.
            return float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        }

        static int ReadInt(Reader reader)
        {
            return int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        }

        static Vector2 ReadVector(Reader reader)
        {
            // Reads two lines, X then Y.
            float x = ReadFloat(reader);
            return new Vector2(x, ReadFloat(reader));
        }

        /// <summary>
        /// Called before AddToWorld, so the position goes into BodyDef and the body is created at
        /// that spot.
        /// </summary>
        static T Place<T>(T obj, Vector2 position) where T : PhysicsObject
        {
            obj.Position = position;
            return obj;
        }

        /// <summary>
        /// Returns the level's objects bucketed by section. Pickups and black holes go only to
        /// the game's arrays; GameScreen places them itself. A black hole's reward stands at the
        /// hole, in its kind's array.
        /// </summary>
        public List<PhysicsObject>[,] importLevel(string path, Vector2 offset, bool addToWorld, PolyDrawer drawer)
        {
            PolygonObject.Drawer = drawer;
            // Every cell gets an empty list up front, so any cell determineLocation picks can be
            // added to.
            List<PhysicsObject>[,] objects = new List<PhysicsObject>[7, 7];
            for (int i = 0; i < 7; i++)
                for (int j = 0; j < 7; j++)
                    objects[i, j] = new List<PhysicsObject>();
            List<Bubble> bubbles = new List<Bubble>();
            List<Feather> feathers = new List<Feather>();
            List<Spring> springs = new List<Spring>();
            List<Spike> spikes = new List<Spike>();
            List<ClawP> claws = new List<ClawP>();
            List<Blackhole> blackholes = new List<Blackhole>();
            // Seven slots indexed by key number. A number outside 0 to 6 throws at the assignment
            // below, and a repeated number replaces the earlier key.
            Key[] keys = new Key[7];

            // A pickup of the kind a level entry or a black hole's reward line names.
            PowerUp Pickup(string kind, Vector2 at)
            {
                switch (kind)
                {
                    // Each case adds the new pickup to its kind's list and returns that same
                    // object.
                    case "Bubble": bubbles.Add(Place(new Bubble(world), at)); return bubbles[bubbles.Count - 1];
                    case "Claw": claws.Add(Place(new ClawP(world), at)); return claws[claws.Count - 1];
                    case "Feather": feathers.Add(Place(new Feather(world), at)); return feathers[feathers.Count - 1];
                    case "Spike": spikes.Add(Place(new Spike(world), at)); return spikes[spikes.Count - 1];
                    case "Spring": springs.Add(Place(new Spring(world), at)); return springs[springs.Count - 1];
                }
                // A name that matches no kind creates nothing and returns null, so a black hole
                // whose reward line names no kind gets a null reward.
                return null;
            }

            using (Reader reader = new Reader(TitleContainer.OpenStream(path)))
            {
                string tag;
                // ReadLine returns null at the end of the stream, which ends the loop.
                while ((tag = reader.ReadLine()) != null)
                {
                    PhysicsObject po = null;
                    Vector2 position = Vector2.Zero;
                    if (tag.Trim().Length == 0)
                        continue;
                    // Every other entry starts with its position, shifted by offset. Terrain and
                    // VoidGate carry their own points, which are shifted in their cases.
                    if (tag != "<Terrain>" && tag != "<VoidGate>")
                        position = ReadVector(reader) + offset;
                    switch (tag)
                    {
                        case "<Bubble>":
                        case "<Feather>":
                        case "<Spring>":
                        case "<Spike>":
                        case "<Claw>":
                            // Stripping the angle brackets turns "<Claw>" into "Claw", the name
                            // Pickup expects.
                            Pickup(tag.Trim('<', '>'), position);
                            break;
                        case "<Key>":
                            Key key = Place(new Key(world, ReadInt(reader)), position);
                            keys[key.Number] = key;
                            break;
                        case "<BlackHole>":
                            float radius = ReadFloat(reader);
                            int ballsNeeded = ReadInt(reader);
                            // The reward is created at the hole's position and goes into its
                            // kind's list.
                            PowerUp reward = Pickup(reader.ReadLine(), position);
                            blackholes.Add(Place(new Blackhole(world, radius, graphicsDevice, ballsNeeded, reward), position));
                            break;
                        case "<SavePoint>":
                            po = new SavePoint(graphicsDevice, world, position, ReadInt(reader), game);
                            break;
                        case "<Mountain>":
                            float width = ReadFloat(reader);
                            po = Place(new Mountain(world, width, ReadFloat(reader), graphicsDevice), position);
                            break;
                        case "<Void>":
                            po = Place(new Restibo.Common.Void(world, ReadFloat(reader), graphicsDevice), position);
                            break;
                        case "<VoidAnchor>":
                            po = new VoidAnchor(world, graphicsDevice, position);
                            break;
                        case "<BallSource>":
                            BallSource source = Place(new BallSource(world, ReadFloat(reader), graphicsDevice), position);
                            source.SleepBall();
                            po = source;
                            break;
                        case "<DestructableWall>":
                            Vector2 size = ReadVector(reader);
                            // The size is read as two lines, then the threshold.
                            po = new DestructableWallSource(world, position, size.X, size.Y, ReadInt(reader), graphicsDevice);
                            break;
                        case "<VoidGate>":
                            Vector2 start = ReadVector(reader) + offset;
                            Vector2 end = ReadVector(reader) + offset;
                            po = new VoidGate(world, ReadFloat(reader), graphicsDevice, start, end);
                            break;
                        case "<Terrain>":
                            Vector2[] vertices = new Vector2[ReadInt(reader)];
                            for (int i = 0; i < vertices.Length; i++)
                                vertices[i] = ReadVector(reader) + offset;
                            float density = ReadFloat(reader);
                            float friction = ReadFloat(reader);
                            // The first vertex becomes the body position, so the shape's vertices
                            // are relative to it.
                            po = new Terrain(world, vertices, vertices[0], density, friction, ReadFloat(reader));
                            break;
                        default:
                            // An unknown tag stops the import and names the tag and the path.
                            throw new InvalidDataException("Unknown level entry " + tag + " in " + path);
                    }
                    // po stays null for pickups, keys and black holes, so they are neither added
                    // to the world nor placed in the grid here.
                    if (po != null)
                    {
                        if (addToWorld)
                            po.AddToWorld();
                        // The cell is taken after AddToWorld. A cell outside 0 to 6 makes the
                        // indexing below throw.
                        Vector2 location = game.determineLocation(po);
                        objects[(int)location.X, (int)location.Y].Add(po);
                    }
                }
            }

            // Each import replaces the game's arrays with the ones just read.
            game.bubbles = bubbles.ToArray();
            game.feathers = feathers.ToArray();
            game.springs = springs.ToArray();
            game.spikes = spikes.ToArray();
            game.claws = claws.ToArray();
            // Empty key slots stay null. Pickups skips them.
            game.keys = keys;
            game.blackholes = blackholes.ToArray();
            return objects;
        }

        /// <summary>
        /// Every pickup of the level, keys last, in the order the save file lists them.
        /// </summary>
        List<PowerUp> Pickups()
        {
            // Order: bubbles, feathers, springs, spikes, claws, then keys by number. The save
            // file's Acquired flags are matched to pickups by position in this order, so it must
            // stay the same between saving and loading.
            List<PowerUp> pickups = new List<PowerUp>();
            pickups.AddRange(game.bubbles);
            pickups.AddRange(game.feathers);
            pickups.AddRange(game.springs);
            pickups.AddRange(game.spikes);
            pickups.AddRange(game.claws);
            foreach (Key key in game.keys)
            {
                if (key != null)
                    pickups.Add(key);
            }
            return pickups;
        }

        /// <summary>
        /// The upgrades not yet taken.
        /// </summary>
        public List<PowerUp> PowersUps()
        {
            List<PowerUp> powers = new List<PowerUp>();
            foreach (PowerUp p in Pickups())
            {
                // Bubbles and keys are left out; only upgrades not yet acquired remain.
                if (!p.Acquired && !(p is Bubble) && !(p is Key))
                    powers.Add(p);
            }
            return powers;
        }

        /// <summary>
        /// The player at the last save point, his counts, which pickups are taken and each save
        /// point's bubbles.
        /// </summary>
        public void SaveGameData(int slot)
        {
            Player player = game.Player;
            using (Writer writer = new Writer(SavePath(slot)))
            {
                // The saved position is the last save point's, not the player's current one.
                writer.WriteLine(game.LastSavePoint.Position.X);
                writer.WriteLine(game.LastSavePoint.Position.Y);
                // Counts are written as bubble, claw, feather, spike, spring, the order
                // LoadSaveData reads them back.
                writer.WriteLine(player.bubbleAmount);
                writer.WriteLine(player.clawAmount);
                writer.WriteLine(player.featherAmount);
                writer.WriteLine(player.spikeAmount);
                writer.WriteLine(player.springAmount);
                foreach (PowerUp p in Pickups())
                    writer.WriteLine(p.Acquired);
                foreach (SavePoint s in game.SavePoints)
                    writer.WriteLine(s.BubbleTotal);
            }
        }

        public void LoadSaveData(int slot)
        {
            using (Reader reader = new Reader(File.OpenRead(SavePath(slot))))
            {
                Vector2 position = ReadVector(reader);
                // Read in the saved order. The sixth ReadInt, springs, is the last argument to
                // SetData.
                int bubbles = ReadInt(reader), claws = ReadInt(reader), feathers = ReadInt(reader), spikes = ReadInt(reader);
                game.Player.SetData(position, bubbles, claws, feathers, spikes, ReadInt(reader));
                foreach (PowerUp p in Pickups())
                    p.Acquired = bool.Parse(reader.ReadLine());
                foreach (SavePoint s in game.SavePoints)
                    s.BubbleTotal = ReadInt(reader);
            }
        }
    }
}
