// Stand-in for LitJson's JsonWriter: appends compact JSON text to a StringBuilder.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public class JsonWriter
	{
		static readonly JsonSerializerOptions stringOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly StringBuilder sb;
		readonly Stack<bool> hasItems = new Stack<bool>();
		bool afterName;

		public JsonWriter(StringBuilder sb)
		{
			this.sb = sb;
		}

		void BeginValue()
		{
			if (afterName)
			{
				afterName = false;
				return;
			}
			if (hasItems.Count > 0)
			{
				if (hasItems.Pop())
				{
					sb.Append(',');
				}
				hasItems.Push(true);
			}
		}

		void Open(char c)
		{
			BeginValue();
			sb.Append(c);
			hasItems.Push(false);
		}

		/// <summary>
		/// Nothing checks the nesting: an end of the wrong kind is written as asked, where LitJson
		/// throws JsonException.
		/// </summary>
		void Close(char c)
		{
			hasItems.Pop();
			sb.Append(c);
		}

		public void WriteObjectStart()
		{
			Open('{');
		}

		public void WriteObjectEnd()
		{
			Close('}');
		}

		public void WriteArrayStart()
		{
			Open('[');
		}

		public void WriteArrayEnd()
		{
			Close(']');
		}

		public void WritePropertyName(string name)
		{
			BeginValue();
			sb.Append(JsonSerializer.Serialize(name, stringOptions)).Append(':');
			afterName = true;
		}

		public void Write(string value)
		{
			BeginValue();
			sb.Append(value == null ? "null" : JsonSerializer.Serialize(value, stringOptions));
		}

		public void Write(bool value)
		{
			BeginValue();
			sb.Append(value ? "true" : "false");
		}

		public void Write(int value)
		{
			BeginValue();
			sb.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(long value)
		{
			BeginValue();
			sb.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(double value)
		{
			BeginValue();
			string text = value.ToString("R", CultureInfo.InvariantCulture);
			sb.Append(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text);
		}
	}
}
