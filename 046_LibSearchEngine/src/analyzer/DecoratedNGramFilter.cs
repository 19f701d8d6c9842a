/*
 * Turns each incoming token into its substrings of headGram to tailGram code points, starting at
 * each position in turn. For each start position it emits grams of growing length, then moves one
 * position on. The first gram from a start position carries the token's position increment, or 1
 * for later start positions, and longer grams from the same start get 0 so they stack. Every gram
 * keeps the whole source token's offsets. The input is wrapped in a CodepointCountFilter so that
 * empty tokens are dropped before they reach this filter.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;
using System;

namespace LibSearchEngine.analyzer
{
    public sealed class DecoratedNGramFilter : TokenFilter
    {
        /// <summary>
        /// 前置ngram长度
        /// </summary>
        public const int HEAD_NGRAM_SIZE = 1;

        /// <summary>
        /// 后置ngram长度
        /// </summary>
        public const int TAIL_NGRAM_SIZE = 2;

        private int headGram;
        private int tailGram;
        private char[] presentTermBuffer;
        private int presentTermLength;
        private int presentCodePointCount;
        private int presentGramSize;
        private int presentPos;
        private int presentPosInc;
        private int presentPosLen;
        private int tokenHead;
        private int tokenTail;
        private bool IsIllegalOffsets;

        private int presentPosStep = 1;

        private readonly LuceneVersion version;
        private readonly CharacterUtils charUtils;
        private readonly ICharTermAttribute termProperty;
        private readonly IPositionIncrementAttribute positionIncrementAtt;
        private readonly IPositionLengthAttribute positionLenAtt;
        private readonly IOffsetAttribute offsetProperty;

        /// <param name="version"> Lucene version to enable correct position increments. See <see cref="DecoratedNGramFilter"/> for details.</param>
        public DecoratedNGramFilter(LuceneVersion version, TokenStream input, int headGram, int tailGram)
           : base(new CodepointCountFilter(version, input, DecoratedNGramFilter.HEAD_NGRAM_SIZE, int.MaxValue))
        {
            this.version = version;
            // From Lucene 4.4 on, code points are counted with the version's own rules; older
            // versions use the Java 4 behaviour.
            this.charUtils = version.OnOrAfter(LuceneVersion.LUCENE_44) ? CharacterUtils.GetInstance(version) : CharacterUtils.GetJava4Instance(version);
            if (headGram < 1)
            {
                throw new ArgumentOutOfRangeException("headGram", "headGram must be greater than zero");
            }
            if (headGram > tailGram)
            {
                throw new ArgumentException("headGram must not be greater than tailGram");
            }
            this.headGram = headGram;
            this.tailGram = tailGram;

            // For versions before 4.4, the position attributes are private objects that are not
            // added to the stream, so anything written to them is not seen by consumers.
            if (version.OnOrAfter(LuceneVersion.LUCENE_44))
            {
                this.positionIncrementAtt = AddAttribute<IPositionIncrementAttribute>();
                this.positionLenAtt = AddAttribute<IPositionLengthAttribute>();
            }
            else
            {
                this.positionIncrementAtt = new PositionIncrementAttributer();
                this.positionLenAtt = new PositionLengthAttributer();
            }
            this.termProperty = AddAttribute<ICharTermAttribute>();
            this.offsetProperty = AddAttribute<IOffsetAttribute>();
        }

        /// <param name="version"> Lucene version to enable correct position increments. See <see cref="DecoratedNGramFilter"/> for details.</param>
        public DecoratedNGramFilter(LuceneVersion version, TokenStream input) : this(version, input, DecoratedNGramFilter.HEAD_NGRAM_SIZE, DecoratedNGramFilter.TAIL_NGRAM_SIZE)
        {
        }

        /// <summary>
        /// Advances to the next n-gram; returns false at the end of the stream.
        /// </summary>
        public sealed override bool IncrementToken()
        {
            while (true)
            {
                if (this.presentTermBuffer == null)
                {
                    if (!m_input.IncrementToken())
                    {
                        return false;
                    }
                    // The buffer is cloned because termProperty is overwritten by every gram that
                    // is emitted, while later grams still have to be cut from the original token.
                    this.presentTermBuffer = (char[])termProperty.Buffer.Clone();
                    this.presentTermLength = termProperty.Length;
                    this.presentCodePointCount = charUtils.CodePointCount(termProperty);

                    // This compares headGram with the token's char length. A token shorter than
                    // headGram therefore starts with a gram of its own length, so it is still
                    // emitted whole. Example: with headGram 2, the token "a" yields "a".
                    if (headGram >= presentTermLength)
                    {
                        this.presentGramSize = presentTermLength;
                    }
                    else
                    {
                        this.presentGramSize = headGram;
                        this.presentPosStep = 1;
                    }

                    this.presentPos = 0;
                    this.presentPosInc = positionIncrementAtt.PositionIncrement;
                    this.presentPosLen = positionLenAtt.PositionLength;

                    this.tokenHead = offsetProperty.StartOffset;
                    this.tokenTail = offsetProperty.EndOffset;

                    IsIllegalOffsets = !(tokenHead + presentTermLength == tokenTail);
                }

                //CF:  ngram length > tailGram || presentPos + ngram length > presentCodePointCount
                if (this.presentGramSize > tailGram || this.presentPos + this.presentGramSize > this.presentCodePointCount)
                {
                    this.presentPos += this.presentPosStep;
                    this.presentGramSize = headGram;
                    this.presentPosInc++;   //位置增量加一
                }

                if (this.presentPos + this.presentGramSize <= this.presentCodePointCount)
                {
                    ClearAttributes();  //置空writer持有的属性
                    // L and R convert code point positions into char indexes, so surrogate pairs
                    // are never split.
                    int L = this.charUtils.OffsetByCodePoints(presentTermBuffer, 0, presentTermLength, 0, presentPos);
                    int R = this.charUtils.OffsetByCodePoints(presentTermBuffer, 0, presentTermLength, L, presentGramSize);
                    this.termProperty.CopyBuffer(presentTermBuffer, L, (R - L));
                    this.positionIncrementAtt.PositionIncrement = presentPosInc;
                    // It is reset after the first gram so that the following grams from the same
                    // start position stack at that position.
                    this.presentPosInc = 0;
                    this.positionLenAtt.PositionLength = presentPosLen;
                    // Every gram gets the offsets of the whole source token, not the offsets of
                    // its own slice.
                    this.offsetProperty.SetOffset(tokenHead, tokenTail);
                    this.presentGramSize++;
                    return true;
                }

                if (this.presentPos + this.presentGramSize - this.presentCodePointCount < this.presentPosStep)
                {
                    ClearAttributes();
                    int L = this.charUtils.OffsetByCodePoints(presentTermBuffer, 0, presentTermLength, 0, presentPos);
                    int R = this.charUtils.OffsetByCodePoints(presentTermBuffer, 0, presentTermLength, L, (presentPosStep - (presentPos + presentGramSize - presentCodePointCount)));
                    this.termProperty.CopyBuffer(presentTermBuffer, L, (R - L));
                    this.positionIncrementAtt.PositionIncrement = presentPosInc;
                    this.presentPosInc = 0;
                    this.positionLenAtt.PositionLength = presentPosLen;
                    this.offsetProperty.SetOffset(tokenHead, tokenTail);
                    this.presentGramSize++;
                    return true;
                }

                // When no gram fits from the current start position, the token is used up and the
                // loop pulls the next input token.
                this.presentTermBuffer = null;

            }
        }

        /// <summary>
        /// Dropping the saved buffer stops a reused filter from continuing a token left over from
        /// the previous stream.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.presentTermBuffer = null;
        }

        //BWC
        private sealed class PositionIncrementAttributer : PositionIncrementAttribute
        {
            /// <summary>
            /// Always reads as 0 and ignores writes.
            /// </summary>
            public override int PositionIncrement
            {
                get
                {
                    return 0;
                }
                set
                {
                }
            }
        }

        //BWC
        private sealed class PositionLengthAttributer : PositionLengthAttribute
        {
            /// <summary>
            /// Always reads as 0 and ignores writes.
            /// </summary>
            public override int PositionLength
            {
                get
                {
                    return 0;
                }
                set
                {
                }
            }
        }
    }
}
