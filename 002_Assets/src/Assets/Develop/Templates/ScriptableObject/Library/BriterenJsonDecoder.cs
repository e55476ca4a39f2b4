/*
 * Turns JSON text into plain collections by walking a System.Text.Json document recursively, so
 * the result does not depend on the document, which is disposed before returning.
 */
using System.Collections;
using System.Globalization;
using System.Text.Json;

// JSONテキストを Hashtable(オブジェクト) / ArrayList(配列) / string / int(整数) / long / double / bool / null に変換する.
public static class BriterenJsonDecoder
{
	public static object JsonDecode(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			return ToObject(doc.RootElement);
		}
	}

	private static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					// A repeated property name keeps its last value.
					table[p.Name] = ToObject(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				int i;
				// Numbers get the smallest type that fits: 42 becomes int, 3000000000 becomes
				// long, 1.5 becomes double, so table readers can cast whole numbers to int.
				if (e.TryGetInt32(out i))
				{
					return i;
				}
				long l;
				if (e.TryGetInt64(out l))
				{
					return l;
				}
				return double.Parse(e.GetRawText(), CultureInfo.InvariantCulture);
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
		}
		// JSON null, and any other kind, gives null.
		return null;
	}
}
