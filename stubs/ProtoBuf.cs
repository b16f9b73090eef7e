// Stand-in for the protobuf-net pieces the protocol files use, not protobuf-net itself: the package
// clashes with src/ProtoBuf (its own DataFormat, an internal TypeModel.CallbackType), so these
// attributes and types are declared here, in the game assembly, beside that partial copy.
using System;
using System.IO;

namespace ProtoBuf
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class ProtoContractAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ProtoMemberAttribute : Attribute
    {
        public ProtoMemberAttribute(int tag) { }

        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public DataFormat DataFormat { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ProtoEnumAttribute : Attribute
    {
        public string Name { get; set; }
        public int Value { get; set; }
    }

    public static class Extensible
    {
        public static IExtension GetExtensionObject(ref IExtension extensionObject, bool createIfMissing)
        {
            if (createIfMissing && extensionObject == null)
                extensionObject = new BufferExtension();
            return extensionObject;
        }
    }

    // The unknown fields of a message, kept as raw bytes.
    public sealed class BufferExtension : IExtension
    {
        private byte[] _buffer = new byte[0];

        public Stream BeginAppend() { return new MemoryStream(); }

        public void EndAppend(Stream stream, bool commit)
        {
            if (commit)
            {
                byte[] added = ((MemoryStream)stream).ToArray();
                byte[] all = new byte[_buffer.Length + added.Length];
                _buffer.CopyTo(all, 0);
                added.CopyTo(all, _buffer.Length);
                _buffer = all;
            }
            stream.Dispose();
        }

        public Stream BeginQuery() { return new MemoryStream(_buffer, false); }

        public void EndQuery(Stream stream) { stream.Dispose(); }

        public int GetLength() { return _buffer.Length; }
    }

    public sealed class ProtoReader { }

    public sealed class ProtoWriter { }

    public sealed class SerializationContext { }
}

namespace ProtoBuf.Meta
{
    public abstract class TypeModel
    {
        public enum CallbackType { }
    }

    public sealed class LockContentedEventArgs : EventArgs { }

    public sealed class TypeFormatEventArgs : EventArgs { }
}
