using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sii.Utilities
{
    /// <summary>
    /// One edit of a list: IndexAdjusted is the index in the list as already changed by the edits
    /// before it; IndexOfSecondArray is the index of the added item in the wanted array.
    /// </summary>
    internal class EditAction
    {
        public ChangeType ChangeType { get; set; }
        public int IndexAdjusted { get; set; }
        public int IndexOfSecondArray { get; set; }

        public override string ToString()
        {
            return ChangeType + " at " + IndexAdjusted + (ChangeType == ChangeType.Add ? " (wanted " + IndexOfSecondArray + ")" : string.Empty);
        }
    }

    /// <summary>
    /// The shortest insert/delete script that turns a list into a wanted one (Hirschberg's
    /// divide-and-conquer longest common subsequence, in linear space).
    /// </summary>
    internal static class Hirschberg<T>
    {
        /// <summary>
        /// Edits, in order, that turn current[start..] into wanted; items before start stay. Applied
        /// one after the other, the indexes fit.
        /// </summary>
        internal static List<EditAction> Compare(T[] current, int start, T[] wanted, Func<T, T, bool> equals)
        {
            var edits = new List<EditAction>();
            Diff(current, start, current.Length, wanted, 0, wanted.Length, equals, edits);

            // Diff gives indexes of the unchanged list; each add shifts later items up, each delete down.
            var offset = 0;
            foreach (var edit in edits)
            {
                edit.IndexAdjusted += offset;
                offset += edit.ChangeType == ChangeType.Add ? 1 : -1;
            }

            return edits;
        }

        /// <summary>Adds come before the delete at the same index, so an add's index is that of the item it goes in front of.</summary>
        private static void Diff(T[] a, int aLow, int aHigh, T[] b, int bLow, int bHigh, Func<T, T, bool> equals, List<EditAction> edits)
        {
            if (aLow == aHigh)
            {
                for (var j = bLow; j < bHigh; j++)
                {
                    edits.Add(new EditAction { ChangeType = ChangeType.Add, IndexAdjusted = aLow, IndexOfSecondArray = j });
                }
            }
            else if (bLow == bHigh)
            {
                for (var i = aLow; i < aHigh; i++)
                {
                    edits.Add(new EditAction { ChangeType = ChangeType.Del, IndexAdjusted = i });
                }
            }
            else if (aHigh - aLow == 1)
            {
                var match = -1;
                for (var j = bLow; j < bHigh && match < 0; j++)
                {
                    if (equals(a[aLow], b[j]))
                    {
                        match = j;
                    }
                }

                if (match < 0)
                {
                    Diff(a, aLow, aLow, b, bLow, bHigh, equals, edits);
                    edits.Add(new EditAction { ChangeType = ChangeType.Del, IndexAdjusted = aLow });
                }
                else
                {
                    Diff(a, aLow, aLow, b, bLow, match, equals, edits);
                    Diff(a, aHigh, aHigh, b, match + 1, bHigh, equals, edits);
                }
            }
            else
            {
                var middle = (aLow + aHigh) / 2;
                var forward = LcsLengths(a, aLow, middle, b, bLow, bHigh, equals, false);
                var backward = LcsLengths(a, middle, aHigh, b, bLow, bHigh, equals, true);
                var split = bLow;
                var best = -1;
                for (var k = 0; k <= bHigh - bLow; k++)
                {
                    var length = forward[k] + backward[bHigh - bLow - k];
                    if (length > best)
                    {
                        best = length;
                        split = bLow + k;
                    }
                }

                Diff(a, aLow, middle, b, bLow, split, equals, edits);
                Diff(a, middle, aHigh, b, split, bHigh, equals, edits);
            }
        }

        /// <summary>
        /// Lengths of the longest common subsequence of a[aLow..aHigh] with each prefix of
        /// b[bLow..bHigh] (element k: the first k items), or with each suffix when reversed
        /// (element k: the last k items).
        /// </summary>
        private static int[] LcsLengths(T[] a, int aLow, int aHigh, T[] b, int bLow, int bHigh, Func<T, T, bool> equals, bool reversed)
        {
            var n = bHigh - bLow;
            var previous = new int[n + 1];
            var row = new int[n + 1];
            for (var x = 0; x < aHigh - aLow; x++)
            {
                var ai = reversed ? a[aHigh - 1 - x] : a[aLow + x];
                for (var k = 1; k <= n; k++)
                {
                    var bj = reversed ? b[bHigh - k] : b[bLow + k - 1];
                    row[k] = equals(ai, bj) ? previous[k - 1] + 1 : Math.Max(previous[k], row[k - 1]);
                }

                var swap = previous;
                previous = row;
                row = swap;
            }

            return previous;
        }
    }
}
