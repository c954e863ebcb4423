// Stand-in for JsonFx (namespaces JsonFx.Json and Pathfinding.Serialization.JsonFx): JsonReader/JsonWriter over System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private string m_Text;

		public JsonReader(string text)
		{
			m_Text = text;
		}

		/// <summary>
		/// Objects come back as Dictionary&lt;string,object&gt;, arrays as int[] when every element is an
		/// int, else object[]; numbers as int when they fit, else long, else double.
		/// </summary>
		public object Deserialize()
		{
			// Malformed text throws System.Text.Json's JsonException here, where JsonFx throws its
			// own JsonDeserializationException.
			using (JsonDocument doc = JsonDocument.Parse(m_Text))
			{
				return Convert(doc.RootElement);
			}
		}

		internal static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = Convert(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				bool allint = true;
				foreach (JsonElement c in e.EnumerateArray())
				{
					object v = Convert(c);
					allint &= v is int;
					items.Add(v);
				}
				if (allint && items.Count > 0)
				{
					int[] ints = new int[items.Count];
					for (int i = 0; i < ints.Length; i++)
					{
						ints[i] = (int)items[i];
					}
					return ints;
				}
				return items.ToArray();
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				int iv;
				long lv;
				if (e.TryGetInt32(out iv))
				{
					return iv;
				}
				if (e.TryGetInt64(out lv))
				{
					return lv;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}

	public class JsonWriter
	{
		private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), s_Options);
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		private string m_Text;

		public JsonReader(string text)
		{
			m_Text = text;
		}

		public object Deserialize()
		{
			return new global::JsonFx.Json.JsonReader(m_Text).Deserialize();
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return global::JsonFx.Json.JsonWriter.Serialize(value);
		}
	}
}
