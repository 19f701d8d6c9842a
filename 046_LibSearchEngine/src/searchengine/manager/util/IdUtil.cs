/*
 * Maps a numeric id to a shard index in the range from 0 to numberOfPrimaryShards - 1 by taking
 * the absolute remainder. Example: -7 with 3 shards gives 1. GetMD5WithString parses the input as
 * a decimal long and does not hash it.
 */
using Lucene.Net.Analysis.TokenAttributes;
using System;

namespace LibSearchEngine.searchengine.manager.util
{
    class IdUtil
    {
        public static long shardId(long hash, long numberOfPrimaryShards)
        {
            return Math.Abs(hash % numberOfPrimaryShards);
        }
        public static int GetMD5WithString(string input,int shardNum)
        {
            return (int)shardId(long.Parse(input), shardNum);
        }

    }
}
