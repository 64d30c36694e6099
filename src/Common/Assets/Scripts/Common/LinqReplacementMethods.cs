/*
 * Extension methods that reproduce common LINQ operators, plus a run detector, over
 * IEnumerable<T>. Unlike LINQ, MyWhere and MySelect run eagerly: they build a List at call time,
 * so the delegate runs once per element right then and later changes to the source are not seen.
 * MyAny, MyAll, the MyFirst pair and HasConsequtiveItem stop as soon as the answer is known.
 */
using System;
using System.Collections.Generic;

namespace Common.Assets.Scripts.Common
{
    public static class LinqReplacementMethods
    {
        /// <summary>
        /// Always enumerates the whole sequence, even for collections that already know their size;
        /// an empty source gives 0.
        /// </summary>
        public static int MyCount<T>(this IEnumerable<T> items)
        {
            int count = 0;
            foreach (var e in items)
            {
                count++;
            }
            return count;
        }

        public static int MyCount<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            int count = 0;
            foreach (var e in items)
            {
                if (predicate(e))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Adds in source order starting from 0, so an empty source returns 0; the float and
        /// selector overloads below work the same way.
        /// </summary>
        public static int MySum(this IEnumerable<int> items)
        {
            int sum = 0;
            foreach (var e in items)
            {
                sum += e;
            }
            return sum;
        }

        public static float MySum(this IEnumerable<float> items)
        {
            float sum = 0;
            foreach (var e in items)
            {
                sum += e;
            }
            return sum;
        }

        public static int MySum<T>(this IEnumerable<T> items, Func<T, int> selector)
        {
            int sum = 0;
            foreach (var e in items)
            {
                sum += selector(e);
            }
            return sum;
        }

        public static float MySum<T>(this IEnumerable<T> items, Func<T, float> selector)
        {
            float sum = 0;
            foreach (var e in items)
            {
                sum += selector(e);
            }
            return sum;
        }

        /// <summary>
        /// Returns true at the first element the predicate accepts, so later elements are never
        /// evaluated; an empty source gives false.
        /// </summary>
        public static bool MyAny<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            foreach (var e in items)
            {
                if (predict(e))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops at the first rejected element; an empty source has nothing to reject and returns
        /// true.
        /// </summary>
        public static bool MyAll<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            foreach (var e in items)
            {
                if (!predict(e))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With no predicate the first element is returned, otherwise the first match. An empty
        /// source or no match throws a plain Exception instead of returning a default.
        /// </summary>
        public static T MyFirst<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            if (predict == null)
            {
                foreach (var e in items)
                {
                    return e;
                }
            }
            else
            {
                foreach (var e in items)
                {
                    if (predict(e))
                    {
                        return e;
                    }
                }
            }

            throw new Exception("No matching element!");
        }

        /// <summary>
        /// Same search as MyFirst, but a miss returns default(T), null for reference types or 0 for
        /// int, which looks the same as a real element with that value.
        /// </summary>
        public static T MyFirstOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            if (predict == null)
            {
                foreach (var e in items)
                {
                    return e;
                }
            }
            else
            {
                foreach (var e in items)
                {
                    if (predict(e))
                    {
                        return e;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Collects every match into a list and returns its last entry, so the whole source is
        /// walked. Example: 1, 2, 3 with x &lt; 3 keeps 1 and 2 and returns 2.
        /// </summary>
        public static T MyLastOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            var res = new List<T>();
            foreach (var e in items)
            {
                if (predict == null || predict(e))
                {
                    res.Add(e);
                }
            }
            return res.Count > 0 ? res[res.Count - 1] : default(T);
        }

        /// <summary>
        /// Copies the current contents, so later changes to the source do not reach the new list.
        /// </summary>
        public static List<T> MyToList<T>(this IEnumerable<T> items)
        {
            var ret = new List<T>();
            ret.AddRange(items);
            return ret;
        }

        /// <summary>
        /// A null predicate keeps every element.
        /// </summary>
        public static IEnumerable<T> MyWhere<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            var res = new List<T>();

            foreach (var e in items)
            {
                if (predict == null || predict(e))
                {
                    res.Add(e);
                }
            }

            return res;
        }

        public static IEnumerable<T2> MySelect<T1, T2>(this IEnumerable<T1> items, Func<T1, T2> selector)
        {
            var res = new List<T2>();
            foreach (var e in items)
            {
                res.Add(selector(e));
            }
            return res;
        }

        /// <summary>
        /// Looks for number matches in a row; a non-match resets the counter and empties the list.
        /// Example: number 3 over match, match, miss, match, match, match counts 1, 2, reset, 1, 2,
        /// 3 and returns true with the last three. A null predicate counts every element, an empty
        /// source returns false, and on false the out list holds only the trailing run.
        /// </summary>
        public static bool HasConsequtiveItem<T>(this IEnumerable<T> items, int number, Func<T, bool> predict, out List<T> consequtiveItems)
        {
            consequtiveItems = new List<T>();
            int counter = 0;
            foreach (var e in items)
            {
                if (predict == null || predict(e))
                {
                    counter += 1;
                    consequtiveItems.Add(e);
                    if (counter >= number)
                    {
                        return true;
                    }
                }
                else
                {
                    counter = 0;
                    consequtiveItems.Clear();
                }
            }
            return false;
        }
    }
}
