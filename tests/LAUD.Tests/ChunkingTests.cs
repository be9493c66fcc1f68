/*
 * Chunking reads a string from offset 0: Get(0) returns an empty string, and each Get('|') returns
 * the text up to the next separator and moves past it.
 */
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace LAUD.Tests
{
    public class ChunkingTests
    {
        [Fact]
        public void GetBySeparatorYieldsTheTextBetweenSeparators()
        {
            var chunk = new Chunking("K1|12.5|K2|abc|", 0);
            Assert.Equal("", chunk.Get(0));
            var tokens = new System.Collections.Generic.List<string>();
            // Remaining reaches zero right after "abc|", so the trailing separator is used up with
            // its token and no empty fifth token appears.
            while (chunk.Remaining > 0)
                tokens.Add(chunk.Get('|'));
            Assert.Equal(new[] { "K1", "12.5", "K2", "abc" }, tokens);
        }
    }
}
