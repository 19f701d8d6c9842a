/*
 * Splits text into tokens by Unicode category and lower-cases cased letters. A run of upper- and
 * lower-case letters forms one token, and so does a run of decimal digits or a run of characters
 * in the same category as the first OtherLetter. Any other character, including spaces and
 * punctuation, becomes a one-character token. Input is read in 1024-char chunks, and every run is
 * capped at 255 chars. Example: "Hello世界42!" yields "hello", "世界", "42" and "!", with offsets 0–5,
 * 5–7, 7–9 and 9–10.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Util;
using System;

namespace LibSearchEngine.analyzer
{
    public sealed class DistinctTypeTokenizer : Tokenizer
    {
        /// <summary>
        /// Counts the characters taken from the reader so far; tokens use it for their start
        /// offsets, and End uses it for the final offset.
        /// </summary>
        private int offset;
        /// <summary>
        /// These are the read position within ioBuff and the number of chars that the last Read put
        /// there.
        /// </summary>
        private int indexOfBuffer;
        private int lenOfData;

        private const int MAX_LEN = 255;
        private const int BUFFER_SIZE = 1024;
        /// <summary>
        /// Collects the current token in lower case; its fixed size is why each run stops at
        /// MAX_LEN chars.
        /// </summary>
        private char[] buff = new char[MAX_LEN];
        private char[] ioBuff = new char[BUFFER_SIZE + 1];

        private int len;
        private int head;

        private ICharTermAttribute termProperty;
        private IOffsetAttribute offSetProperty;

        public DistinctTypeTokenizer(System.IO.TextReader @in)
            : base(@in)
        {
            init();
        }

        public DistinctTypeTokenizer(AttributeSource.AttributeFactory factory, System.IO.TextReader @in)
            : base(factory, @in)
        {
            init();
        }

        private void init()
        {
            termProperty = AddAttribute<ICharTermAttribute>();
            offSetProperty = AddAttribute<IOffsetAttribute>();
        }

        /// <summary>
        /// offset has already been advanced past c, so offset - 1 is the index of the token's first
        /// character.
        /// </summary>
        private void PushBack(char c)
        {
            if (len == 0)
            {
                head = offset - 1;
            }
            buff[len++] = char.ToLowerInvariant(c);
        }

        /// <summary>
        /// Refills the chunk when it is used up. At the end of input it returns OtherNotAssigned,
        /// which matches no category that continues a run, so the current run ends.
        /// </summary>
        private System.Globalization.UnicodeCategory PeekCategory()
        {
            if (indexOfBuffer >= lenOfData)
            {
                lenOfData = m_input.Read(ioBuff, 0, BUFFER_SIZE);
                indexOfBuffer = 0;
                if (lenOfData <= 0)
                {
                    return System.Globalization.UnicodeCategory.OtherNotAssigned;
                }
            }
            return System.Globalization.CharUnicodeInfo.GetUnicodeCategory(ioBuff[indexOfBuffer]);
        }

        /// <summary>
        /// A length of zero means nothing was read, and the false result signals the end of the
        /// stream.
        /// </summary>
        private bool FlushAll()
        {
            if (len > 0)
            {
                termProperty.CopyBuffer(buff, 0, len);
                // CorrectOffset maps positions back through any char filters, so offsets point
                // into the original text.
                offSetProperty.SetOffset(CorrectOffset(head), CorrectOffset(head + len));
                for (int i = 0; i < MAX_LEN; i++)
                {
                    buff[i] = '\0';
                }
                return true;
            }
            return false;
        }

        public override bool IncrementToken()
        {
            ClearAttributes();
            len = 0;
            head = offset;
            char c;

            while (true)
            {
                // offset is advanced before each read and undone below when the reader is
                // exhausted, so it counts only chars that were actually consumed.
                offset++;
                if (indexOfBuffer >= lenOfData)
                {
                    lenOfData = m_input.Read(ioBuff, 0, BUFFER_SIZE);
                    indexOfBuffer = 0;
                }
                if (lenOfData <= 0)
                {
                    offset--;
                    return FlushAll();
                }
                else
                {
                    c = ioBuff[indexOfBuffer++];
                }
                switch (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c))
                {
                    case System.Globalization.UnicodeCategory.UppercaseLetter:
                    case System.Globalization.UnicodeCategory.LowercaseLetter:
                        {
                            PushBack(c);
                            // Look ahead one character; a run of letters ends as soon as the next
                            // character is not a cased letter. At a chunk boundary the next chunk
                            // is read first.
                            System.Globalization.UnicodeCategory next = PeekCategory();
                            if (System.Globalization.UnicodeCategory.LowercaseLetter != next
                                && System.Globalization.UnicodeCategory.UppercaseLetter != next)
                            {
                                return FlushAll();
                            }
                            if (len == MAX_LEN)
                            {
                                return FlushAll();
                            }
                            else
                            {
                                continue;
                            }
                        }
                    case System.Globalization.UnicodeCategory.OtherLetter:
                        {
                            // A full run is ended by stepping back one char, so that the char that
                            // did not fit starts the next token instead of being lost.
                            if (len < MAX_LEN)
                            {
                                PushBack(c);
                                // The run continues only while the next char is in the same
                                // category as this one.
                                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == PeekCategory())
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                indexOfBuffer--;
                                offset--;
                            }
                            return FlushAll();
                        }
                    case System.Globalization.UnicodeCategory.DecimalDigitNumber:
                        {
                            PushBack(c);
                            // Only decimal digits continue a number, so "3.14" yields "3", ".",
                            // and "14".
                            if (System.Globalization.UnicodeCategory.DecimalDigitNumber != PeekCategory())
                            {
                                return FlushAll();
                            }
                            if (len == MAX_LEN)
                            {
                                return FlushAll();
                            }
                            else
                            {
                                continue;
                            }
                        }
                    default:
                        {
                            PushBack(c);
                            return FlushAll();
                        }
                }
            }
        }

        public sealed override void End()
        {
            base.End();

            // set final offset
            int finalOffset = CorrectOffset(offset);
            this.offSetProperty.SetOffset(finalOffset, finalOffset);
        }

        public override void Reset()
        {
            base.Reset();
            // Chunk and offset state are cleared so that a reused tokenizer starts fresh on its
            // new reader; len and head are reset on every IncrementToken.
            offset = indexOfBuffer = lenOfData = 0;
        }

    }
}
