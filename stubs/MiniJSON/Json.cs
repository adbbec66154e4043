// Stand-in for MiniJSON's Json: objects come back as Dictionary<string, object>, arrays as
// List<object>, whole numbers as long, other numbers as double. Parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Turns JSON text into dictionaries, lists, strings, longs, doubles and booleans by walking a
	/// System.Text.Json document, and writes such values back through a Utf8JsonWriter, recursing
	/// through nested objects and arrays.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Parses a JSON text. Returns null for null or malformed text.
		/// </summary>
		public static object Deserialize(string pJson)
		{
			if (pJson == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument lDocument = JsonDocument.Parse(pJson))
				{
					return ToObject(lDocument.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes dictionaries as objects (keys by ToString), lists as arrays, strings, booleans and
		/// numbers as themselves, null as null and anything else as its ToString text.
		/// </summary>
		public static string Serialize(object pObject)
		{
			JsonWriterOptions lOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };
			using (MemoryStream lStream = new MemoryStream())
			{
				using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream, lOptions))
				{
					Write(lWriter, pObject);
				}
				return Encoding.UTF8.GetString(lStream.ToArray());
			}
		}

		private static object ToObject(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> lObject = new Dictionary<string, object>();
					foreach (JsonProperty lProperty in pElement.EnumerateObject())
					{
						lObject[lProperty.Name] = ToObject(lProperty.Value);
					}
					return lObject;
				case JsonValueKind.Array:
					List<object> lArray = new List<object>();
					foreach (JsonElement lItem in pElement.EnumerateArray())
					{
						lArray.Add(ToObject(lItem));
					}
					return lArray;
				case JsonValueKind.String:
					return pElement.GetString();
				case JsonValueKind.Number:
					long lLong;
					if (pElement.TryGetInt64(out lLong))
					{
						return lLong;
					}
					return pElement.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter pWriter, object pValue)
		{
			switch (pValue)
			{
				case null:
					pWriter.WriteNullValue();
					break;
				case string lString:
					pWriter.WriteStringValue(lString);
					break;
				case bool lBool:
					pWriter.WriteBooleanValue(lBool);
					break;
				case IDictionary lDictionary:
					pWriter.WriteStartObject();
					foreach (DictionaryEntry lEntry in lDictionary)
					{
						pWriter.WritePropertyName(lEntry.Key.ToString());
						Write(pWriter, lEntry.Value);
					}
					pWriter.WriteEndObject();
					break;
				case IList lList:
					pWriter.WriteStartArray();
					foreach (object lItem in lList)
					{
						Write(pWriter, lItem);
					}
					pWriter.WriteEndArray();
					break;
				case char lChar:
					pWriter.WriteStringValue(lChar.ToString());
					break;
				case float lFloat:
					pWriter.WriteRawValue(lFloat.ToString("R", CultureInfo.InvariantCulture), true);
					break;
				case double lDouble:
					pWriter.WriteRawValue(lDouble.ToString("R", CultureInfo.InvariantCulture), true);
					break;
				case decimal lDecimal:
					pWriter.WriteNumberValue(lDecimal);
					break;
				case sbyte or byte or short or ushort or int or uint or long:
					pWriter.WriteNumberValue(Convert.ToInt64(pValue));
					break;
				case ulong lUlong:
					pWriter.WriteNumberValue(lUlong);
					break;
				default:
					pWriter.WriteStringValue(pValue.ToString());
					break;
			}
		}
	}
}
