using System;
using System.Collections.Generic;

/// <summary>
/// Provides a mechanism to register interest in certain data types
/// and be notified when it is provided or updated.
/// </summary>
public static class DataProvider
{
    /// <summary>
    /// Each type maps to one multicast delegate, and s_data keeps only the latest value per type.
    /// </summary>
    private static Dictionary<Type, Action<object>> s_handlers = new Dictionary<Type, Action<object>>();
    private static Dictionary<Type, object> s_data = new Dictionary<Type, object>();

    /// <summary>
    /// Register interest in a data type.
    /// Handlers will be invoked when new data is available,
    /// and immediately if there is existing data.
    /// </summary>
    /// <param name="type">Type of the data that the
    /// caller wants to register interest in.</param>
    /// <param name="handler">Handler method to be called when data is provided.</param>
    public static void RegisterInterest(Type type, Action<object> handler)
    {
    	if (s_handlers.ContainsKey(type))
    	{
    		// Registering the same handler twice makes it run twice for each Provide.
    		s_handlers[type] += handler;
    	}
    	else
    	{
    		s_handlers.Add(type, handler);
    	}

        // Send existing data immediately
    	if (s_data.ContainsKey(type))
    	{
    		// A late registrant gets the current value at once, before any later Provide.
    		handler(s_data[type]);
    	}
    }

    /// <summary>
    /// Unregister a previously registered handler.
    /// </summary>
    /// <param name="type">Type of the data that the
    /// caller wishes to unregister.</param>
    /// <param name="handler">Handler method that was used in
    /// the RegisterInterest call.</param>
    public static void UnregisterInterest(Type type, Action<object> handler)
    {
		if (s_handlers.ContainsKey(type))
		{
			// The key stays in the dictionary even after its last handler is removed.
			s_handlers[type] -= handler;
        }
	}

    /// <summary>
    /// Provide an instance of the specified type.
    /// Registered handlers will be invoked.
    /// </summary>
    /// <param name="type">Type of the data being provided.</param>
    /// <param name="data">Data instance.</param>
    public static void Provide(Type type, object data)
    {
    	if (s_data.ContainsKey(type))
    	{
    		// Replaces any earlier value, null included, so later registrants only see the newest
    		// one.
    		s_data[type] = data;
    	}
    	else
    	{
    		s_data.Add(type, data);
    	}
	    	    
        // Send existing data to registered handlers
	    if (s_handlers.ContainsKey(type) && s_handlers[type] != null)
	    {
	    	// Handlers run synchronously, in registration order, inside this call.
	    	s_handlers[type](data);
	    }
    }

    /// <summary>
    /// Provide an instance of the specified type.
    /// Registered handlers will be invoked.
    /// </summary>
    /// <param name="data">Data instance.</param>
    public static void Provide<T>(T data)
    {
        // typeof(T) is the static type, so a derived object passed through a base-typed variable
        // is stored under the base type.
        Provide(typeof(T), data);
    }
}
