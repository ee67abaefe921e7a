/*
 * Pairs items from nested F# lists with the level they were found at, and repeatedly applies
 * splitNRebalanceNode to a nested list. collectIDs walks the outer list once, counting levels in a
 * byte that starts at the caller's value and goes up by one per element. For each level it uses
 * collectIDsRepeater to take the single item from the first non-empty inner list. computeLevel is
 * independent of the other two methods.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;

namespace TELVENIA.Device
{
    public static partial class PrioGen
    {
        /// <summary>
        /// Returns a one-item list holding the only element of the first non-empty inner list, or
        /// an empty list when every inner list is empty; throws if that first non-empty list has
        /// two or more elements.
        /// </summary>
        public static FSharpList<T> collectIDsRepeater<T>(FSharpList<FSharpList<T>> liste)
        {
            while (true)
            {
                // In F# lists a null TailOrNull marks the empty list, so this ends the search.
                if (liste.TailOrNull == null)
                {
                    return FSharpList<T>.Empty;
                }

                FSharpList<FSharpList<T>> list = liste;
                if (list.HeadOrDefault.TailOrNull != null)
                {
                    FSharpList<T> head = list.HeadOrDefault;
                    // Only a list of exactly one element is accepted.
                    if (head.TailOrNull.TailOrNull == null)
                    {
                        T headD = head.HeadOrDefault;
                        return FSharpList<T>.Cons(headD, FSharpList<T>.Empty);
                    }
                    else
                    {
                        throw new Exception("Unexpected pattern matched");
                    }
                }
                else
                {
                    // Empty inner lists are skipped without effect.
                    FSharpList<FSharpList<T>> tail = list.TailOrNull;
                    liste = tail;
                }
            }
        }
        /// <summary>
        /// Example with value 0 and elements [[[]]]; [[[a]]]; []; [[[]; [b]]]: levels 0 and 2 yield
        /// nothing, so the result is [(a,1); (b,3)].
        /// </summary>
        public static FSharpList<Tuple<T, byte>> collectIDs<T>(FSharpList<FSharpList<FSharpList<T>>> liste, byte value)
        {
            while (true)
            {
                if (liste.TailOrNull == null)
                {
                    return FSharpList<Tuple<T, byte>>.Empty;
                }

                FSharpList<FSharpList<FSharpList<T>>> list = liste;
                if (list.HeadOrDefault.TailOrNull == null)
                {
                    FSharpList<FSharpList<FSharpList<T>>> tail = list.TailOrNull;
                    // An empty level adds nothing but still moves the counter on by one.
                    return Operators.op_Append<Tuple<T, byte>>(FSharpList<Tuple<T, byte>>.Empty, collectIDs<T>(tail, (byte)(value + 1)));
                }
                else
                {
                    FSharpList<FSharpList<FSharpList<T>>> tail = list.TailOrNull;
                    FSharpList<FSharpList<T>> head = list.HeadOrDefault;
                    FSharpList<T> listeResult = collectIDsRepeater<T>(head);
                    // No item at this level, so the loop continues at the next element with the
                    // level raised.
                    if (listeResult.TailOrNull == null)
                    {
                        FSharpList<FSharpList<FSharpList<T>>> listeSupp = tail;
                        FSharpList<FSharpList<FSharpList<T>>> liste2 = listeSupp;
                        byte value2 = (byte)(value + 1);
                        liste = liste2;
                        value = value2;
                    }
                    else
                    {
                        FSharpList<T> listeResult_ = listeResult;
                        if (listeResult_.TailOrNull.TailOrNull == null)
                        {
                            T result = listeResult_.HeadOrDefault;
                            return FSharpList<Tuple<T, byte>>.Cons(new Tuple<T, byte>(result, value), collectIDs<T>(tail, (byte)(value + 1)));
                        }
                        else
                        {
                            throw new Exception("Unexpected pattern matched");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For maxLevel n of 1 or more, applies splitNRebalanceNode n times, feeding each result
        /// into the next; maxLevel 3 loops twice, then makes the third call here.
        /// </summary>
        public static FSharpList<FSharpList<FSharpList<T>>> computeLevel<T>(FSharpList<FSharpList<FSharpList<T>>> liste, int maxLevel)
        {
            while (maxLevel != 1)
            {
                FSharpList<FSharpList<FSharpList<T>>> partialResult = splitNRebalanceNode<T>(liste);
                maxLevel = maxLevel - 1;
                liste = partialResult;
            }

            return splitNRebalanceNode<T>(liste);
        }
    }
}
