/*
 * Byte-sized type tags for stream file values covering scalars, strings, structs and arrays;
 * members count up from Int as zero in declaration order, so inserting or reordering members
 * changes their numbers, while NotSupported stays fixed at 100.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    internal enum EnumNStreamFileType : byte
    {

        Int = 0,

        Float,

        Double,

        String,

        Bool,

        Char,

        Byte,

        ByteArray,

        Struct,

        IntArray,

        FloatArray,

        BoolArray,

        CharArray,

        DoubleArray,

        UIntArray,

        ShortArray,

        UShortArray,

        UInt,

        UShort,

        Short,

        StringArray,

        NotSupported = 100
    }

}
