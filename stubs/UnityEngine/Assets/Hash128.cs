// Stand-in for the Unity engine, not Unity: Hash128 as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private uint _u0, _u1, _u2, _u3;

        public Hash128(uint u0, uint u1, uint u2, uint u3) { _u0 = u0; _u1 = u1; _u2 = u2; _u3 = u3; }

        public bool isValid => (_u0 | _u1 | _u2 | _u3) != 0;

        public static Hash128 Parse(string hashString)
        {
            string s = hashString.PadRight(32, '0');
            Func<int, uint> part = i => uint.Parse(s.Substring(i * 8, 8), NumberStyles.HexNumber);
            return new Hash128(part(0), part(1), part(2), part(3));
        }

        public override string ToString() => $"{_u0:x8}{_u1:x8}{_u2:x8}{_u3:x8}";
        public bool Equals(Hash128 other) => _u0 == other._u0 && _u1 == other._u1 && _u2 == other._u2 && _u3 == other._u3;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(_u0, _u1, _u2, _u3);
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }
}
