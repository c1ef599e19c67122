// Stand-in for Unity's UnityEngine.Hash128: a 128-bit version hash of an asset bundle.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        uint m_u32_0, m_u32_1, m_u32_2, m_u32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        { m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3; }

        public bool Equals(Hash128 other) => m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(m_u32_0, m_u32_1, m_u32_2, m_u32_3);
        public override string ToString() => $"{m_u32_0:x8}{m_u32_1:x8}{m_u32_2:x8}{m_u32_3:x8}";
    }
}
