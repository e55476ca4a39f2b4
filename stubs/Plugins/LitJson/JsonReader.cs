// Stand-in for LitJson's JsonReader: walks a JSON text token by token; the parsing is System.Text.Json's.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public enum JsonToken
	{
		None,
		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		String,
		Boolean,
		Null
	}

	public class JsonReader
	{
		readonly List<KeyValuePair<JsonToken, object>> tokens = new List<KeyValuePair<JsonToken, object>>();
		readonly Exception error;
		int position = -1;

		public JsonToken Token { get; private set; }
		public object Value { get; private set; }

		public JsonReader(string json)
		{
			Utf8JsonReader reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json ?? ""), new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			try
			{
				while (reader.Read())
				{
					tokens.Add(ReadToken(ref reader));
				}
			}
			catch (JsonException e)
			{
				if (tokens.Count > 0 || !string.IsNullOrWhiteSpace(json))
				{
					error = e;
				}
			}
		}

		static KeyValuePair<JsonToken, object> ReadToken(ref Utf8JsonReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonTokenType.StartObject:
					return new KeyValuePair<JsonToken, object>(JsonToken.ObjectStart, null);
				case JsonTokenType.EndObject:
					return new KeyValuePair<JsonToken, object>(JsonToken.ObjectEnd, null);
				case JsonTokenType.StartArray:
					return new KeyValuePair<JsonToken, object>(JsonToken.ArrayStart, null);
				case JsonTokenType.EndArray:
					return new KeyValuePair<JsonToken, object>(JsonToken.ArrayEnd, null);
				case JsonTokenType.PropertyName:
					return new KeyValuePair<JsonToken, object>(JsonToken.PropertyName, reader.GetString());
				case JsonTokenType.String:
					return new KeyValuePair<JsonToken, object>(JsonToken.String, reader.GetString());
				case JsonTokenType.True:
				case JsonTokenType.False:
					return new KeyValuePair<JsonToken, object>(JsonToken.Boolean, reader.GetBoolean());
				case JsonTokenType.Number:
					string text = Encoding.UTF8.GetString(reader.ValueSpan);
					if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
					{
						int intValue;
						long longValue;
						if (reader.TryGetInt32(out intValue))
						{
							return new KeyValuePair<JsonToken, object>(JsonToken.Int, intValue);
						}
						if (reader.TryGetInt64(out longValue))
						{
							return new KeyValuePair<JsonToken, object>(JsonToken.Long, longValue);
						}
					}
					return new KeyValuePair<JsonToken, object>(JsonToken.Double, reader.GetDouble());
				default:
					return new KeyValuePair<JsonToken, object>(JsonToken.Null, null);
			}
		}

		public bool Read()
		{
			if (position + 1 >= tokens.Count)
			{
				Token = JsonToken.None;
				Value = null;
				position = tokens.Count;
				if (error != null)
				{
					// A parse error is thrown only once the tokens read before it are used up, and
					// it is System.Text.Json's JsonException, whereas LitJson throws its own
					// JsonException when its reader reaches the bad text.
					throw error;
				}
				return false;
			}
			position++;
			Token = tokens[position].Key;
			Value = tokens[position].Value;
			return true;
		}
	}
}
