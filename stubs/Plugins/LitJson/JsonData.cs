// Stand-in for LitJson's JsonData and JsonMapper.ToObject: a parsed JSON tree read by key, index and Count.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
	public class JsonData
	{
		object value;
		List<JsonData> items;
		Dictionary<string, JsonData> members;

		public JsonData()
		{
		}

		internal JsonData(JsonReader reader)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
					members = new Dictionary<string, JsonData>();
					while (reader.Read() && reader.Token == JsonToken.PropertyName)
					{
						string name = (string)reader.Value;
						reader.Read();
						members[name] = new JsonData(reader);
					}
					break;
				case JsonToken.ArrayStart:
					items = new List<JsonData>();
					while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
					{
						items.Add(new JsonData(reader));
					}
					break;
				default:
					value = reader.Value;
					break;
			}
		}

		public int Count
		{
			// A scalar counts 0 here; LitJson throws InvalidOperationException, since a scalar is
			// not a collection.
			get { return items != null ? items.Count : members != null ? members.Count : 0; }
		}

		public JsonData this[string name]
		{
			get { return members[name]; }
		}

		public JsonData this[int index]
		{
			get { return items[index]; }
		}

		public override string ToString()
		{
			if (members != null)
			{
				return "JsonData object";
			}
			if (items != null)
			{
				return "JsonData array";
			}
			return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			JsonReader reader = new JsonReader(json);
			return reader.Read() ? new JsonData(reader) : null;
		}
	}
}
