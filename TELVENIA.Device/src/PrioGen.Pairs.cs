using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;

namespace TELVENIA.Device
{
    /// <summary>
    /// The priority slots of the radio network: the ids of one group (the children of a parent,
    /// or the repeaters of one level) are split in halves until every id has a slot of its own,
    /// and collectIDs numbers the slots.
    /// </summary>
    public static partial class PrioGen
    {
        /// <summary>
        /// Splits every group in two: the first group takes the first half of each id list (the
        /// larger half when the count is odd), the second the rest. [[[a,b,c]]] gives
        /// [[[a,b]], [[c]]].
        /// </summary>
        public static FSharpList<FSharpList<FSharpList<T>>> splitNRebalanceNode<T>(FSharpList<FSharpList<FSharpList<T>>> liste)
        {
            var groups = new List<FSharpList<FSharpList<T>>>();
            foreach (FSharpList<FSharpList<T>> group in liste)
            {
                var first = new List<FSharpList<T>>();
                var second = new List<FSharpList<T>>();
                foreach (FSharpList<T> ids in group)
                {
                    int half = (ids.Length + 1) / 2;
                    first.Add(ListModule.Take(half, ids));
                    second.Add(ListModule.Skip(half, ids));
                }
                groups.Add(ListModule.OfSeq(first));
                groups.Add(ListModule.OfSeq(second));
            }
            return ListModule.OfSeq(groups);
        }

        /// <summary>
        /// Gives each id of each group its slot, counted from 0 within the group. Ids of different
        /// groups may share a slot. For example [[5, 7, 9]] gives 5→0, 7→1, 9→2.
        /// </summary>
        public static Dictionary<uint, byte> createIDPairs(uint[][] idLists)
        {
            var pairs = new Dictionary<uint, byte>();
            foreach (uint[] ids in idLists)
            {
                if (ids.Length == 0)
                    continue;
                int levels = 1;
                while ((1 << levels) < ids.Length)
                    levels++;
                var node = ListModule.OfArray(new[] { ListModule.OfArray(new[] { ListModule.OfArray(ids) }) });
                foreach (Tuple<uint, byte> pair in collectIDs(computeLevel(node, levels), 0))
                    pairs[pair.Item1] = pair.Item2;
            }
            return pairs;
        }
    }
}
