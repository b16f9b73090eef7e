/*
 * A protobuf-net message with one required int field, holder, on tag 1, encoded as a
 * two's-complement varint. The IExtensible member keeps any unknown fields read during
 * deserialization in extensionObject.
 */
using System;
using ProtoBuf;

namespace Protocol
{
    [global::ProtoBuf.ProtoContract(Name=@"EmptyMsg")]
    [Serializable]
    public partial class EmptyMsg : global::ProtoBuf.IExtensible
    {
        private int _holder;
		
        private global::ProtoBuf.IExtension extensionObject;
		
        public EmptyMsg() {}
        
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"holder", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int holder
        {
            get { return _holder; }
            set { _holder = value; }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
	
}
