using UnityEngine;

/*
 * Log lines by channel, written through Unity's console
 */
public static class Logger
{
	public static void WarnCh(string channel, object message)
	{
		Debug.LogWarning("[" + channel + "] " + message);
	}

	public static void Warn(string channel, object message)
	{
		WarnCh(channel, message);
	}

	public static void DebugCh(string channel, object message)
	{
		Debug.Log("[" + channel + "] " + message);
	}
}
