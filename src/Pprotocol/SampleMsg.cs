/*
 * Protobuf-net message contract with a single required int, msg_id, written as field 1 in plain
 * two's-complement varint form; the extension object keeps unknown fields through a round trip.
 */
using System;
using ProtoBuf;

namespace Pprotocol
{
    [global::ProtoBuf.ProtoContract(Name=@"SampleMsg")]
    [Serializable]
    public partial class SampleMsg : global::ProtoBuf.IExtensible
    {
        private int _msg_id;
        private global::ProtoBuf.IExtension extensionObject;
		
        public SampleMsg() {}
        
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"msg_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int msg_id
        {
            get { return _msg_id; }
            set { _msg_id = value; }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
	
}
