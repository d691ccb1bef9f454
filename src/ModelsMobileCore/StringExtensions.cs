/*
 * Finds every case-insensitive occurrence of a list of words in a string and returns the
 * non-overlapping character ranges they cover. All three methods work the same way: words are
 * lowercased and tried longest first, each occurrence is checked against the ranges already kept
 * and dropped if it overlaps one, and the search resumes after the match. The iOS method stores a
 * length in EndOrLen instead of an end index, and the general method skips only empty words rather
 * than blank ones. Ranges come back in the order they were found, not sorted by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace ModelsMobileCore
{
    public static class StringExtensions
    {
        public static List<MatchedStringRange> GetAllMatchedStringIndexRangesInStringForAndroid(this string stringToSearch, List<string> wordsToMatch)
        {
            List<MatchedStringRange> rangeList = new List<MatchedStringRange>();
            // Sorting longest first lets a longer word claim its span before any shorter word
            // inside it. For "car" and "carpet" in "carpets", "carpet" gets 0-6 and the "car"
            // match at 0 is dropped.
            wordsToMatch = wordsToMatch.Select(z => z.ToLower()).OrderByDescending(s => s.Length).ToList();
            foreach (string word in wordsToMatch)
            {
                // Whitespace-only words are skipped along with empty ones; an empty word would
                // make IndexOf keep returning the same start index, so the loop would never end.
                if (word.Trim().Length > 0)
                {
                    int curIndex = stringToSearch.ToLower().IndexOf(word.ToLower());
                    while (curIndex >= 0)
                    {
                        MatchedStringRange newRange = new MatchedStringRange { Start = curIndex, EndOrLen = curIndex + word.Length };
                        bool hasOverlapWithExisting = false;
                        foreach (MatchedStringRange range in rangeList)
                        {
                            // The ranges are half-open [Start, EndOrLen), so they overlap when
                            // each starts before the other ends; touching ranges such as 0-3 and
                            // 3-5 are both kept.
                            if (range.Start < newRange.EndOrLen && newRange.Start < range.EndOrLen)
                            {
                                hasOverlapWithExisting = true;
                                break;
                            }
                        }
                        if (!hasOverlapWithExisting)
                            rangeList.Add(newRange);
                        // Searching on from the end of this match means occurrences of the same
                        // word that overlap each other are not found. This search runs whether or
                        // not the match was kept.
                        curIndex = stringToSearch.ToLower().IndexOf(word, (newRange.EndOrLen));
                    }
                }
            }
            return rangeList;
        }

        public static List<MatchedStringRange> GetAllMatchedStringIndexRangesInStringForiOS(this string stringToSearch, List<string> wordsToMatch)
        {
            List<MatchedStringRange> rangeList = new List<MatchedStringRange>();
            wordsToMatch = wordsToMatch.Select(z => z.ToLower()).OrderByDescending(s => s.Length).ToList();
            foreach (string word in wordsToMatch)
            {
                    if (word.Trim().Length > 0)
                    {
                    int curIndex = stringToSearch.ToLower().IndexOf(word.ToLower());
                        while (curIndex >= 0)
                        {
                            MatchedStringRange newRange = new MatchedStringRange { Start = curIndex, EndOrLen = curIndex + word.Length };
                            bool hasOverlapWithExisting = false;
                            foreach (MatchedStringRange range in rangeList)
                            {
                                // Stored ranges hold a length in EndOrLen, so their end is Start +
                                // EndOrLen, while newRange still holds an end index.
                                if (range.Start < newRange.EndOrLen && newRange.Start < range.Start + range.EndOrLen)
                                {
                                    hasOverlapWithExisting = true;
                                    break;
                                }
                            }
                        // This has to run before EndOrLen is overwritten with the length below,
                        // because the next search starts at the match's end.
                        curIndex = stringToSearch.ToLower().IndexOf(word, (newRange.EndOrLen));
                        if (!hasOverlapWithExisting)
                            {
                                // A match of "cat" at index 4 is stored as Start 4, EndOrLen 3.
                                newRange.EndOrLen = word.Length;
                                rangeList.Add(newRange);
                            }
                        
                        }
                    }
            }
            return rangeList;
        }

        public static List<MatchedStringRange> GetAllMatchedStringIndexRangesInString(this string stringToSearch, List<string> wordsToMatch)
        {
            List<MatchedStringRange> rangeList = new List<MatchedStringRange>();
            wordsToMatch = wordsToMatch.Select(z => z.ToLower()).OrderByDescending(s => s.Length).ToList();
            foreach (string word in wordsToMatch)
            {
                // Only empty words are skipped here, so a whitespace-only word such as " " is
                // still searched for.
                if (word.Length == 0)
                    continue;
                int curIndex = stringToSearch.ToLower().IndexOf(word.ToLower());
                while (curIndex >= 0)
                {
                    MatchedStringRange newRange = new MatchedStringRange { Start = curIndex, EndOrLen = curIndex +  word.Length};
                    bool hasOverlapWithExisting = false;
                    foreach (MatchedStringRange range in rangeList)
                    {
                        if (range.Start < newRange.EndOrLen && newRange.Start < range.EndOrLen)
                        {
                            hasOverlapWithExisting = true;
                            break;
                        }
                    }
                    if(!hasOverlapWithExisting)
                        rangeList.Add(newRange);
                    curIndex = stringToSearch.ToLower().IndexOf(word,  (newRange.EndOrLen));
                }
            }
            return rangeList;
        }
    }

    /// <summary>
    /// Start is a character index into the searched string. EndOrLen is an exclusive end index from
    /// the Android and general methods and a length from the iOS method.
    /// </summary>
    public class MatchedStringRange
    {
        public int Start { get; set; }
        public int EndOrLen { get; set; }
    }
}
