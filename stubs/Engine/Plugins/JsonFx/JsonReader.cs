// Stand-in for the JsonFx 1.x copy shipped with the A* Pathfinding Project (Pathfinding.Serialization.JsonFx):
// only JsonReader.Deserialize<T>(string), which the scripts use to read server answers, game actions, saved
// games and Google order data. The work is done by Newtonsoft.Json, set up the way those callers rely on
// JsonFx: public fields and properties bound by name, keys the type lacks ignored, missing keys leaving
// the constructor's values, collections replaced rather than appended to, and loose scalar values (enums
// from numbers or names, bools from "True"/"False", strings from numbers, null into a value type = default).
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			DateParseHandling = DateParseHandling.None,
			FloatParseHandling = FloatParseHandling.Double,
			Culture = CultureInfo.InvariantCulture,
			Converters = { new LooseScalarConverter() }
		};

		// Empty or blank input gives default(T), as "nothing to read".
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(value, s_settings);
		}
	}

	// Reads strings, bools, numbers and enums from whichever scalar the JSON holds.
	internal class LooseScalarConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }

		public override bool CanConvert(Type objectType)
		{
			Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
			return t == typeof(string) || t == typeof(bool) || t.IsEnum || IsNumber(t);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Type underlying = Nullable.GetUnderlyingType(objectType);
			Type t = underlying ?? objectType;
			bool canBeNull = underlying != null || !objectType.IsValueType;

			if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
			{
				throw new JsonSerializationException("Cannot read a JSON " + reader.TokenType + " into " + t.Name + " at " + reader.Path);
			}
			object value = reader.Value;
			if (value == null)
			{
				return canBeNull ? null : Activator.CreateInstance(t);
			}
			if (t == typeof(string))
			{
				return value is bool ? ((bool)value ? "True" : "False") : Convert.ToString(value, CultureInfo.InvariantCulture);
			}

			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.Length == 0)
				{
					return canBeNull ? null : Activator.CreateInstance(t);
				}
			}

			if (t == typeof(bool))
			{
				if (value is bool)
				{
					return value;
				}
				bool parsed;
				if (text != null && bool.TryParse(text, out parsed))
				{
					return parsed;
				}
				return ToDouble(value, reader) != 0.0;
			}
			if (t.IsEnum)
			{
				if (text != null)
				{
					try
					{
						return Enum.Parse(t, text, true);
					}
					catch (ArgumentException)
					{
						throw new JsonSerializationException("\"" + text + "\" is not a " + t.Name + " at " + reader.Path);
					}
				}
				if (value is bool)
				{
					return Enum.ToObject(t, (bool)value ? 1 : 0);
				}
				return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}

			// A number type.
			if (value is bool)
			{
				return Convert.ChangeType((bool)value ? 1 : 0, t, CultureInfo.InvariantCulture);
			}
			if (text != null)
			{
				long whole;
				if (t != typeof(float) && t != typeof(double) && t != typeof(decimal)
					&& long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
				{
					return Convert.ChangeType(whole, t, CultureInfo.InvariantCulture);
				}
				return Convert.ChangeType(ToDouble(text, reader), t, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}

		private static bool IsNumber(Type t)
		{
			return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)
				|| t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte)
				|| t == typeof(float) || t == typeof(double) || t == typeof(decimal);
		}

		private static double ToDouble(object value, Newtonsoft.Json.JsonReader reader)
		{
			string text = value as string;
			if (text == null)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			double parsed;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
			{
				return parsed;
			}
			throw new JsonSerializationException("\"" + text + "\" is not a number at " + reader.Path);
		}
	}
}
