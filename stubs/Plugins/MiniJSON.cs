// Stand-in for MiniJSON (a small JSON reader): Deserialize hands on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long, other
		/// numbers as double, strings, bools and null; empty or malformed text gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					dict[p.Name] = ToObject(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long whole;
				if (e.TryGetInt64(out whole))
					return whole;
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
}
