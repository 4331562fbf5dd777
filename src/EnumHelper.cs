/*
 * Converts an int to enum T, returning T's default value when the int is not a defined member.
 */
using System;

public static class EnumHelper
{
	public static T FromInt<T>(int intVal)
	{
		if (Enum.IsDefined(typeof(T), intVal))
		{
			return (T)Enum.ToObject(typeof(T), intVal);
		}

		return default(T);
	}
}
