/*
 * Computes an edit script that turns one list into another using a longest-common-subsequence
 * table. A caller-supplied predicate decides whether a source item and a destination item match.
 * The constructor fills the table, and GenDiff walks it back from the end, emitting Update for
 * matched pairs, Add for destination-only items and Remove for source-only items, in front-to-back
 * order. Source and destination may be different types, so matching uses the predicate rather than
 * equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ModelsMobileCore
{
    /// <summary>
    /// One step of a diff. For Add, SourceItem is default(S); for Remove, DestinationItem is
    /// default(D).
    /// </summary>
    public class ListDiffAction<S, D>
    {
        public ListDiffActionType ActionType;
        public S SourceItem;
        public D DestinationItem;

        public ListDiffAction(ListDiffActionType type, S source, D dest)
        {
            ActionType = type;
            SourceItem = source;
            DestinationItem = dest;
        }

        public override string ToString()
        {
            return $"{ActionType} {SourceItem} {DestinationItem}";
        }
    }

    public class ListDiff<S, D>
    {
        public List<ListDiffAction<S, D>> Actions { get; private set; }
        public bool ContainsOnlyUpdates { get; private set; }

        public ListDiff(IEnumerable<S> sources, IEnumerable<D> destinations, Func<S, D, bool> match)
        {
            if (sources == null) throw new ArgumentNullException("sources");
            if (destinations == null) throw new ArgumentNullException("destinations");
            if (match == null) throw new ArgumentNullException("match");

            // Copying into lists enumerates each input once and gives indexed access for both the
            // table fill and the backtrack.
            var x = new List<S>(sources);
            var y = new List<D>(destinations);
            Actions = new List<ListDiffAction<S, D>>();

            var n = x.Count;
            var m = y.Count;

            // c[i, j] holds the LCS length of the first i sources and the first j destinations.
            // Row 0 and column 0 stay zero as the base case, and the table takes (n+1)*(m+1) ints.
            var c = new int[n + 1, m + 1];

            int i;
            int j;

            // build the lcs matrix
            for (i = 1; i <= n; i++)
            {
                for (j = 1; j <= m; j++)
                {
                    if (match(x[i - 1], y[j - 1]))
                    {
                        c[i, j] = c[i - 1, j - 1] + 1;
                    }
                    else
                    {
                        c[i, j] = Math.Max(c[i, j - 1], c[i - 1, j]);
                    }
                }
            }

            // generate the diffs
            ContainsOnlyUpdates = true;
            // ContainsOnlyUpdates starts true and is cleared by any Add or Remove, so two empty
            // inputs or fully matching inputs leave it true. Example with an equality match,
            // sources A,B,C and destinations A,C,D: the walk yields Update A, Remove B, Update C,
            // Add D.
            GenDiff(c, x, y, n, m, match);
        }

        /// <summary>
        /// Each branch recurses before appending, so actions come out in list order even though the
        /// walk starts at the end; recursion depth can reach n+m. When skipping a destination or a
        /// source scores equally, Add is chosen. The walk stops once both i and j are zero.
        /// </summary>
        private void GenDiff(int[,] c, List<S> x, List<D> y, int i, int j, Func<S, D, bool> match)
        {
            if (i > 0 && j > 0 && match(x[i - 1], y[j - 1]))
            {
                GenDiff(c, x, y, i - 1, j - 1, match);
                Actions.Add(new ListDiffAction<S, D>(ListDiffActionType.Update, x[i - 1], y[j - 1]));
            }
            else if (j > 0 && (i == 0 || c[i, j - 1] >= c[i - 1, j]))
            {
                GenDiff(c, x, y, i, j - 1, match);
                ContainsOnlyUpdates = false;
                Actions.Add(new ListDiffAction<S, D>(ListDiffActionType.Add, default(S), y[j - 1]));
            }
            else if (i > 0 && (j == 0 || c[i, j - 1] < c[i - 1, j]))
            {
                GenDiff(c, x, y, i - 1, j, match);
                ContainsOnlyUpdates = false;
                Actions.Add(new ListDiffAction<S, D>(ListDiffActionType.Remove, x[i - 1], default(D)));
            }
        }
    }
}
