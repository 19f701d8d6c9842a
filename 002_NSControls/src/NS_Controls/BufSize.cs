/*
 * Shared buffer-length constants in bytes, each taken from its arithmetic, e.g. BufSize_1K is 2 *
 * 1024 = 2048 and BufSize_10M is 20971520.
 */
namespace NS_Controls
{
    public class BufSize
    {
        public BufSize()
        {

        }
        public static readonly int BufSize_32B = 64;
        public static readonly int BufSize_128B = 256;
        public static readonly int BufSize_512B = 1 * 1024;
        public static readonly int BufSize_1K = 2 * 1024;
        public static readonly int BufSize_10K = 2 * 10 * 1024;
        public static readonly int BufSize_50K = 100 * 1024;
        public static readonly int BufSize_1M = 2 * 1024 * 1024;
        public static readonly int BufSize_10M = 2 * 10 * 1024 * 1024;
    }
}
