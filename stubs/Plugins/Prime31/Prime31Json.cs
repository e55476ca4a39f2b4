// Stand-in for prime31's JSON decoding: a data-folder file parsed into Hashtable/ArrayList/string/long/double/bool, the shapes the plugins hand to the game.
using System.Collections;
using System.IO;
using System.Text.Json;

internal static class Prime31Json
{
	public static object Load(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
		{
			return Convert(doc.RootElement);
		}
	}

	private static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				table[p.Name] = Convert(p.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in e.EnumerateArray())
			{
				list.Add(Convert(item));
			}
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			long l;
			return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
