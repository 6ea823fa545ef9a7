/*
 * Checks that a level survives a round trip: the entries written by every object of an imported
 * level are joined into a file, imported again, and must give the same sorted list. Entries
 * gathers the grid's objects, the pickups and the black holes, leaving out rewards because their
 * holes write them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Restibo.Common;
using Restibo.ScreenSystem;
using Xunit;

namespace Restibo.Tests
{
    public class DataParserTests
    {
        /// <summary>
        /// Every entry of the level as its object writes it again; a black hole's reward is
        /// written by the hole itself.
        /// </summary>
        static List<string> Entries(GameScreen game, List<PhysicsObject>[,] cells)
        {
            // Rewards are taken out of the pickups below so that each is written only once,
            // through its hole.
            IEnumerable<PowerUp> rewards = game.blackholes.Select(b => b.Reward);
            IEnumerable<PhysicsObject> pickups = game.bubbles.Cast<PowerUp>().Concat(game.feathers).Concat(game.springs)
                .Concat(game.spikes).Concat(game.claws).Concat(game.keys).Except(rewards);
            // Ordinal sorting makes the comparison ignore grid and list order; duplicates stay, so
            // the counts must match too.
            return cells.Cast<List<PhysicsObject>>().SelectMany(c => c).Concat(pickups).Concat(game.blackholes)
                .Select(o => o.WriteData()).OrderBy(e => e, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void TheLevelReadsBackWhatEachObjectWrites()
        {
            using (GameDriver d = new GameDriver())
            {
                GameScreen game = d.NewGame();
                List<string> level = Entries(game, game.Data.importLevel("Content//Levels//final13.RLVL", Vector2.Zero, false, d.Manager.PolyDrawer));
                // These checks keep a level that reads back empty from passing.
                Assert.Contains(level, e => e.StartsWith("<Terrain>"));
                Assert.Contains(level, e => e.StartsWith("<VoidGate>"));
                Assert.Contains(level, e => e.StartsWith("<DestructableWall>"));

                string copy = Path.Combine(AppContext.BaseDirectory, "copy.RLVL");
                // The entries are joined with no separator, so the re-import has to find each
                // entry's boundaries from its own text.
                File.WriteAllText(copy, string.Concat(level));
                try
                {
                    Assert.Equal(level, Entries(game, game.Data.importLevel("copy.RLVL", Vector2.Zero, false, d.Manager.PolyDrawer)));
                }
                finally
                {
                    // Deleting in finally removes the copy even when the comparison fails.
                    File.Delete(copy);
                }
            }
        }
    }
}
