/*
 * Message IDs exposed to protobuf-net with explicit values from 1000 up; Min holds 1000 and the
 * connection-status IDs take 1001 to 1004.
 */
using ProtoBuf;

namespace Protocol
{
    [ProtoContract(Name = "MsgID")]
    public enum MsgID
    {
        [ProtoEnum(Name = "Min", Value = 1000)]
        Min = 1000,
        [ProtoEnum(Name = "CLIENT_CONNECTED", Value = 1001)]
        CLIENT_CONNECTED = 1001,
        [ProtoEnum(Name = "CLIENT_CONNECT_FAILED", Value = 1002)]
        CLIENT_CONNECT_FAILED = 1002,
        [ProtoEnum(Name = "CLIENT_DISCONNECT", Value = 1003)]
        CLIENT_DISCONNECT = 1003,
        [ProtoEnum(Name = "CLIENT_NO_RESPONSE", Value = 1004)]
        CLIENT_NO_RESPONSE = 1004,
        [ProtoEnum(Name = "ALEX_TEST", Value = 1005)]
        ERIC_TEST = 1005,
    }
}
