/*
 * Gives IEC data types fixed integer codes for scalar, time, string, array, binary and list-marker
 * kinds; renumbering a member changes its code.
 */
using System;
using System.Collections.Generic;

namespace CommUtils
{
    public enum IECDataTypes
    {
        Undefined = 0,
        Bool = 1,
        SInt8 = 2,
        Int16 = 3,
        DInt32 = 4,
        LInt64 = 5,
        USInt8 = 6,
        UInt16 = 7,
        UDInt32 = 8,
        ULInt64 = 9,
        Real4 = 10,
        LReal4 = 11,
        Time = 12,
        Date = 13,
        TimeOfDay = 14,
        DateAndTime = 15,
        String = 16,
        Byte8 = 17,
        Word16 = 18,
        DWord32 = 19,
        LWord64 = 20,
        String251 = 253,
        /// <summary>
        /// Only the ends of the 800–899 range are named, so values in between are not members.
        /// </summary>
        ConstLenStringBegin = 800,
        ConstLenStringEnd = 899,
        Binary = 900,
        /// <summary>
        /// Each array code is its element type's code plus 900, e.g. SInt8 2 becomes 902.
        /// </summary>
        SInt8Array = 902,
        Int16Array = 903,
        DInt32Array = 904,
        USInt8Array = 906,
        UInt16Array = 907,
        UDInt32Array = 908,
        Real4Array = 910,
        Uuid = 1019,
        Erased = 1020,
        List = 1021,
        ProtectedList = 1022,
        EndOfList = 1023
    }
}
