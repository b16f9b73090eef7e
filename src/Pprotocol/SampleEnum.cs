/*
 * A protobuf-net enum contract whose two members carry explicit wire values 1 and 2.
 */
using ProtoBuf;

namespace Pprotocol
{
    [ProtoContract(Name = "SampleEnum")]
    public enum SampleEnum
    {
        [ProtoEnum(Name = "Firest", Value = 1)]
        Firest = 1,
        [ProtoEnum(Name = "Second", Value = 2)]
        Second = 2,
    }
}
