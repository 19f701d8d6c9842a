/*
 * Static helpers for arrays and byte conversion: building and trimming two-dimensional arrays,
 * packing bytes into an int, splitting an int into decimal digits, parsing hex text, a range check
 * that accepts limits in either order, and turning values into bytes in a chosen order. RemoveRow
 * and RemoveColumn both copy the kept data into jagged rows, then rebuild a rectangular array
 * through CreateRectangularArray, which takes its width from the first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;


namespace ThirdPartyTools
{
    public static class ArrayTool
    {
        /// <summary>
        /// Row i holds the pair's key in column 0 and its value in column 1; an empty list gives a
        /// 0-by-2 array.
        /// </summary>
        public static object[,] To2DArray(List<KeyValuePair<string, string>> DynamicArray)
        {
            int Row = DynamicArray.Count();
            object[,] OutArray = new object[DynamicArray.Count, 2];

            for (int TempColIndex = 0; TempColIndex < Row; TempColIndex++)
            {
                OutArray[TempColIndex, 0] = DynamicArray[TempColIndex].Key;
                OutArray[TempColIndex, 1] = DynamicArray[TempColIndex].Value;
            }
            return OutArray;
        }

        /// <summary>
        /// Built from deferred LINQ queries, so the source is not read until the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Transpose<T>(this IEnumerable<IEnumerable<T>> @this)
        {
            var enumerators = @this.Select(e => e.GetEnumerator()).Where(e => e.MoveNext());
            while (enumerators.Any())
            {
                yield return enumerators.Select(e => e.Current);
                enumerators = enumerators.Where(e => e.MoveNext());
            }
        }

        /// <summary>
        /// An index outside the rows matches nothing, so every row is kept. Removing the only row
        /// leaves an empty list, and CreateRectangularArray then throws on arrays[0].
        /// </summary>
        public static T[,] RemoveRow<T>(T[,] array2d, int RowToRemove){
            var stringList = Enumerable.Range(0, array2d.GetLength(0))
                                            .Where(col => col != RowToRemove)
                                            .Select(i =>
                                            {
                                                var temp = new T[array2d.GetLength(1)];
                                                for (int ii = 0; ii < array2d.GetLength(1); ii++)
                                                {
                                                    temp[ii] = array2d[i, ii];
                                                }
                                                return temp;
                                            })
                                            .ToList();
            return CreateRectangularArray<T>(stringList);
        }
        /// <summary>
        /// A column index outside the width keeps every column; an array with no rows yields an
        /// empty list, and the rebuild throws the same way.
        /// </summary>
        public static T[,] RemoveColumn<T>(T[,] array2d, int ColToRemove)
        {
            var stringList = Enumerable.Range(0, array2d.GetLength(0))
                                            .Select(i =>
                                            {
                                                var temp = new List<T>();
                                                for (int ii = 0; ii < array2d.GetLength(1); ii++)
                                                {
                                                    if (ii != ColToRemove)
                                                        temp.Add(array2d[i, ii]);
                                                }
                                                return temp.ToArray();
                                            })
                                            .ToList();
            return CreateRectangularArray<T>(stringList);
        }

        private static T[,] CreateRectangularArray<T>(IList<T[]> arrays)
        {
            // Width comes from the first row, so any later row of a different length raises
            // ArgumentException.
            int minorLength = arrays[0].Length;
            T[,] ret = new T[arrays.Count, minorLength];
            for (int i = 0; i < arrays.Count; i++)
            {
                var array = arrays[i];
                if (array.Length != minorLength)
                {
                    throw new ArgumentException
                        ("All arrays must be the same length");
                }
                for (int j = 0; j < minorLength; j++)
                {
                    ret[i, j] = array[j];
                }
            }
            return ret;
        }


        /// <summary>
        /// Reads the array as bytes, most significant first: [0x12, 0x34] is reversed to [0x34,
        /// 0x12], giving 0x34 | (0x12 &lt;&lt; 8) = 0x1234. Elements are not masked to 8 bits, and
        /// C# masks an int shift count to 5 bits, so a fifth element is shifted by 0 and ORed into
        /// the low byte.
        /// </summary>
        static public int ArrayToInt(int[] inArray)
        {
            int outValue = 0;
            int bitCount = 0;
            // Reverses a copy, so the caller's array is left as it was.
            inArray = inArray.Reverse().ToArray();
            foreach (int eachValue in inArray)
            {
                outValue |= (eachValue << bitCount);
                bitCount += 8;
            }
            return outValue;
        }

        /// <summary>
        /// Returns the decimal digits, most significant first: 305 collects 5, 0, 3, which is
        /// reversed to [3, 0, 5]. Zero gives a single element holding 0, and a negative input gives
        /// negative digits, so -12 gives [-1, -2].
        /// </summary>
        static public int[] IntToIntArray(int n)
        {
            if (n == 0)
            {
                return new int[1];
            }
            List<int> listOut = new List<int>();
            for (; n != 0; n /= 10)
                listOut.Add(n % 10);
            int[] arrayValue = listOut.ToArray();
            Array.Reverse(arrayValue);
            return arrayValue;
        }

        public static byte[] StringToByteArray(string hex)
        {
            // The pattern only tests that the string starts with hex; the whole string is then
            // parsed in pieces of up to two characters between spaces, so "03 A3 1" gives 0x03,
            // 0xA3, 0x01. A character that is not hex makes Convert.ToByte throw.
            Match RegexValue = Regex.Match(hex, @"^([0-9a-fA-F]{1,2})(\s{0,10})([0-9a-fA-F]{1,2})(\s{0,10})");
            // The result is always 64 bytes, zero filled past the parsed bytes. More than 64
            // parsed bytes make Buffer.BlockCopy throw, and a string that fails the pattern, such
            // as a single hex character, returns all zeros.
            byte[] outArray = new byte[64];
            if (RegexValue.Success)
            {
                byte[] returnBytes = Regex.Matches(hex, @"\S{1,2}").Cast<Match>()
                     .Select(x => Convert.ToByte(x.Value, 16))
                     .ToArray();
                Buffer.BlockCopy(returnBytes, 0, outArray, 0, returnBytes.Length);
            }
            return outArray;
        }

        /// <summary>
        /// Limits may come in either order, and both ends count as inside: (5, 10, 0) and (5, 0,
        /// 10) both return true. Equal limits take the else branch and accept only that one value.
        /// </summary>
        public static bool NumberInRange(int inNumber, int Max_Limit, int Min_Limit)
        {
            if (Max_Limit > Min_Limit)
            {
                if ((inNumber > Max_Limit) || (inNumber < Min_Limit))
                    return false;
            }
            else {
                if ((inNumber > Min_Limit) || (inNumber < Max_Limit))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the conversion by runtime type name, so an unlisted type such as SByte or Decimal
        /// returns null, and a null argument throws at GetType.
        /// </summary>
        public static byte[] IntToByteArray(object intValue, bool IsLittleEndian)
        {
            byte[] intBytes = null;
            string Type = intValue.GetType().Name;
            switch (Type)
            {
                case "Boolean":
                    intBytes = BitConverter.GetBytes((Boolean)intValue);
                    break;
                case "Byte":
                    intBytes = new byte[1] { (byte)intValue };
                    break;
                case "UInt16":
                    intBytes = BitConverter.GetBytes((UInt16)intValue);
                    break;
                case "Char":
                    intBytes = BitConverter.GetBytes((Char)intValue);
                    break;
                case "Int16":
                    intBytes = BitConverter.GetBytes((Int16)intValue);
                    break;
                case "Single":
                    intBytes = BitConverter.GetBytes((Single)intValue);
                    break;
                case "Int32":
                    intBytes = BitConverter.GetBytes((Int32)intValue);
                    break;
                case "UInt32":
                    intBytes = BitConverter.GetBytes((UInt32)intValue);
                    break;
                case "Double":
                    intBytes = BitConverter.GetBytes((Double)intValue);
                    break;
                case "Int64":
                    intBytes = BitConverter.GetBytes((Int64)intValue);
                    break;
                case "UInt64":
                    intBytes = BitConverter.GetBytes((UInt64)intValue);
                    break;
                default:
                    intBytes = null;
                    break;
            }
            // BitConverter uses the host's byte order: on a little-endian host, Int32 0x01020304
            // gives 04 03 02 01, and passing false reverses it to 01 02 03 04.
            if (!IsLittleEndian && intBytes != null)
                Array.Reverse(intBytes);
            return intBytes;
        }



    }
}
