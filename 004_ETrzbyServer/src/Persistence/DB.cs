/*
 * Converts raw values from ADO.NET data records into typed CLR values and resolves column names
 * that may vary between result sets. `Get` and `GetNullable` handle conversion, with `GetNullable`
 * turning null or DBNull into a null result before delegating. `TryGetOrdinal` finds a column by
 * name, and the `...WithFallback` extensions use it to choose between a preferred column and an
 * alternative column name.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

namespace ETrzbyServer.Persistence
{
	internal static class DB
	{
		public static T? GetNullable<T>(object obj) where T : struct
		{
			if (obj is null || obj is DBNull)
				return null;
			else
				return Get<T>(obj);
		}

		/// <summary>
		/// Tries a direct cast, then null for reference types, then `Convert.ChangeType`. For
		/// example, a boxed long 5 requested as int becomes 5. A DBNull requested as a non-nullable
		/// struct is not mapped to default, so nullable columns should go through `GetNullable`.
		/// </summary>
		public static T Get<T>(object obj)
		{
			if (obj is T)
				return (T)obj;

			if (typeof(T).IsClass && (obj is null || obj is DBNull))
				return default(T);

			if (obj is IConvertible)
				return (T)Convert.ChangeType(obj, typeof(T));

			return (T)obj;
		}

		public static T GetWithFallback<T>(this IDataRecord dr, string column, string fallback)
		{
			int ordinal = dr.TryGetOrdinal(column);
			if (ordinal >= 0)
				return DB.Get<T>(dr[ordinal]);
			else
				return DB.Get<T>(dr[fallback]);
		}

		public static T? GetNullableWithFallback<T>(this IDataRecord dr, string column, string fallback) where T : struct
		{
			int ordinal = dr.TryGetOrdinal(column);
			if (ordinal >= 0)
				return DB.GetNullable<T>(dr[ordinal]);
			else
				return DB.GetNullable<T>(dr[fallback]);
		}

		/// <summary>
		/// The exact ordinal match runs first, so with columns "Tag" and "tag" a lookup of "tag"
		/// picks the exact one. The method returns -1 when no column matches.
		/// </summary>
		public static int TryGetOrdinal(this IDataRecord record, string columnName)
		{
			for (int i = 0; i < record.FieldCount; i++)
			{
				if (string.Equals(record.GetName(i), columnName, StringComparison.Ordinal))
				{
					return i;
				}
			}

			// Fallback: case-insensitive match if exact case wasn't found
			for (int i = 0; i < record.FieldCount; i++)
			{
				if (string.Equals(record.GetName(i), columnName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			return -1;
		}
	}
}
