// Stand-in for the CP utility library's key/value pair and value tuples, which no registry serves.
// Written from the project's callers (150's WorkFlowController): only the constructors they call;
// the values are public properties so that the JSON the controller writes carries them.
namespace CP.Key
{
    /// <summary>A key and its text.</summary>
    public class KeyValuePair<TKey, TValue>
    {
        public KeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}

namespace CP.Util
{
    /// <summary>Two values handed back together.</summary>
    public class ObjectPair<T1, T2>
    {
        public ObjectPair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; set; }
        public T2 Second { get; set; }
    }

    /// <summary>Five values handed back together.</summary>
    public class ObjectPair<T1, T2, T3, T4, T5> : ObjectPair<T1, T2>
    {
        public ObjectPair(T1 first, T2 second, T3 third, T4 fourth, T5 fifth)
            : base(first, second)
        {
            Third = third;
            Fourth = fourth;
            Fifth = fifth;
        }

        public T3 Third { get; set; }
        public T4 Fourth { get; set; }
        public T5 Fifth { get; set; }
    }
}
