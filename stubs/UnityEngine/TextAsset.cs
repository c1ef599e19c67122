// Stand-in for Unity's UnityEngine.TextAsset: a text file loaded by Resources (.txt, .json, .bytes ...).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }
}
