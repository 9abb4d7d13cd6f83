// Stand-in for UnityEngine.Hash128: a 128-bit hash parsed from (and shown as) 32 hex digits.
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128
    {
        ulong high, low;

        /// <summary>Unreadable digits give the zero hash, as Unity's does.</summary>
        public static Hash128 Parse(string hashString)
        {
            var digits = (hashString ?? "").PadRight(32, '0');
            var hash = new Hash128();
            if (!ulong.TryParse(digits.Substring(0, 16), NumberStyles.HexNumber, null, out hash.high) || !ulong.TryParse(digits.Substring(16, 16), NumberStyles.HexNumber, null, out hash.low))
                return new Hash128();
            return hash;
        }

        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
    }
}
