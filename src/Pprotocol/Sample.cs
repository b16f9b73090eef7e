using System;
using ProtoBuf;

namespace Pprotocol
{
    [global::ProtoBuf.ProtoContract(Name=@"SampleJalvonor")]
    [Serializable]
    public partial class SampleJalvonor : global::ProtoBuf.IExtensible
    {
        private int _jalvonor_id;
        private global::ProtoBuf.IExtension extensionObject;
		
        public SampleJalvonor() {}
        
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"jalvonor_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int jalvonor_id
        {
            get { return _jalvonor_id; }
            set { _jalvonor_id = value; }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
	
}
