// Stand-in for Unity.Collections: the fixed-size string that network variables and RPCs carry. Own code.
namespace Unity.Collections
{
    public struct FixedString32Bytes
    {
        string value;
        public FixedString32Bytes(string source) { value = source.Length > 29 ? source.Substring(0, 29) : source; }
        public static implicit operator FixedString32Bytes(string source) => new FixedString32Bytes(source);
        public override string ToString() => value ?? "";
    }
}
