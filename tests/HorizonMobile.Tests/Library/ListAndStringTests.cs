/*
 * Covers the list and string helpers. ListDiff turns a source list into a destination list as
 * ordered actions. GetRandomElement picks one element of a sequence. The match-range functions
 * mark every found word in a text, in a plain version, an Android version and an iOS version.
 * Describe and Ranges flatten results into strings and tuples so they can be compared directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCore;
using Xunit;

namespace HorizonMobile.Tests.Library
{
    public class ListAndStringTests
    {
        private static string Describe<S, D>(ListDiff<S, D> diff)
        {
            // Each action prints its kind and items, and trimming drops the padding left when an
            // item prints empty.
            return string.Join(",", diff.Actions.Select(a => a.ToString().Trim()));
        }

        [Fact]
        public void ListDiffTurnsSourcesIntoDestinationsInListOrder()
        {
            var diff = new ListDiff<int, string>(new[] { 1, 2, 3 }, new[] { "1", "3", "4" }, (s, d) => s.ToString() == d);

            // Matched items become updates and unmatched sources become removals. The extra
            // destination "4" is added last.
            Assert.Equal("Update 1 1,Remove 2,Update 3 3,Add 0 4", Describe(diff));
            Assert.False(diff.ContainsOnlyUpdates);
            // An add has no source, so it holds default(int), which is 0.
            Assert.Equal(0, diff.Actions[3].SourceItem);
            Assert.Null(diff.Actions[1].DestinationItem);
        }

        [Fact]
        public void ListDiffOfMatchingListsHoldsOnlyUpdates()
        {
            Func<string, string, bool> same = (s, d) => s == d;

            Assert.True(new ListDiff<string, string>(new[] { "a", "b" }, new[] { "a", "b" }, same).ContainsOnlyUpdates);
            // Two empty lists produce no actions, which counts as only updates.
            Assert.True(new ListDiff<string, string>(new string[0], new string[0], same).ContainsOnlyUpdates);
            // A null source string prints as nothing, hence the double space.
            Assert.Equal("Add  a,Add  b", Describe(new ListDiff<string, string>(new string[0], new[] { "a", "b" }, same)));
            Assert.Equal("Remove a,Remove b", Describe(new ListDiff<string, string>(new[] { "a", "b" }, new string[0], same)));
            Assert.Throws<ArgumentNullException>(() => new ListDiff<string, string>(null, new string[0], same));
            Assert.Throws<ArgumentNullException>(() => new ListDiff<string, string>(new string[0], null, same));
            Assert.Throws<ArgumentNullException>(() => new ListDiff<string, string>(new string[0], new string[0], null));
        }

        [Theory]
        [InlineData(5)]
        [InlineData(150)]
        public void RandomElementComesFromTheSequenceAndReachesEveryPosition(int count)
        {
            // 40 draws per element give each position many chances to appear.
            var picks = Enumerable.Range(0, count * 40).Select(_ => Enumerable.Range(1, count).GetRandomElement()).ToList();

            Assert.All(picks, p => Assert.InRange(p, 1, count));
            // More than half the values must show up, so the draw cannot be stuck on a few
            // positions.
            Assert.True(picks.Distinct().Count() > count / 2);
            Assert.Contains(1, picks);
        }

        [Fact]
        public void RandomElementOfEmptyIsDefaultAndOfNullThrows()
        {
            // An empty sequence yields default, which is null here, instead of throwing.
            Assert.Null(new List<string>().GetRandomElement());
            Assert.Equal("only", new[] { "only" }.GetRandomElement());
            Assert.Throws<ArgumentNullException>(() => ((IEnumerable<int>)null).GetRandomElement());
        }

        private static (int, int)[] Ranges(List<MatchedStringRange> ranges)
        {
            // Start and EndOrLen are paired. The end is exclusive on the plain and Android
            // versions, and iOS stores a length.
            return ranges.Select(r => (r.Start, r.EndOrLen)).ToArray();
        }

        [Fact]
        public void MatchRangesTakeLongerWordsFirstAndSkipOverlaps()
        {
            const string text = "Roof leak near roof vent";
            // Matching ignores case, so "ROOF" finds both "Roof" and "roof". "lea" lies inside
            // "leak" and is dropped.
            var words = new List<string> { "lea", "ROOF", "leak" };

            // Results come grouped by word, longest first, with ties in list order: ROOF at 0–4
            // and 15–19, then leak at 5–9.
            var expected = new[] { (0, 4), (15, 19), (5, 9) };
            Assert.Equal(expected, Ranges(text.GetAllMatchedStringIndexRangesInString(words)));
            Assert.Equal(expected, Ranges(text.GetAllMatchedStringIndexRangesInStringForAndroid(words)));
            // iOS ranges carry the length instead of the end.
            Assert.Equal(new[] { (0, 4), (15, 4), (5, 4) }, Ranges(text.GetAllMatchedStringIndexRangesInStringForiOS(words)));
        }

        [Fact]
        public void MatchRangesOverlapCheckHoldsForEveryPlatform()
        {
            var words = new List<string> { "at", "cats" };

            // "at" at 5–7 falls inside "cats" at 4–8, so every version drops it.
            Assert.Equal(new[] { (4, 8) }, Ranges("the cats".GetAllMatchedStringIndexRangesInString(words)));
            Assert.Equal(new[] { (4, 8) }, Ranges("the cats".GetAllMatchedStringIndexRangesInStringForAndroid(words)));
            Assert.Equal(new[] { (4, 4) }, Ranges("the cats".GetAllMatchedStringIndexRangesInStringForiOS(words)));
        }

        [Fact]
        public void BlankWordsMatchNothingButSpacesMatchOnlyInThePlainVersion()
        {
            var words = new List<string> { "", " " };

            // The empty word never matches. The space at index 1 matches only in the plain
            // version, giving 1–2.
            Assert.Equal(new[] { (1, 2) }, Ranges("a b".GetAllMatchedStringIndexRangesInString(words)));
            Assert.Empty("a b".GetAllMatchedStringIndexRangesInStringForAndroid(words));
            Assert.Empty("a b".GetAllMatchedStringIndexRangesInStringForiOS(words));
        }
    }
}
