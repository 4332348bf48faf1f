/*
 * Keeps typed values under string identifiers and serializes them to a compact binary layout. The
 * layout is an int entry count, then for each entry its data size, a type byte, the identifier's
 * byte size, the identifier in UTF-16, and the data bytes. Write and WriteStruct add or replace an
 * entry and grow a running size estimate. GetMemoryStream writes the entries in list order, and
 * ReadStream parses that layout back and appends what it finds. Read returns an entry's
 * OriginalData while GetMemoryStream writes its Data; the two differ only for string arrays, which
 * are kept joined into one string for writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Assets.Scripts.com.dravazo.framewok.utils {
	/// <summary>
	/// One stored entry. SizeInBytes is the length of the data bytes, SizeInBytesIdentifier is two
	/// bytes per identifier character, and FileType decides how Data is turned into bytes and back.
	/// </summary>
	internal struct dtNStreamFileNode{
		/// <summary>
		/// All fields at their defaults; being a struct, each use gets its own copy to fill in.
		/// </summary>
		private static dtNStreamFileNode M_Empty = new dtNStreamFileNode();

		public string Identifier;
		public object Data;
		public object OriginalData;
		public int SizeInBytes;
		public int SizeInBytesIdentifier;
		public EnumNStreamFileType FileType;

		public static dtNStreamFileNode Empty{
			get{ return M_Empty; }
		}
	}

	public class NStreamFile {
		/*** PUBLIC ***/
		//none

		/*** PRIVATE ***/
		//Sizes
		private const int SO_BOOL = sizeof(bool);
		private const int SO_BYTE = sizeof(byte);
		private const int SO_FLOAT = sizeof(float);
		private const int SO_DOUBLE = sizeof(double);
		/// <summary>
		/// Two bytes, because identifiers and strings are stored as UTF-16.
		/// </summary>
		private const int SO_CHAR = sizeof(char);
		private const int SO_INT = sizeof(int);
		private const int SO_UINT = sizeof(uint);
		private const int SO_SHORT = sizeof(short);
		private const int SO_USHORT = sizeof(ushort);

		/// <summary>
		/// Candidates from which the separator that joins a string array is chosen.
		/// </summary>
		private static char[] M_STRING_SEPARATORS = { '|', '<', '>', '*', '¬'};

		//Types
		private static Type TYPE_INT = typeof(int);
		private static Type TYPE_FLOAT = typeof(float);
		private static Type TYPE_DOUBLE = typeof(double);
		private static Type TYPE_STRING = typeof(string);
		private static Type TYPE_BOOL = typeof(bool);
		private static Type TYPE_CHAR = typeof(char);
		private static Type TYPE_BYTE = typeof(byte);
		private static Type TYPE_UINT = typeof(uint);
		private static Type TYPE_SHORT = typeof(short);
		private static Type TYPE_USHORT = typeof(ushort);
		private static Type TYPE_BYTEARRAY = typeof(byte[]);

		private static Type TYPE_INT_ARRAY = typeof(int[]);
		private static Type TYPE_FLOAT_ARRAY = typeof(float[]);
		private static Type TYPE_DOUBLE_ARRAY = typeof(double[]);
		private static Type TYPE_CHAR_ARRAY = typeof(char[]);
		private static Type TYPE_BOOL_ARRAY = typeof(bool[]);
		private static Type TYPE_UINT_ARRAY = typeof(uint[]);
		private static Type TYPE_SHORT_ARRAY = typeof(short[]);
		private static Type TYPE_USHORT_ARRAY = typeof(ushort[]);
		private static Type TYPE_STRING_ARRAY = typeof(string[]);

		/// <summary>
		/// mPropertyCount tracks the number of entries. mBufferSize starts at 4 for the count
		/// header and becomes the initial capacity of the MemoryStream.
		/// </summary>
		private int mPropertyCount;
		private int mBufferSize;
		private List<dtNStreamFileNode> mObjectsToSave;

		public NStreamFile(){
			mPropertyCount = 0;
			mObjectsToSave = new List<dtNStreamFileNode>();

			mBufferSize = 0;
			mBufferSize += SO_INT; //for count
		}

		/// <summary>
		/// Loads the stream's entries into the empty store once the fields are set up.
		/// </summary>
		public NStreamFile(Stream stream) : this(){
			ReadStream(stream);
		}

		/// <summary>
		/// Counts list entries, including any duplicates appended by ReadStream.
		/// </summary>
		public int Count{ get{ return mObjectsToSave.Count; } }

		/// <summary>
		/// Linear scan with ordinal, case-sensitive string equality; true at the first match.
		/// </summary>
		public bool HasProperty(string identifier){
			bool found = false;
			for(int cnt = 0; cnt < mObjectsToSave.Count; cnt++){
				if(mObjectsToSave[cnt].Identifier == identifier){
					found = true;
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// Same search, also giving the match's position, or -1 when it is absent.
		/// </summary>
		private bool HasProperty(string identifier, out int index){
			index = -1;
			bool found = false;
			for(int cnt = 0; cnt < mObjectsToSave.Count; cnt++){
				if(mObjectsToSave[cnt].Identifier == identifier){
					found = true;
					index = cnt;
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// Adds an entry, or replaces the one with the same identifier in place and keeps its
		/// position. Example: Write("hp", 5) stores SizeInBytes 4 and SizeInBytesIdentifier 4, and
		/// grows mBufferSize by 4 + 1 + 4 + 4 = 13. A null identifier throws at identifier.Length.
		/// </summary>
		public void Write<T>(string identifier, T data){
			dtNStreamFileNode theNode = dtNStreamFileNode.Empty; 

			int index = -1;
			bool exists = HasProperty(identifier, out index);

			// Matching is exact on the declared T, so a Write<object> call holding an int, or any
			// unlisted type, maps to NotSupported and throws below.
			Type type = typeof(T);
			EnumNStreamFileType fType = EnumNStreamFileType.NotSupported;
			if(type == TYPE_INT) fType = EnumNStreamFileType.Int;
			else if(type == TYPE_FLOAT) fType = EnumNStreamFileType.Float;
			else if(type == TYPE_DOUBLE) fType = EnumNStreamFileType.Double;
			else if(type == TYPE_STRING) fType = EnumNStreamFileType.String;
			else if(type == TYPE_BOOL) fType = EnumNStreamFileType.Bool;
			else if(type == TYPE_CHAR) fType = EnumNStreamFileType.Char;
			else if(type == TYPE_BYTE) fType = EnumNStreamFileType.Byte;
			else if(type == TYPE_UINT) fType = EnumNStreamFileType.UInt;
			else if(type == TYPE_USHORT) fType = EnumNStreamFileType.UShort;
			else if(type == TYPE_SHORT) fType = EnumNStreamFileType.Short;
			else if(type == TYPE_BYTEARRAY) fType = EnumNStreamFileType.ByteArray;
			else if(type == TYPE_INT_ARRAY) fType = EnumNStreamFileType.IntArray;
			else if(type == TYPE_FLOAT_ARRAY) fType = EnumNStreamFileType.FloatArray;
			else if(type == TYPE_DOUBLE_ARRAY) fType = EnumNStreamFileType.DoubleArray;
			else if(type == TYPE_CHAR_ARRAY) fType = EnumNStreamFileType.CharArray;
			else if(type == TYPE_BOOL_ARRAY) fType = EnumNStreamFileType.BoolArray;
			else if(type == TYPE_UINT_ARRAY) fType = EnumNStreamFileType.UIntArray;
			else if(type == TYPE_SHORT_ARRAY) fType = EnumNStreamFileType.ShortArray;
			else if(type == TYPE_USHORT_ARRAY) fType = EnumNStreamFileType.UShortArray;
			else if(type == TYPE_STRING_ARRAY) fType = EnumNStreamFileType.StringArray;

			theNode.Identifier = identifier;
			theNode.Data = data;
			theNode.OriginalData = data;
			theNode.FileType = fType;
			theNode.SizeInBytesIdentifier = identifier.Length * SO_CHAR;

			switch(fType){
				case EnumNStreamFileType.ByteArray:
				{
					// Byte arrays are stored as they are, one byte per element.
					byte[] bytes = NCommon.CastGenericTypeToAStrongType<byte[]>(data);
					theNode.SizeInBytes = bytes.Length;
				} break;

				case EnumNStreamFileType.String:
				{
					int keyLength = NCommon.CastGenericTypeToAStrongType<string>(data).Length;
					theNode.SizeInBytes = keyLength * SO_CHAR;
				} break;

				case EnumNStreamFileType.Bool: theNode.SizeInBytes = SO_BOOL; break;
				// A single byte takes two bytes here because GetMemoryStream writes it widened to
				// a short; ReadStream keeps only the first, which holds the value on a
				// little-endian machine.
				case EnumNStreamFileType.Byte: theNode.SizeInBytes = SO_CHAR; break;
				case EnumNStreamFileType.Float: theNode.SizeInBytes = SO_FLOAT; break;
				case EnumNStreamFileType.Double: theNode.SizeInBytes = SO_DOUBLE; break;
				case EnumNStreamFileType.Char: theNode.SizeInBytes = SO_CHAR; break;
				case EnumNStreamFileType.Int: theNode.SizeInBytes = SO_INT; break;
				case EnumNStreamFileType.UInt: theNode.SizeInBytes = SO_UINT; break;
				case EnumNStreamFileType.UShort: theNode.SizeInBytes = SO_USHORT; break;
				case EnumNStreamFileType.Short: theNode.SizeInBytes = SO_SHORT; break;

				case EnumNStreamFileType.IntArray:
				{
					// Array sizes are element count times element size: an int[3] takes 12 bytes.
					int length = NCommon.CastGenericTypeToAStrongType<int[]>(data).Length;
					theNode.SizeInBytes = (SO_INT * length);
				} break;

				case EnumNStreamFileType.FloatArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<float[]>(data).Length;
					theNode.SizeInBytes = (SO_FLOAT * length);
				} break;

				case EnumNStreamFileType.DoubleArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<double[]>(data).Length;
					theNode.SizeInBytes = (SO_DOUBLE * length);
				} break;

				case EnumNStreamFileType.CharArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<char[]>(data).Length;
					theNode.SizeInBytes = (SO_CHAR * length);
				} break;

				case EnumNStreamFileType.BoolArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<bool[]>(data).Length;
					// One byte per bool, matching the single byte BitConverter gives for each.
					theNode.SizeInBytes = length;
				} break;

				case EnumNStreamFileType.UIntArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<uint[]>(data).Length;
					theNode.SizeInBytes = (SO_UINT * length);
				} break;

				case EnumNStreamFileType.ShortArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<short[]>(data).Length;
					theNode.SizeInBytes = (SO_SHORT * length);
				} break;

				case EnumNStreamFileType.UShortArray:
				{
					int length = NCommon.CastGenericTypeToAStrongType<ushort[]>(data).Length;
					theNode.SizeInBytes = (SO_USHORT * length);
				} break;

				case EnumNStreamFileType.StringArray:
				{
					StringBuilder theBuilder = new StringBuilder();
					string[] stringArr = NCommon.CastGenericTypeToAStrongType<string[]>(data);
					// The first character of the stored string records the separator, so the
					// reader knows what to split on. ["a","b"] with '|' becomes "|a|b": 4 chars, 8
					// bytes. An empty array is stored as an empty string.
					char theChosenSeparator = NCommon.ChooseSeparatorForString(M_STRING_SEPARATORS, stringArr);

					if(stringArr.Length > 0) theBuilder.Append(theChosenSeparator); //to store separator

					int stringArrCnt = 0;
					int stringArrCount = stringArr.Length;
					int stringArrMaxIndex = stringArrCount - 1;
					// Appends a separator after every item but the last: with '|', [""] becomes
					// "|", which the reader turns back into one empty string, while an empty array
					// is stored as nothing.
					for(; stringArrCnt < stringArrCount; stringArrCnt++){
						theBuilder.Append(stringArr[stringArrCnt]
							+ ((stringArrCnt >= stringArrMaxIndex) ? "" : theChosenSeparator.ToString())
						 );
					}

					// Data now holds the joined string that GetMemoryStream writes, while
					// OriginalData keeps the array that Read returns.
					theNode.SizeInBytes = (theBuilder.Length * SO_CHAR);
					theNode.Data = theBuilder.ToString();
				} break;

				default:
				{
					// Types not listed above fall back to their marshalled size. NotSupported
					// is refused, as GetMemoryStream has no bytes to write for it.
					if(fType != EnumNStreamFileType.NotSupported)
						theNode.SizeInBytes = Marshal.SizeOf(typeof(T));
					else
						throw new NotSupportedException("NStreamFile::Write-> " + type + " is not supported; a struct goes through WriteStruct.");
				} break;
			}

			// Each entry adds its data, one type byte, the 4-byte identifier size and the
			// identifier bytes.
			mBufferSize += theNode.SizeInBytes 
				+ SO_BYTE //for file type
				+ SO_INT //for storing size of key
				+ theNode.SizeInBytesIdentifier; //for key

			// A new identifier is appended and counted; a repeated one keeps the same count and
			// slot.
			if(!exists){
				mPropertyCount++;
				mObjectsToSave.Add(theNode);
			}else{
				mObjectsToSave[index] = theNode;
			}
		}

		/// <summary>
		/// Turns the struct into bytes at once through NMarshalCommon and stores them as a Struct
		/// entry sized by that array; it adds or replaces entries the same way Write does.
		/// </summary>
		public void WriteStruct<T>(string identifier, T structObject) where T : struct{
			dtNStreamFileNode theNode = dtNStreamFileNode.Empty; 

			int index = -1;
			bool exists = HasProperty(identifier, out index);

			byte[] sbytes = NMarshalCommon.GetByteArrayFromStruct<T>(structObject);

			theNode.Identifier = identifier;
			theNode.Data = sbytes;
			theNode.OriginalData = sbytes;
			theNode.SizeInBytes = sbytes.Length;
			theNode.FileType = EnumNStreamFileType.Struct;
			theNode.SizeInBytesIdentifier = identifier.Length * SO_CHAR;

			mBufferSize += theNode.SizeInBytes 
				+ SO_BYTE //for file type
				+ SO_INT //for storing size of key
				+ theNode.SizeInBytesIdentifier; //for key

			if(!exists){
				mPropertyCount++;
				mObjectsToSave.Add(theNode);
			}else{
				mObjectsToSave[index] = theNode;
			}
		}

		/// <summary>
		/// Returns the identifier at a list position, or null when the index is at or past Count; a
		/// negative index throws from ElementAt.
		/// </summary>
		public string ReadKey(int index){
			string key = null;
			if(index < mObjectsToSave.Count){
				key = mObjectsToSave.ElementAt(index).Identifier;
			}

			return key;
		}

		/// <summary>
		/// Returns default(T) when no entry matches. The scan does not stop at a match, so if
		/// ReadStream appended duplicate identifiers, the last one wins. String arrays come back as
		/// the split array, not the joined string.
		/// </summary>
		public T Read<T>(string identifier){
			T value = default(T);

			for(int cnt = 0; cnt < mObjectsToSave.Count; cnt++){
				dtNStreamFileNode theNode = mObjectsToSave[cnt];

				if(theNode.Identifier == identifier){
					value = NCommon.CastGenericTypeToAStrongType<T>(theNode.OriginalData);
				}
			}

			return value;
		}

		/// <summary>
		/// Matches only entries stored as Struct; an entry of any other type under the identifier
		/// yields default(T).
		/// </summary>
		public T ReadStruct<T>(string identifier) where T : struct{
			T value = default(T);

			for(int cnt = 0; cnt < mObjectsToSave.Count; cnt++){
				dtNStreamFileNode theNode = mObjectsToSave[cnt];

				if(theNode.Identifier == identifier && theNode.FileType == EnumNStreamFileType.Struct){
					value = NMarshalCommon.GetStructFromByteArray<T>((byte[])theNode.OriginalData);
					break;
				}
			}

			return value;
		}

		/// <summary>
		/// Does nothing for an unknown identifier; otherwise removes the first match and takes its
		/// share back out of mBufferSize.
		/// </summary>
		public void Erase(string identifier){
			if(HasProperty(identifier)){
				mPropertyCount--;

				dtNStreamFileNode theNode = dtNStreamFileNode.Empty;
				for(int cnt = 0; cnt < mObjectsToSave.Count; cnt++){
					if(mObjectsToSave[cnt].Identifier == identifier){
						theNode = mObjectsToSave[cnt];

						mObjectsToSave.RemoveAt(cnt);
						break;
					}
				}

				mBufferSize -= theNode.SizeInBytes 
					+ SO_BYTE //for file type
					+ SO_INT //for storing size of key
					+ theNode.SizeInBytesIdentifier; //for key
			}
		}

		/// <summary>
		/// Returns to the freshly constructed state: no entries, and a size estimate of 4 for the
		/// count header.
		/// </summary>
		public void Clear(){
			mPropertyCount = 0;

			mBufferSize = 0;
			mBufferSize += SO_INT; //for count

			mObjectsToSave.Clear();
		}

		/// <summary>
		/// An empty stream adds nothing, and reading always starts at position 0 whatever the
		/// stream's current position. One scratch array the size of the whole stream is reused for
		/// every field, each read landing at offset 0.
		/// </summary>
		public void ReadStream(Stream stream){
			if(stream.Length == 0)
				return;

			stream.Position = 0;

			byte[] bytes = new byte[stream.Length];

			//Read property count
			stream.Read(bytes, 0, SO_INT);
			int streamCount = System.BitConverter.ToInt32(bytes, 0);
			// Added rather than assigned, since entries are appended to any already held.
			mPropertyCount += streamCount;

			for(int cnt = 0; cnt < streamCount; cnt++){
				dtNStreamFileNode theNode = dtNStreamFileNode.Empty;

				//Read size of property
				stream.Read(bytes, 0, SO_INT);
				// Each entry is read in the order GetMemoryStream writes it: data size, type byte,
				// identifier size, identifier, data.
				int sizeInBytes = System.BitConverter.ToInt32(bytes, 0);

				//Read property file type
				stream.Read(bytes, 0, SO_BYTE);
				// The type byte is the enum value that GetMemoryStream wrote as (byte)FileType.
				EnumNStreamFileType fType = (EnumNStreamFileType)bytes[0];

				//Read size of property identifier
				stream.Read(bytes, 0, SO_INT);
				int sizeInBytesIdentifier = System.BitConverter.ToInt32(bytes, 0);

				//Read property identifier
				stream.Read(bytes, 0, sizeInBytesIdentifier);
				// The identifier was written as UTF-16, so Encoding.Unicode decodes exactly its
				// byte size.
				string key = System.Text.Encoding.Unicode.GetString(bytes, 0, sizeInBytesIdentifier);

				//Read property data
				stream.Read(bytes, 0, sizeInBytes);

				theNode.SizeInBytes = sizeInBytes;
				theNode.FileType = fType;
				theNode.Identifier = key;
				theNode.SizeInBytesIdentifier = sizeInBytesIdentifier;

				// Decodes the data bytes, which start at offset 0 of the scratch array, according
				// to the type byte.
				switch(theNode.FileType){
					case EnumNStreamFileType.Int:
					{
						theNode.Data = System.BitConverter.ToInt32(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Float:
					{
						theNode.Data = System.BitConverter.ToSingle(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Double:
					{
						theNode.Data = System.BitConverter.ToDouble(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.String:
					{
						theNode.Data = System.Text.Encoding.Unicode.GetString(bytes, 0, theNode.SizeInBytes);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Bool:
					{
						theNode.Data = System.BitConverter.ToBoolean(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Char:
					{
						theNode.Data = System.BitConverter.ToChar(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.UInt:
					{
						theNode.Data = System.BitConverter.ToUInt32(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Short:
					{
						theNode.Data = System.BitConverter.ToInt16(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.UShort:
					{
						theNode.Data = System.BitConverter.ToUInt16(bytes, 0);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Byte:
					{
						// Keeps only the first of the two bytes written for a Byte entry.
						theNode.Data = bytes[0];
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.ByteArray:
					{			
						// Copied out because the next entry overwrites the scratch array.
						theNode.Data = new byte[theNode.SizeInBytes];
						Array.Copy(bytes, (byte[])theNode.Data, theNode.SizeInBytes);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.Struct:
					{
						theNode.Data = new byte[theNode.SizeInBytes];
						Array.Copy(bytes, (byte[])theNode.Data, theNode.SizeInBytes);
						theNode.OriginalData = theNode.Data;
					} break;

					case EnumNStreamFileType.IntArray:
					{					
						// Element count is the byte size divided by the element size: 12 bytes
						// give an int[3], read from offsets 0, 4 and 8.
						int[] oData = new int[theNode.SizeInBytes / SO_INT];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_INT){
							oData[cnt2 / SO_INT] = System.BitConverter.ToInt32(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.FloatArray:
					{					
						float[] oData = new float[theNode.SizeInBytes / SO_FLOAT];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_FLOAT){
							oData[cnt2 / SO_FLOAT] = System.BitConverter.ToSingle(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.DoubleArray:
					{					
						double[] oData = new double[theNode.SizeInBytes / SO_DOUBLE];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_DOUBLE){
							oData[cnt2 / SO_DOUBLE] = System.BitConverter.ToDouble(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.CharArray:
					{					
						char[] oData = new char[theNode.SizeInBytes / SO_CHAR];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_CHAR){
							oData[cnt2 / SO_CHAR] = System.BitConverter.ToChar(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.BoolArray:
					{
						// One byte per element; ToBoolean reads any nonzero byte as true.
						bool[] oData = new bool[theNode.SizeInBytes];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2++){
							oData[cnt2] = System.BitConverter.ToBoolean(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.ShortArray:
					{					
						short[] oData = new short[theNode.SizeInBytes / SO_SHORT];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_SHORT){
							oData[cnt2 / SO_SHORT] = System.BitConverter.ToInt16(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.UShortArray:
					{					
						ushort[] oData = new ushort[theNode.SizeInBytes / SO_USHORT];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_USHORT){
							oData[cnt2 / SO_USHORT] = System.BitConverter.ToUInt16(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.UIntArray:
					{					
						uint[] oData = new uint[theNode.SizeInBytes / SO_UINT];

						for(int cnt2 = 0; cnt2 < theNode.SizeInBytes; cnt2 += SO_UINT){
							oData[cnt2 / SO_UINT] = System.BitConverter.ToUInt32(bytes, cnt2);
						}

						theNode.Data = theNode.OriginalData = oData;
					} break;

					case EnumNStreamFileType.StringArray:
					{
						theNode.Data = System.Text.Encoding.Unicode.GetString(bytes, 0, theNode.SizeInBytes);
						// Drops the leading separator character and splits the rest on it,
						// rebuilding the original array; an empty string is an empty array.
						string tmpStr = (string)theNode.Data;
						theNode.OriginalData = (tmpStr.Length == 0) ? new string[0] : tmpStr.Substring(1).Split(tmpStr[0]);
					} break;
				}

				// Nodes are appended, so loading into a store that already has entries keeps them;
				// mPropertyCount counts both.
				mObjectsToSave.Add(theNode);
			}

			bytes = null;
		}

		/// <summary>
		/// Allocates with mBufferSize as capacity and writes the layout that ReadStream parses.
		/// With no entries nothing at all is written, which gives an empty stream that ReadStream
		/// skips. The stream is returned positioned at its end; ReadStream resets the position
		/// itself, but any other reader must rewind first.
		/// </summary>
		public MemoryStream GetMemoryStream(){
			MemoryStream ms = new MemoryStream(mBufferSize);

			byte[] tmp = null;

			//Write property count
			if(mPropertyCount > 0){
				// The count goes first, in the 4 bytes that mBufferSize reserved at construction.
				tmp = System.BitConverter.GetBytes(mPropertyCount);
				ms.Write(tmp, 0, tmp.Length);

				// Walks the first mPropertyCount list entries, in the order they were added or
				// loaded.
				for(int cnt = 0; cnt < mPropertyCount; cnt++){
					dtNStreamFileNode theNode = mObjectsToSave[cnt];
					byte[] bytes = null;

					//Save size of data in bytes
					tmp = System.BitConverter.GetBytes(theNode.SizeInBytes);
					ms.Write(tmp, 0, tmp.Length);

					//Save file type of data
					ms.WriteByte((byte)theNode.FileType);

					//Save key identifier size
					tmp = System.BitConverter.GetBytes(theNode.SizeInBytesIdentifier);
					ms.Write(tmp, 0, tmp.Length);

					//Save identifier
					tmp = System.Text.Encoding.Unicode.GetBytes(theNode.Identifier);
					// Encoding.Unicode gave two bytes per UTF-16 unit, matching
					// SizeInBytesIdentifier.
					ms.Write(tmp, 0, tmp.Length);

					//Save data
					switch(theNode.FileType){
						case EnumNStreamFileType.Int: bytes = System.BitConverter.GetBytes((int) theNode.Data); break;
						case EnumNStreamFileType.Float: bytes = System.BitConverter.GetBytes((float) theNode.Data); break;
						case EnumNStreamFileType.Double: bytes = System.BitConverter.GetBytes((double) theNode.Data); break;
						case EnumNStreamFileType.String: bytes = System.Text.Encoding.Unicode.GetBytes((string) theNode.Data); break;
						case EnumNStreamFileType.Bool: bytes = System.BitConverter.GetBytes((bool) theNode.Data); break;
						case EnumNStreamFileType.Char: bytes = System.BitConverter.GetBytes((char) theNode.Data); break;
						case EnumNStreamFileType.UInt: bytes = System.BitConverter.GetBytes((uint) theNode.Data); break;
						case EnumNStreamFileType.UShort: bytes = System.BitConverter.GetBytes((ushort)theNode.Data); break;
						case EnumNStreamFileType.Short: bytes = System.BitConverter.GetBytes((short) theNode.Data); break;
						// Widened to short so that the two bytes written match the SizeInBytes of
						// 2 set in Write.
						case EnumNStreamFileType.Byte: bytes = System.BitConverter.GetBytes((short)(byte) theNode.Data); break;
						case EnumNStreamFileType.ByteArray: bytes = (byte[])theNode.Data;break;
						case EnumNStreamFileType.Struct: bytes = (byte[])theNode.Data; break;

						// Each element's bytes go to its index times the element size: for [1, 2],
						// the second int fills bytes 4 to 7.
						case EnumNStreamFileType.IntArray:
						{
							int[] aInt = (int[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aInt.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aInt[cnt2]);
								int index = cnt2 * SO_INT;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
								tData[index + 2] = nBytes[2];
								tData[index + 3] = nBytes[3];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.FloatArray:
						{
							float[] aFloat = (float[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aFloat.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aFloat[cnt2]);
								int index = cnt2 * SO_FLOAT;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
								tData[index + 2] = nBytes[2];
								tData[index + 3] = nBytes[3];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.DoubleArray:
						{
							double[] aDouble = (double[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aDouble.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aDouble[cnt2]);
								int index = cnt2 * SO_DOUBLE;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
								tData[index + 2] = nBytes[2];
								tData[index + 3] = nBytes[3];
								tData[index + 4] = nBytes[4];
								tData[index + 5] = nBytes[5];
								tData[index + 6] = nBytes[6];
								tData[index + 7] = nBytes[7];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.CharArray:
						{
							char[] aChar = (char[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aChar.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aChar[cnt2]);
								int index = cnt2 * SO_CHAR;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.BoolArray:
						{
							bool[] aChar = (bool[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aChar.Length; cnt2++){
								// BitConverter gives one byte per bool, so element i lands at byte
								// i.
								byte[] nBytes = System.BitConverter.GetBytes(aChar[cnt2]);
								int index = cnt2;
								tData[index] = nBytes[0];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.ShortArray:
						{
							short[] aShort = (short[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aShort.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aShort[cnt2]);
								int index = cnt2 * SO_SHORT;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.UIntArray:
						{
							uint[] aUInt = (uint[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aUInt.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aUInt[cnt2]);
								int index = cnt2 * SO_UINT;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
								tData[index + 2] = nBytes[2];
								tData[index + 3] = nBytes[3];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.UShortArray:
						{
							ushort[] aUShort = (ushort[])theNode.Data;
							byte[] tData = new byte[theNode.SizeInBytes];

							for(int cnt2 = 0; cnt2 < aUShort.Length; cnt2++){
								byte[] nBytes = System.BitConverter.GetBytes(aUShort[cnt2]);
								int index = cnt2 * SO_USHORT;
								tData[index] = nBytes[0];
								tData[index + 1] = nBytes[1];
							}

							bytes = tData;
						} break;

						case EnumNStreamFileType.StringArray:
						{
							// Writes the joined string held in Data, leading separator included.
							bytes = System.Text.Encoding.Unicode.GetBytes((string)theNode.Data);
						} break;
					}

					// For every type Write accepts, this is exactly SizeInBytes bytes, the count
					// ReadStream reads back.
					ms.Write(bytes, 0, bytes.Length);
				}
			}

			return ms;
		}

		/// <summary>
		/// Empties and drops the entry list; any later call that touches the entries throws.
		/// </summary>
		public void Free(){
			mObjectsToSave.Clear();
			mObjectsToSave = null;
		}
	}
}
