// A key and a value that can be changed (AmbientSystem, SFXSystem).
public class Tuple<K, V>
{
    public Tuple(K key, V value)
    {
        Key = key;
        Value = value;
    }

    public K Key { get; private set; }

    public V Value { get; set; }
}
