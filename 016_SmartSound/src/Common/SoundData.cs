/*
 * One sample: a 64-bit identifier with its raw and filtered values.
 */
using System;

namespace SmartSound.Common
{
    public struct SoundData
    {
        public UInt64 id;
        public Int32  rawValue;
        public Int32  filteredValue;
    };
}
