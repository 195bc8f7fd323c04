using System.Collections.Generic;

public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
{
    public void Add(TKey key, TValue value)
    {
        List<TValue> values;
        if (!TryGetValue(key, out values))
            base.Add(key, values = new List<TValue>());
        values.Add(value);
    }

    public new List<TValue> this[TKey key]
    {
        get
        {
            List<TValue> values;
            return TryGetValue(key, out values) ? values : new List<TValue>();
        }
    }
}
