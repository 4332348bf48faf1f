/*
 * Moves data through Marshal between managed arrays, structs, streams and unmanaged memory, and
 * through BinaryFormatter between structs and bytes. Methods that return an IntPtr allocate it
 * with Marshal.AllocHGlobal. The caller owns each such block and frees it with
 * Marshal.FreeHGlobal. The struct readers pass the marshalled object to
 * NCommon.CastGenericTypeToAStrongType to get a T back.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    public static class NMarshalCommon
    {
        public static string ConvertIntPtrToBase64String(IntPtr bytes, int length)
        {
            byte[] data = new byte[length];

            // Copies length bytes from unmanaged memory into a managed array before Base64
            // encoding, so the pointer must cover that many bytes.
            Marshal.Copy(bytes, data, 0, length);

            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Copies the bytes to unmanaged memory, which the collector never moves; the caller frees
        /// it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr ConvertByteArrayToIntPtr(byte[] data)
        {
            IntPtr pointer = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, pointer, data.Length);

            return pointer;
        }

        public static byte[] ConvertIntPtrToByteArray(IntPtr pointer, int size)
        {
            byte[] data = new byte[size];

            Marshal.Copy(pointer, data, 0, size);

            return data;
        }

        public static T ConvertIntPtrToStruct<T>(IntPtr pointer)
        {
            // PtrToStructure returns a boxed copy built from the pointer's bytes. The type's
            // marshalled layout must match that memory.
            object obstruct = Marshal.PtrToStructure(pointer, typeof(T));

            return NCommon.CastGenericTypeToAStrongType<T>(obstruct);
        }

        public static void ConvertIntPtrToStruct<T>(IntPtr pointer, out T outStruct)
            where T : struct
        {
            outStruct = NCommon.CastGenericTypeToAStrongType<T>(
                Marshal.PtrToStructure(pointer, typeof(T)));
        }

        public static void SetStructToPointer<T>(T structObject, IntPtr refPointer)
            where T : struct
        {
            // With fDeleteOld true, StructureToPtr first frees any marshalled sub-allocations held
            // by the old contents. So refPointer must already hold a valid instance of this
            // layout, not uninitialised memory.
            Marshal.StructureToPtr(structObject, refPointer, true);
        }

        public static IntPtr ConvertStructToIntPtr<T>(T structObject)
            where T : struct
        {
            int size = Marshal.SizeOf(structObject);

            IntPtr pointer = Marshal.AllocHGlobal(size);

            Marshal.StructureToPtr(structObject, pointer, false);

            return pointer;
        }

        public static IntPtr ConvertStructToIntPtr<T>(T structObject, int sizeInBytes)
            where T : struct
        {
            // sizeInBytes must be at least Marshal.SizeOf of the struct, because StructureToPtr
            // writes the full marshalled size.
            IntPtr pointer = Marshal.AllocHGlobal(sizeInBytes);

            Marshal.StructureToPtr(structObject, pointer, false);

            return pointer;
        }

        public static T ConvertByteArrayToStruct<T>(byte[] data)
            where T : struct
        {
            // Pinning keeps the garbage collector from moving the array while its address is in
            // use, and Free unpins it. data must hold at least the struct's marshalled size.
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr handler = pinned.AddrOfPinnedObject();
            object custom = Marshal.PtrToStructure(handler, typeof(T));
            T structObject = ConvertIntPtrToStruct<T>(handler);

            pinned.Free();
            return structObject;
        }

        public static IntPtr ConvertStreamToIntPtr(Stream stream)
        {
            // Reads from the stream's current position up to Length, so the stream must support
            // Length. If fewer bytes arrive, the rest of the block stays zero.
            byte[] bytes = new byte[stream.Length];
            int read = 0;
            int toRead = (int)stream.Length;

            while (toRead > 0)
            {
                int readed = stream.Read(bytes, read, toRead);

                if (readed == 0)
                {
                    break;
                }
                else
                {
                    toRead -= readed;
                    read += readed;
                }
            }

            IntPtr pointer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, pointer, bytes.Length);

            return pointer;
        }

        public static byte[] GetByteArrayFromStruct<TStruct>(TStruct structObject)
            where TStruct : struct
        {
            bool hasError = false;

            return GetByteArrayFromStruct(structObject, out hasError);
        }

        public static byte[] GetByteArrayFromStruct<TStruct>(
            this TStruct structObject, out bool hasError
            )
            where TStruct : struct
        {
            hasError = false;

            byte[] data = null;
            MemoryStream ms = new MemoryStream();
            // BinaryFormatter needs the struct type marked [Serializable]. Its
            // SerializationException is rethrown as NotSupportedException.
            BinaryFormatter formater = new BinaryFormatter();

            try
            {
                formater.Serialize(ms, structObject);
            }
            catch (SerializationException)
            {
                hasError = true;

                throw new NotSupportedException("NCommon::GetByteArrayFromStruct-> Your Struct needs the property: [Serializable] so can be transformed to : a byte array properly.");
            }

            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
            ms = null;
            formater = null;

            return data;
        }

        public static TStruct GetStructFromByteArray<TStruct>(this byte[] data)
            where TStruct : struct
        {
            object result = null;

            MemoryStream ms = new MemoryStream(data);
            BinaryFormatter binaryFormater = new BinaryFormatter();

            try
            {
                // The bytes must hold a BinaryFormatter payload whose object the cast helper can
                // turn into TStruct.
                result = binaryFormater.Deserialize(ms);
            }
            catch (SerializationException)
            {
                throw new NotSupportedException("NCommon::GetStructFromByteArray-> Your Struct needs the property: [Serializable] so can be transformed to : a byte array properly, or if the property: [Serializable] is set, then the problem could be the change in Namespaces or something more obscure.");
            }

            TStruct structObject = NCommon.CastGenericTypeToAStrongType<TStruct>(result);

            ms.Close();
            ms.Dispose();
            ms = null;
            binaryFormater = null;

            return structObject;
        }
    }
}
