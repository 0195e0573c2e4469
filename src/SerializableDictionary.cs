/*
 * Lets a Dictionary survive Unity serialization by copying its entries into parallel key and value
 * lists before saving and rebuilding from them after loading.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> _keys;
    [SerializeField]
    List<TValue> _values;

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        _keys = new List<TKey>(this.Count);
        _values = new List<TValue>(this.Count);

        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            _keys.Add(pair.Key);
            _values.Add(pair.Value);
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        this.Clear();

        // Uses the shorter list, so mismatched lengths are trimmed; a repeated key makes Add
        // throw.
        for (int i = 0; i != Mathf.Min(_keys.Count, _values.Count); i++)
            this.Add(_keys[i], _values[i]);
    }
}
