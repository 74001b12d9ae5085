/*
 * Checks engine-free helpers: the Adler-32 checksum with chaining over chunks, FastHash, currency
 * conversion, weighted random draws and string escapes. The assembly attribute below turns off
 * parallel test runs for the whole assembly, which keeps the engine tests that share the static
 * engine host from running at once.
 */
using System.Linq;
using System.Text;
using TordeRel;
using TordeRel.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class FrameworkRulesTests
	{
		[Fact]
		public void Adler32MatchesTheKnownSumAndChainsOverChunks()
		{
			var bytes = Encoding.ASCII.GetBytes("Wikipedia");
			Assert.Equal(0x11E60398u, Adler32.ComputeChecksum(bytes));
			var first = Adler32.ComputeChecksum(Encoding.ASCII.GetBytes("Wiki"));
			// Passing the first chunk's sum as the start value continues it, so the two chunks
			// give the whole string's sum.
			Assert.Equal(0x11E60398u, Adler32.ComputeChecksum(Encoding.ASCII.GetBytes("pedia"), first));
		}

		[Fact]
		public void FastHashTellsOneChangedByteApart()
		{
			var a = new byte[] { 1, 2, 3, 4 };
			Assert.Equal(FastHash.ComputeHash(a), FastHash.ComputeHash((byte[])a.Clone()));
			Assert.NotEqual(FastHash.ComputeHash(a), FastHash.ComputeHash(1, 2, 3, 5));
		}

		[Fact]
		public void CurrencyConverterGoesThroughDollarsAndGivesZeroForUnknownCodes()
		{
			// Codes match regardless of case, and an unknown code on either side gives 0.
			Assert.Equal(1.274, CurrencyConverter.Convert(1, "eur", "USD"), 6);
			Assert.Equal(0, CurrencyConverter.Convert(5, "EUR", "XXX"));
			Assert.Equal(0, CurrencyConverter.Convert(5, "XXX", "USD"));
		}

		[Fact]
		public void ProbabilityListDrawsEachElementOnceAndSkipsZeroWeights()
		{
			var list = new ProbabilityList<string>();
			list.Add("a", 1);
			list.Add("b", 2);
			list.Add("never", 0);
			var drawn = list.GetRandomElements(2);
			Assert.Equal(new[] { "a", "b" }, new[] { drawn[0], drawn[1] }.OrderBy(s => s));
			// Asking for more elements than the list can supply returns null.
			Assert.Null(list.GetRandomElements(4));
			for (int i = 0; i < 50; i++)
				Assert.NotEqual("never", list.GetRandomElement());
		}

		[Fact]
		public void StringHelperUnescapesKnownSequencesAndKeepsUnknownOnes()
		{
			Assert.Equal("a\nb\t\"c\\", "a\\nb\\t\\\"c\\\\".Unescape());
			Assert.Equal("x\\qy", "x\\qy".Unescape());
			Assert.True("file.txt".EndsWithFast(".txt"));
			Assert.False("file.txt".StartsWithFast("file.txt.bak"));
		}
	}
}
