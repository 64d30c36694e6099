/*
 * A mutable holder for two values of the same type, settable after construction.
 */
namespace Common.Assets.Scripts.Common
{
    public class Pair<T>
    {
        public Pair(T first, T second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }

        public T Second { get; set; }
    }
}
