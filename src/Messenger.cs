/*
 * Keeps one multicast delegate per event name for each argument type T: AddListener chains a
 * handler on, RemoveListener takes it off, and Broadcast calls the chain.
 */
using System.Collections.Generic;

public delegate void Callback<T>(T arg);

/// <summary>
/// Named broadcasts with one argument: every listener added under the name gets the value.
/// </summary>
public static class Messenger<T>
{
	static readonly Dictionary<string, Callback<T>> listeners = new Dictionary<string, Callback<T>>();

	public static void AddListener(string eventType, Callback<T> handler)
	{
		Callback<T> current;
		listeners.TryGetValue(eventType, out current);
		// For a new name current stays null, and null plus handler is just handler.
		listeners[eventType] = current + handler;
	}

	public static void RemoveListener(string eventType, Callback<T> handler)
	{
		Callback<T> current;
		if (listeners.TryGetValue(eventType, out current))
		{
			listeners[eventType] = current - handler;
		}
	}

	public static void Broadcast(string eventType, T arg)
	{
		Callback<T> current;
		// Removing the last handler leaves null stored under the name.
		if (listeners.TryGetValue(eventType, out current) && current != null)
		{
			current(arg);
		}
	}
}
