/// <summary>
/// Handle for providing data to a class
/// </summary>
/// Add a DataRef as a member of any class that needs to be informed when data of type T becomes available.
/// The data can then be accessed once IsValid is true.
/// Once the data class is destroyed and recreated, the DataRef will automatically re-evaluate the data.
public class DataRef<T>
{
    public DataRef()
    {
        // Registering here fills Data straight away if a value of T was already provided.
        DataProvider.RegisterInterest(typeof(T), UpdateData);
    }

    ~DataRef()
    {
        DataProvider.UnregisterInterest(typeof(T), UpdateData);
    }

    void UpdateData(object data)
    {
        m_data = (T)data;
        // A null value marks this invalid until the next non-null Provide.
        m_isValid = (m_data != null);
    }

    bool m_isValid;

    public bool IsValid
    {
        get { return (m_isValid && (IsNullable ? m_data != null : true)); }
    }

    T m_data;

    public T Data
    {
        get { return m_data; }
    }

    private bool IsNullable
    {
        get
        {
            var type = typeof(T);
            if (type.IsValueType)
            {
                return true; // ValueTypes can be nullable
            }
            if (System.Nullable.GetUnderlyingType(type) != null)
            {
                return true; // Nullable<T>
            }
            return false;    // Reference Type
        }
    }
}
