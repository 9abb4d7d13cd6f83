// Stand-in for Unity.IO.Compression (the Unity port of System.IO.Compression): forwards to
// System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode { Decompress, Compress }

    public class DeflateStream : System.IO.Compression.DeflateStream
    {
        public DeflateStream(Stream stream, CompressionMode mode) : base(stream, (System.IO.Compression.CompressionMode)(int)mode) { }
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode) : base(stream, (System.IO.Compression.CompressionMode)(int)mode) { }
    }
}
