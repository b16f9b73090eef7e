/*
 * Options and type codes for protobuf-net: number encodings, implicit member selection, member
 * flags, length-prefix styles, internal type codes, time-span scales and wire types.
 */
using System;

namespace ProtoBuf
{
    public enum DataFormat
    {
        Default,
        ZigZag,
        TwosComplement,
        FixedSize,
        Group,
    }

    public enum ImplicitFields
    {
        None,
        AllPublic,
        AllFields,
    }

    /// <summary>
    /// Each value is a distinct power of two, so options combine by OR; Packed | Required is 3.
    /// </summary>
    [Flags]
    public enum MemberSerializationOptions
    {
        None = 0,
        Packed = 1,
        Required = 2,
        AsReference = 4,
        DynamicType = 8,
        OverwriteList = 16,
        AsReferenceHasValue = 32,
    }

    public enum PrefixStyle
    {
        None,
        Base128,
        Fixed32,
        Fixed32BigEndian,
    }

    internal enum ProtoTypeCode
    {
        /// <summary>
        /// Codes 0 to 18 follow System.TypeCode numbering, with Unknown in Object's slot and 2 and
        /// 17 unused; codes from 100 up cover types that TypeCode has no entry for.
        /// </summary>
        Empty = 0,
        Unknown = 1,
        Boolean = 3,
        Char = 4,
        SByte = 5,
        Byte = 6,
        Int16 = 7,
        UInt16 = 8,
        Int32 = 9,
        UInt32 = 10,
        Int64 = 11,
        UInt64 = 12,
        Single = 13,
        Double = 14,
        Decimal = 15,
        DateTime = 16,
        String = 18,
        TimeSpan = 100,
        ByteArray = 101,
        Guid = 102,
        Uri = 103,
        Type = 104,
    }

    internal enum TimeSpanScale
    {
        Days = 0,
        Hours = 1,
        Minutes = 2,
        Seconds = 3,
        Milliseconds = 4,
        Ticks = 5,
        MinMax = 15,
    }

    public enum WireType
    {
        /// <summary>
        /// Values 0 to 5 match the protocol buffers wire-type numbers; None (-1) and SignedVariant
        /// (8) lie outside that range.
        /// </summary>
        None = -1,
        Variant = 0,
        Fixed64 = 1,
        String = 2,
        StartGroup = 3,
        EndGroup = 4,
        Fixed32 = 5,
        SignedVariant = 8,
    }
}
