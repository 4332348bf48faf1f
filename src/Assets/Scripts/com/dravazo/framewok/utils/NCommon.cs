/*
 * Static helpers with no shared state beyond a few fields. They cover splitting and rebuilding
 * strings, trimming paths and file names, converting between hex, strings and streams, casting and
 * copying objects by reflection, reshaping arrays and lists, weighted random picks, capturing a
 * camera frame into a texture, and sending mail over SMTP. The shared pieces are the readonly
 * separator arrays, the SMTP_HOST field read by SendEmailToGmail, and the lowercase regex used by
 * IsUpperCase. GetParameters turns a "key:value;key:value" string into an NDynamicObject.
 * CastGenericTypeToAStrongType is the conversion that NDynamicObject and NMarshalCommon use when
 * reading values back.
 */
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    public static class NCommon
    {
        /// <summary>
        /// Format string that writes a byte as two lowercase hexadecimal digits
        /// </summary>
        public static readonly string STRINGFORMAT_HEXADECIMAL = "{0:x2}";

        /// <summary>The mail server SendEmailToGmail uses; the game sets it from its settings file.</summary>
        public static string SMTP_HOST = "smtp.gmail.com";

        /// <summary>
        /// Single-element separator arrays shared by every caller that passes them to Split.
        /// readonly fixes only the field, so writing into an element would change the separator for
        /// every user. SPLITTER_DOBLET_SLASH is a string array because "//" is two characters and
        /// needs the string-based Split overload.
        /// </summary>
        public static readonly char[] SPLITTER_MICHI_SIGN = new char[] { '#' };
        public static readonly char[] SPLITTER_DOLAR_SIGN = new char[] { '$' };
        public static readonly char[] SPLITTER_JUMPLINE = new char[] { '\n' };
        public static readonly char[] SPLITTER_DOBLET_BACK_SLASH = new char[] { '\\' };
        public static readonly string[] SPLITTER_DOBLET_SLASH = new string[] { "//" };
        public static readonly char[] SPLITTER_COMMA = new char[] { ',' };
        public static readonly char[] SPLITTER_WHITESPACE = new char[] { ' ' };
        public static readonly char[] SPLITTER_SEMICOLON = new char[] { ';' };
        public static readonly char[] SPLITTER_DOBLEDOT = new char[] { ':' };
        public static readonly char[] SPLITTER_LESS_THAN = new char[] { '<' };
        public static readonly char[] SPLITTER_GREAT_THAN = new char[] { '>' };
        public static readonly char[] SPLITTER_PIPA = new char[] { '|' };
        public static readonly char[] SPLITTER_SLASH = new char[] { '/' };
        public static readonly char[] SPLITTER_DOT = new char[] { '.' };
        public static readonly char[] SPLITTER_PERCENTAGE = new char[] { '%' };

        /// <summary>
        /// Cached typeof(object). CastGenericTypeToAStrongType compares T against it and uses a
        /// plain cast instead of Convert.ChangeType when the target is object.
        /// </summary>
        private static Type Type_Object = typeof(object);

        /// <summary>
        /// Matches any character from a to z, so only ASCII lowercase letters count as lowercase
        /// for IsUpperCase.
        /// </summary>
        public static readonly Regex ALL_CAPS_REGEX = new Regex("[a-z]");

        private static System.Net.Security.RemoteCertificateValidationCallback hh = null;

        public static string FormatTextForWeb(string text)
        {
            // Replaces every single space with "%20" by splitting on spaces and rejoining, and
            // leaves all other characters as they are. Example: "a b  c" splits into "a", "b", "",
            // "c" and becomes "a%20b%20%20c", so a run of spaces keeps one %20 per space.
            string[] txt_sep = text.Split(SPLITTER_WHITESPACE);
            string fTxt = string.Empty;

            if (txt_sep != null)
            {
                if (txt_sep.Length > 0)
                {
                    for (int w = 0; w < txt_sep.Length; w++)
                    {
                        fTxt += txt_sep[w];
                        if (w != txt_sep.Length - 1)
                        {
                            fTxt += "%20";
                        }
                    }
                }
                else
                {
                    fTxt = text;
                }
            }
            else
            {
                fTxt = text;
            }
            return fTxt;
        }

        public static string[] GetNamesFromEnum(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

        public static T ParseEnumFromString<T>(string enumName)
        {
            // Enum.Parse here is case-sensitive and throws ArgumentException for a name that is
            // not a member of T.
            return (T)Enum.Parse(typeof(T), enumName);
        }

        /// <summary>
        /// Capture a Texture2D from the scene.
        /// </summary>
        /// <param name="width">
        /// Capture the scene with this value, pass 0 to use camera variables
        /// </param>
        /// <param name="height">
        /// Capture the scene with this value, pass 0 to use camera variables
        /// </param>
        /// <param name="camera">
        /// The camera to use
        /// </param>
        /// <returns>
        /// A Texture2d
        /// </returns>
        internal static Texture2D CaptureScreenshot(
            int width,
            int height,
            Camera camera)
        {
            // A width or height of 0 falls back to the camera's own pixel size, each axis
            // separately. So (0, 512) keeps the camera width and forces 512 rows.
            width = width != 0 ? width : camera.pixelWidth;
            height = height != 0 ? height : camera.pixelHeight;

            // The 24 is the depth buffer bit count, which lets the camera depth-test while
            // rendering into this target.
            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);

            // Render() draws one frame into the render texture immediately, outside the normal
            // render loop.
            camera.targetTexture = renderTexture;
            camera.Render();

            // ReadPixels copies from whichever RenderTexture is active, so this must be set before
            // the read.
            RenderTexture.active = renderTexture;

            texture2D.ReadPixels(
                new Rect(
                    0,
                    0,
                    width,
                    height),
                    0,
                    0);

            // Apply uploads the pixels read above from the CPU-side copy to the GPU texture.
            texture2D.Apply();

            // Both are set to null afterwards, so the camera renders to the screen again. The
            // returned Texture2D belongs to the caller, who must destroy it when done.
            camera.targetTexture = null;
            RenderTexture.active = null;

            UnityEngine.Object.Destroy(renderTexture);

            return texture2D;
        }

        /// <summary>
        /// Choose a character to separate a string of other strings.
        /// The available characters are defined in the "separators"
        /// parameter, these characters will be tested to separate
        /// the strings without occurrence of the characters in the
        /// strings
        /// </summary>
        /// <param name="separators">
        /// Possible characters to split the strings
        /// </param>
        /// <param name="strings">
        /// The strings that needs to be splitted
        /// </param>
        /// <returns>
        /// A char, or char.MaxValue if none match the requirements
        /// </returns>
        public static char ChooseSeparatorForString(
            char[] separators,
            params string[] strings)
        {
            // char.MaxValue is the no-match result, returned when every candidate appears in at
            // least one string.
            char c = char.MaxValue;
            int s2_length = strings.Length;

            List<char> cSeparators = separators.ToList<char>();

            for (int i = 0; i < s2_length; ++i)
            {
                string s = strings[i];

                // Walks the candidates backwards so that RemoveAt(j) does not shift the ones still
                // to be tested. Example: separators {',', ';', '|'} with strings "a,b" and "c;d"
                // remove ',' and then ';', leaving '|' as the answer.
                for (int j = cSeparators.Count - 1; j >= 0; --j)
                {
                    int index = s.IndexOf(cSeparators[j]);

                    if (index != -1)
                    {
                        cSeparators.RemoveAt(j);
                    }
                }
            }

            if (cSeparators.Count > 0)
            {
                // Removal keeps the order of the remaining candidates, so the earliest survivor in
                // the given array wins.
                c = cSeparators[0];
            }

            return c;
        }

        /// <summary>
        /// GetConstructors returns only public instance constructors, so private or static ones set
        /// neither flag.
        /// </summary>
        public static void HasParameterConstructor(
            Type typeInstance,
            out bool hasParameterlessConstructor,
            out bool hasParameterConstructor)
        {
            hasParameterConstructor = false;
            hasParameterlessConstructor = false;

            ConstructorInfo[] constructorsInfo = typeInstance.GetConstructors();

            ConstructorInfo constructorInfo;

            for (int i = 0; i < constructorsInfo.Length; ++i)
            {
                constructorInfo = constructorsInfo[i];

                ParameterInfo[] parameters = constructorInfo.GetParameters();

                if (parameters != null)
                {
                    if (!hasParameterConstructor)
                    {
                        hasParameterConstructor = parameters.Length > 0;
                    }

                    if (!hasParameterlessConstructor)
                    {
                        hasParameterlessConstructor = parameters.Length == 0;
                    }
                }
                else
                {
                    if (!hasParameterlessConstructor)
                    {
                        hasParameterlessConstructor = true;
                    }
                }

                // Stops scanning once both kinds are found; the results do not depend on
                // constructor order.
                if (hasParameterConstructor && hasParameterlessConstructor)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Sorts the first elements entries of arr in place, ascending, without recursion. beg and
        /// end form an explicit stack of half-open ranges [beg, end), and each step splits one
        /// range around its pivot.
        /// </summary>
        public static void QuickSort(int[] arr, int elements)
        {
            int arraySize = elements << 1;
            int[] beg = new int[arraySize];
            int[] end = new int[arraySize];

            int L,
                R,
                swapIterator,
                piv,
                i = 0;

            beg[0] = 0;
            end[0] = elements;

            while (i >= 0)
            {
                L = beg[i];
                R = end[i] - 1;

                if (L < R)
                {
                    // The first element of the range is the pivot, and its slot becomes a hole.
                    // The inner loops fill that hole by moving values in from the right end and
                    // the left end in turn.
                    piv = arr[L];

                    while (L < R)
                    {
                        while (arr[R] >= piv && L < R) R--;
                        if (L < R) arr[L++] = arr[R];

                        while (arr[L] <= piv && L < R) L++;
                        if (L < R) arr[R--] = arr[L];
                    }

                    // L is where the hole ended, which is the pivot's final sorted position.
                    // Everything to its left is <= pivot and everything to its right is >= pivot.
                    arr[L] = piv;

                    // The right part [L+1, end) is pushed above, and the current slot is narrowed
                    // to the left part [beg, L).
                    beg[i + 1] = L + 1;
                    end[i + 1] = end[i];
                    end[i++] = L;

                    // Swaps the two top ranges so the smaller one is on top and is handled next,
                    // with the larger one waiting below. Example: range [0,10) with the pivot
                    // landing at 2 gives [0,2) and [3,10); the swap puts [0,2) on top.
                    if ((end[i] - beg[i]) > (end[i - 1] - beg[i - 1]))
                    {
                        swapIterator = beg[i];
                        beg[i] = beg[i - 1];
                        beg[i - 1] = swapIterator;

                        swapIterator = end[i];
                        end[i] = end[i - 1];
                        end[i - 1] = swapIterator;
                    }
                }
                else
                {
                    // A range of zero or one element is already sorted, so it is popped. The loop
                    // ends when the stack is empty and i reaches -1.
                    i--;
                }
            }

            beg = null;
            end = null;
        }

        /// <summary>
        /// Scans the whole string forward and keeps the last matching position, returning -1 if
        /// there is none. value must be non-empty, because value[0] is read before any length
        /// check. The ref parameter is only read, never assigned.
        /// </summary>
        public static int LastIndexOf(ref string value, char comparer)
        {
            int idx = -1;

            int i = 0;
            int valueLength = value.Length;

            while (true)
            {
                if (value[i] == comparer)
                {
                    idx = i;
                }

                if (i + 1 >= valueLength)
                {
                    break;
                }

                ++i;
            }

            return idx;
        }

        public static T CastGenericTypeToAStrongType<T>(object instance)
        {
            // instance must not be null. The loop walks up the chain of declaring types of the
            // instance's runtime type; if T encloses that type at any level, the value is cast
            // directly instead of converted.
            Type instanceGetTypeInstance = instance.GetType();
            bool isSameType = true;
            Type nestedTypeObject = instanceGetTypeInstance;
            Type nestedTypeGevenType = typeof(T);
            T xInstance = default(T);

            while (nestedTypeObject != null)
            {
                Type declaringTypeObject = nestedTypeObject.DeclaringType;

                if (declaringTypeObject == nestedTypeGevenType)
                {
                    isSameType = false;
                    break;
                }

                nestedTypeObject = nestedTypeObject.DeclaringType;
            }

            if (isSameType)
            {
                // An object target gets a plain cast. Any other T goes through Convert.ChangeType
                // with the invariant culture, which converts between IConvertible types. Example:
                // a boxed 2f read with T int becomes 2, where a direct unboxing cast to int would
                // throw InvalidCastException.
                if (nestedTypeGevenType == Type_Object)
                {
                    xInstance = (T)instance;
                }
                else
                {
                    xInstance = (T)Convert.ChangeType(instance, nestedTypeGevenType, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                xInstance = (T)instance;
            }

            return xInstance;
        }

        /// <summary>
        /// Drops every character whose code appears in asciiChars and keeps the rest in order.
        /// Codes are compared as UTF-16 values, so any char can be removed, not only ASCII ones.
        /// Example: "a-b_c" with {45, 95} gives "abc".
        /// </summary>
        public static string EraseCharsInString(
            string baseString,
            int[] asciiChars)
        {
            string fString = string.Empty;

            int asciiL = asciiChars.Length;

            int length = baseString.Length;

            for (int i = 0; i < length; ++i)
            {
                int ascii = baseString[i];

                bool isAsciiChar = false;

                for (int j = 0; j < asciiL; ++j)
                {
                    if (asciiChars[j] == ascii)
                    {
                        isAsciiChar = true;
                        break;
                    }
                }

                if (!isAsciiChar)
                {
                    fString += baseString[i];
                }
            }

            return fString;
        }

        public static string ReplaceCharsInString(
            string baseString,
            char[] oldChars,
            string newChars)
        {
            string fString = string.Empty;

            // Splitting on any of oldChars and rejoining with newChars replaces each occurrence of
            // each listed character. Example: "a,b;c" with {',', ';'} and "-" gives "a-b-c". With
            // an empty newChars the characters are simply removed.
            string[] sArray = baseString.Split(oldChars);

            int length = sArray.Length;

            for (int i = 0; i < length; ++i)
            {
                fString += sArray[i];
                fString += (length - 1) == i ? string.Empty : newChars;
            }

            return fString;
        }

        public static string ReplaceCharsInString(
            string baseString,
            string[] oldChars,
            string newChars)
        {
            string fString = string.Empty;

            // Works like the char overload but matches whole substrings instead of single
            // characters.
            string[] sArray = baseString.Split(oldChars, StringSplitOptions.None);

            int length = sArray.Length;

            for (int i = 0; i < length; ++i)
            {
                fString += sArray[i];
                fString += (length - 1) == i ? string.Empty : newChars;
            }

            return fString;
        }

        public static string ReplaceCharsInString(
            string baseString,
            char[] oldChars,
            string newChars,
            out string lastString)
        {
            string fString = string.Empty;

            string[] sArray = baseString.Split(oldChars);

            int length = sArray.Length;

            // lastString is the text after the final separator, or the whole input when no
            // separator occurs. Example: "a,b,c" gives lastString "c".
            lastString = sArray[length - 1];

            for (int i = 0; i < length; ++i)
            {
                fString += sArray[i];
                fString += (length - 1) == i ? string.Empty : newChars;
            }

            return fString;
        }

        public static string ReplaceCharsInString(
            string baseString,
            string[] oldChars,
            string newChars,
            out string lastString)
        {
            string fString = string.Empty;

            string[] sArray = baseString.Split(oldChars, StringSplitOptions.None);

            int length = sArray.Length;

            // lastString follows the same rule as in the char[] overload, using whole-substring
            // separators.
            lastString = sArray[length - 1];

            for (int i = 0; i < length; ++i)
            {
                fString += sArray[i];
                fString += (length - 1) == i ? string.Empty : newChars;
            }

            return fString;
        }

        /// <summary>
        /// Keeps every segment but the last, each followed by directorySeparator, so the result
        /// ends with the separator. Example: "a/b/file" with '/' and "/" gives "a/b/". Input with
        /// no separator gives an empty string.
        /// </summary>
        public static string GetParentPath(string basePath, char[] separator, string directorySeparator)
        {
            string fString = string.Empty;

            string[] sArray = basePath.Split(separator, StringSplitOptions.None);

            int length = sArray.Length;

            for (int i = 0; i < length - 1; ++i)
            {
                fString += sArray[i] + directorySeparator;
            }

            return fString;
        }

        public static string GetParentPath(string basePath, char[] separator)
        {
            string fString = string.Empty;

            string[] sArray = basePath.Split(separator, StringSplitOptions.None);

            int length = sArray.Length;

            for (int i = 0; i < length - 1; ++i)
            {
                // This overload always joins with "//", whatever the split character: "a/b/file"
                // split on '/' gives "a//b//".
                fString += sArray[i] + "//";
            }

            return fString;
        }

        public static string GetParentPath(string basePath, string[] separator)
        {
            string fString = string.Empty;

            string[] sArray = basePath.Split(separator, StringSplitOptions.None);

            int length = sArray.Length;

            for (int i = 0; i < length - 1; ++i)
            {
                // Splits on whole strings and joins with "//", as in the char overload.
                fString += sArray[i] + "//";
            }

            return fString;
        }

        /// <summary>
        /// Takes the text after the last '/' and then drops the last '.' and everything after it,
        /// but only when that dot comes after the last slash. Examples: "dir/sub/file.tar.gz" gives
        /// "file.tar", and "dir.v2/readme" keeps "readme". Backslashes are not treated as
        /// separators.
        /// </summary>
        public static void RetrieveFilenameFromPath(string filePath, out string fileName)
        {
            fileName = filePath;

            bool tfIsDirectory = !(filePath.IndexOf('/') == -1);
            bool hasExtension = filePath.LastIndexOf('.') > filePath.LastIndexOf('/');

            if (tfIsDirectory)
            {
                string[] path = filePath.Split(SPLITTER_SLASH);
                fileName = path[path.Length - 1];
            }

            if (hasExtension)
            {
                fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
            }
        }

        /// <summary>
        /// Fills result row by row: element i goes to [i % width, i / width], with width as the
        /// first index. Example: width 3 and i = 4 give result[1, 1]. collection.Length must not
        /// exceed width * height, and cells left unfilled stay default(T).
        /// </summary>
        public static void ArrayToBiArray<T>(ref T[] collection, int width, int height, out T[,] result)
        {
            //Control Variables.
            int currentLoop = 0;
            int prevLoopMark = 0;

            result = new T[width, height];

            for (int i = 0; i < collection.Length; ++i)
            {
                // currentLoop counts the rows started so far, and prevLoopMark holds the flat
                // index where the current row began.
                if (i == (width * currentLoop))
                {
                    prevLoopMark = i;
                    ++currentLoop;
                }

                result[i - prevLoopMark, currentLoop - 1] = collection[i];
            }
        }

        /// <summary>
        /// Consumes list: chunks are copied off the front and then removed, so list is empty
        /// afterwards. Example: 5 items with chunkSize 2 give chunks of 2, 2 and 1. An empty list
        /// gives an empty result.
        /// </summary>
        public static void BreakIntoChunks<T>(
            List<T> list,
            int chunkSize,
            out List<List<T>> retVal)
        {
            retVal = new List<List<T>>();

            // A chunkSize of zero or less throws ArgumentException before list is touched.
            if (chunkSize <= 0)
            {
                throw new ArgumentException("chunkSize must be greater than 0.");
            }

            while (list.Count > 0)
            {
                int count = list.Count > chunkSize ? chunkSize : list.Count;

                retVal.Add(list.GetRange(0, count));
                list.RemoveRange(0, count);
            }
        }

        public static MemoryStream StringToMemoryStream(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            int length = bytes.Length;

            // Wraps the UTF-8 bytes without copying them. The stream is writable and exposes
            // GetBuffer, but its length is fixed to the byte count and it cannot grow.
            return new MemoryStream(bytes, 0, length, true, true);
        }

        public static object InvokeMethod(Delegate method, params object[] args)
        {
            // DynamicInvoke binds args by reflection at run time. An exception thrown by the
            // target arrives wrapped in TargetInvocationException.
            return method.DynamicInvoke(args);
        }

        public static void ShowTextPartiallyByIndex(string text, int index, out string newText)
        {
            // Keeps the first index characters: "Hello" with 3 gives "Hel". An index at or past
            // the end returns the whole text.
            index = index >= text.Length ? text.Length : index;

            newText = text.Remove(index, text.Length - index);
        }

        /// <summary>
        /// Reads to the end of stream and returns exactly the bytes read. An initialLength below 1
        /// falls back to 32768.
        /// </summary>
        public static byte[] ReadStream(Stream stream, int initialLength)
        {
            if (initialLength < 1)
            {
                initialLength = 32768;
            }

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // When the buffer fills, one extra byte is read to tell end-of-stream from more
                // data. At the end the full buffer is returned as is; otherwise the buffer doubles
                // and the probed byte is kept. Example: initialLength 4 on a 6-byte stream reads
                // 4, probes byte 5, grows to 8, reads the last byte, then trims to 6.
                if (read == buffer.Length)
                {
                    int nextByte = stream.ReadByte();

                    if (nextByte == -1)
                    {
                        return buffer;
                    }

                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }

            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);

            return ret;
        }

        /// <summary>
        /// Shifts the first arraySize slots right by one, dropping the value at arraySize - 1, and
        /// puts valueToPush at index 0. Example: [a, b, c] with arraySize 3 and a push of d gives
        /// [d, a, b].
        /// </summary>
        public static void PushValueInFixedArray<T>(ref T[] refArray, int arraySize, T valueToPush)
        {
            for (int i = arraySize - 1; i > 0; --i)
            {
                refArray[i] = refArray[i - 1];
            }

            refArray[0] = valueToPush;
        }

        /// <summary>
        /// Builds a new T with its public parameterless constructor and copies every public
        /// property of the source's runtime type by name. Values are assigned as they are, so
        /// reference-type properties end up shared between both objects. Each such property must
        /// exist on the new object's type with a setter, or the call throws.
        /// </summary>
        public static T CreateCopyParameterlessObject<T>(T ObjectSource)
        {
            T exampleObject = Activator.CreateInstance<T>();

            PropertyInfo[] properties = ObjectSource.GetType().GetProperties();

            int length = properties.Length;

            for (int i = 0; i < length; ++i)
            {
                PropertyInfo property = properties[i];

                exampleObject.GetType().GetProperty(
                    property.Name).SetValue(
                    exampleObject, property.GetValue(ObjectSource, null), null);
            }

            return exampleObject;
        }

        /// <summary>
        /// Copies properties the same way as CreateCopyParameterlessObject, but into
        /// alreadyCreatedObject, which is then returned; no new instance is made.
        /// </summary>
        public static T CreateCopyObject<T>(T ObjectSource, T alreadyCreatedObject)
        {
            T exampleObject = alreadyCreatedObject;

            PropertyInfo[] properties = ObjectSource.GetType().GetProperties();
            
            int length = properties.Length;

            for (int i = 0; i < length; ++i)
            {
                PropertyInfo property = properties[i];

                exampleObject.GetType().GetProperty(
                    property.Name).SetValue(
                    exampleObject, property.GetValue(ObjectSource, null), null);
            }

            return exampleObject;
        }

        /// <summary>
        /// Returns false only for the ASCII letters a to z. Every other character counts as upper
        /// case, including digits, punctuation and non-ASCII lowercase letters.
        /// </summary>
        public static bool IsUpperCase(char inputString)
        {
            if (ALL_CAPS_REGEX.IsMatch(inputString.ToString()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Left-pads with zeros up to num_digits; longer numbers are not cut. Example: (42, 4)
        /// gives "0042", and (12345, 3) gives "12345".
        /// </summary>
        public static string GetDigitsByValue(int value, int num_digits)
        {
            string sValue = value.ToString();

            int offset = num_digits - sValue.Length;

            for (int i = 0; i < offset; ++i)
            {
                sValue = "0" + sValue;
            }

            return sValue;
        }

        /// <summary>
        /// Fills a chart by cycling through 0 to numOptions - 1 and picks one slot at random.
        /// numProbabilitys is raised to numOptions + 1 when it is not already larger.
        /// </summary>
        public static void GetValueFromProbabilityChart(int numOptions, int numProbabilitys, out int choosenOption)
        {
            numProbabilitys = numProbabilitys <= numOptions ? numOptions + 1 : numProbabilitys;

            int[] pChart = new int[numProbabilitys];

            int numCreator = 0;
            for (int i = 0; i < numProbabilitys; ++i)
            {
                pChart[i] = numCreator;
                ++numCreator;

                if (numCreator >= numOptions)
                {
                    numCreator = 0;
                }
            }

            // Random.Range with int arguments excludes the maximum, so only indices 0 to
            // numProbabilitys - 2 can come out. Example: 3 options and 7 slots give
            // [0,1,2,0,1,2,0], drawn from the first six slots, so each option appears twice.
            choosenOption = pChart[UnityEngine.Random.Range(0, numProbabilitys - 1)];
        }

        /// <summary>
        /// Turns the weights into percentages, builds a 100-slot chart from them and draws one
        /// slot. options and probabilities are matched by index, so options needs at least
        /// probabilities.Length entries.
        /// </summary>
        public static T getValueFromComplexProbabilityChart<T>(T[] options, int[] probabilities)
        {
            float totalSum = 0;

            int probsLength = probabilities.Length;

            List<int> _probabilities = new List<int>(probsLength);
            List<T> _options = new List<T>(probsLength);

            T[] finalProbabilityChart = new T[100];

            for (int j = 0; j < probsLength; ++j)
            {
                totalSum += probabilities[j];
            }

            for (int i = 0; i < probsLength; ++i)
            {
                _options.Add(options[i]);
                // Each share is rounded up, so the shares can add up to slightly more than 100;
                // the fill loop stops at 100 slots.
                _probabilities.Add((int)Mathf.Ceil(probabilities[i] / totalSum * 100));
            }

            int prorabilityCount = 0;

            bool cycle = true;
            while (cycle && _probabilities.Count > 0)
            {
                // Fills round-robin: each pass gives one slot to each option with count left and
                // drops the exhausted ones. Example: weights {1,1,1} give 34 each. After 33 full
                // passes (99 slots) the first option takes slot 100, so it ends with 34 slots and
                // the others with 33.
                for (int i = 0; i < _probabilities.Count; ++i)
                {
                    if (_probabilities[i] > 0)
                    {
                        --_probabilities[i];
                        finalProbabilityChart[prorabilityCount] = _options[i];
                        ++prorabilityCount;

                        if (prorabilityCount > 99)
                        {
                            cycle = false;
                            break;
                        }
                    }
                    else
                    {
                        _options.RemoveAt(i);
                        _probabilities.RemoveAt(i);

                        --i;
                    }
                }
            }

            // Range(0, 99) excludes 99, so the draw comes from slots 0 to 98.
            return finalProbabilityChart[UnityEngine.Random.Range(0, 99)];
        }

        /// <summary>
        /// The shorter overloads fill in defaults: ';' between entries, ':' between key and value,
        /// and typed values unless allValuesToString is true.
        /// </summary>
        public static NDynamicObject GetParameters(string parameters)
        {
            return GetParameters(
                false,
                parameters,
                SPLITTER_SEMICOLON,
                SPLITTER_DOBLEDOT);
        }

        public static NDynamicObject GetParameters(bool allValuesToString, string parameters)
        {
            return GetParameters(
                allValuesToString,
                parameters,
                SPLITTER_SEMICOLON,
                SPLITTER_DOBLEDOT);
        }

        public static NDynamicObject GetParameters(
            string parameters,
            char[] property_separator,
            char[] value_separator)
        {
            return GetParameters(
                false, parameters, property_separator, value_separator);
        }

        public static NDynamicObject GetParameters(
            bool allValuesToString,
            string parameters,
            char[] property_separator,
            char[] value_separator)
        {
            NDynamicObject rObject = null;

            // An empty string returns null, not an empty object.
            if (parameters.Length > 0)
            {
                // A trailing ';' is removed whatever property_separator is, so with the defaults
                // "a:1;" does not produce an empty last entry.
                if (parameters[parameters.Length - 1] == ';')
                {
                    parameters = parameters.Substring(0, parameters.Length - 1);
                }

                rObject = new NDynamicObject();

                string[] parsedParameters = parameters.Split(
                    property_separator);

                string[] parsedPropAndValue = null;

                int length = parsedParameters.Length;

                for (int i = 0; i < length; ++i)
                {
                    // Splits at the first value separator only, so the value may contain it:
                    // "time:12:30" gives key "time" and value "12:30". Every entry needs a value
                    // separator, because index [1] is read unconditionally.
                    parsedPropAndValue = parsedParameters[i].Split(
                        value_separator, 2);

                    if (!allValuesToString)
                    {
                        float fValue;

                        // Typed parsing tries float first (invariant culture, so '.' is the
                        // decimal point), then bool, then keeps the string. Example:
                        // "speed:2.5;on:True;name:bob" stores 2.5f, true and "bob". A whole number
                        // such as "3" is stored as float 3f.
                        if (float.TryParse(parsedPropAndValue[1],
                            System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                            out fValue))
                        {
                            // A repeated key keeps its last value, because Write replaces existing
                            // entries.
                            rObject.Write(parsedPropAndValue[0], fValue);
                        }
                        else
                        {
                            bool bValue;

                            if (Boolean.TryParse(parsedPropAndValue[1],
                                out bValue))
                            {
                                rObject.Write(parsedPropAndValue[0], bValue);
                            }
                            else
                            {
                                rObject.Write(parsedPropAndValue[0], parsedPropAndValue[1]);
                            }
                        }
                    }
                    else
                    {
                        rObject.Write(parsedPropAndValue[0], parsedPropAndValue[1]);
                    }
                }
            }

            return rObject;
        }

        /// <summary>
        /// Reads from the start whatever the current position is. Disposing the StreamReader also
        /// closes ms, so the stream cannot be used after this call.
        /// </summary>
        public static string GetStringFromMemoryStream(MemoryStream ms)
        {
            ms.Position = 0;

            using (StreamReader sr = new StreamReader(ms))
            {
                return sr.ReadToEnd();
            }
        }

        public static MemoryStream GetMemoryStreamFromString(string s)
        {
            MemoryStream ms = new MemoryStream();
            // The writer is flushed but not disposed, because disposing it would close ms.
            // Position is reset so readers start at the beginning. StreamWriter's default encoding
            // is UTF-8 without a byte order mark.
            StreamWriter sw = new StreamWriter(ms);

            sw.Write(s);
            sw.Flush();
            ms.Position = 0;

            return ms;
        }

        public static string DataToFormatString(MemoryStream ms, string format)
        {
            ms.Position = 0;

            // ToArray copies the whole content regardless of Position.
            return DataToFormatString(ms.ToArray(), format);
        }

        /// <summary>
        /// Formats each byte with format and concatenates the results. With
        /// STRINGFORMAT_HEXADECIMAL, {0x0A, 0xFF} becomes "0aff".
        /// </summary>
        public static string DataToFormatString(this byte[] data, string format)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);

            int length = data.Length;

            for (int i = 0; i < length; ++i)
            {
                sb.AppendFormat(format, data[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads two hex digits per byte, in either case: "0aff" gives {10, 255}. The length must
        /// be even, because an odd last digit makes Substring throw.
        /// </summary>
        public static byte[] HexaStringToByteArray(this string hex_string)
        {
            int length = hex_string.Length;
            byte[] bytes = new byte[length >> 1];

            for (int i = 0; i < length; i += 2)
            {
                bytes[i >> 1] = Convert.ToByte(hex_string.Substring(i, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Swaps each position in turn with an index chosen by NMath.Random(i, Count), shuffling
        /// the list in place in one forward pass.
        /// </summary>
        public static void Shuffle<T>(List<T> listToShuffle)
        {
            for (int i = 0; i < listToShuffle.Count; ++i)
            {
                int randomIndex = NMath.Random(i, listToShuffle.Count);

                T temp = listToShuffle[i];

                listToShuffle[i] = listToShuffle[randomIndex];
                listToShuffle[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Sends an HTML mail through SMTP_HOST on port 587 with SSL, logging in as from with
        /// password. Returns true once Send completes.
        /// </summary>
        public static bool SendEmailToGmail(
            string from,
            string password,
            string subject,
            string body,
            params string[] to)
        {
            bool isSend = false;

            MailMessage mail = new MailMessage();

            // The addresses are built outside the try, so a malformed from or to address throws to
            // the caller instead of returning false.
            mail.From = new MailAddress(from);

            int testsLength = to.Length;

            for (int i = 0; i < testsLength; ++i)
            {
                mail.To.Add(to[i]);
            }

            mail.Subject = subject;
            mail.Body = body;
            mail.IsBodyHtml = true;

            SmtpClient smtpClient = new SmtpClient(SMTP_HOST);
            smtpClient.Port = 587;
            smtpClient.Credentials = new System.Net.NetworkCredential(from, password);
            smtpClient.EnableSsl = true;
            smtpClient.UseDefaultCredentials = false;

            try
            {
                smtpClient.Send(mail);

                isSend = true;
            }
            catch (Exception e)
            {
                // Any failure during Send is logged through WrapperReference with its innermost
                // exception and reported as false.
                WrapperReference.Log(
                    "NCommon::SendEmailToGmail> "+
                    "If you have any exception related to the connection security is because you need to setup the google account for low security access, the exception: " +
                    e.GetBaseException()
                    );

                isSend = false;
            }

            return isSend;
        }
    }
}
