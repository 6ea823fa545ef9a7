using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Restibo.Utilities
{
    /// <summary>
    /// Interface which defines methods for saving and loading an object's persistent state.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>
        /// Saves a persistent state.
        /// </summary>
        /// <param name="w">The writer to use in saving.</param>
        void SaveState(Writer w);

        /// <summary>
        /// Loads a persisted state.
        /// </summary>
        /// <param name="r">The reader to read the state from.</param>
        void LoadState(Reader r);
    }
}
