using System;
using System.Globalization;
using System.IO;

namespace Restibo.Utilities
{
    /// <summary>
    /// Writes a save file, one value a line, numbers in the invariant culture.
    /// </summary>
    public class Writer : StreamWriter
    {
        public Writer(string path)
            : base(path)
        {
        }

        public override IFormatProvider FormatProvider
        {
            get { return CultureInfo.InvariantCulture; }
        }
    }

    /// <summary>
    /// Reads a save file or a level, one value a line.
    /// </summary>
    public class Reader : StreamReader
    {
        public Reader(Stream stream)
            : base(stream)
        {
        }
    }
}
