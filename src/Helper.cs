/*
 * Parses a string into enum T by member name; unknown names throw.
 */
using Dispatch;
using System;

public static class Helper
{
	public static T ParseEnum<T>(string input)
	{
		return (T)Enum.Parse(typeof(T), input);
	}
}
