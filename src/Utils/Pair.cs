namespace Utils
{
    /// <summary>
    /// A key with its value.
    /// </summary>
    public class Pair<TK, TV>
    {
        public Pair(TK key, TV value)
        {
            Key = key;
            Value = value;
        }

        public TK Key { get; private set; }

        public TV Value { get; private set; }
    }
}
