// Stand-in for UnityEngine.WWWForm: fields posted urlencoded, or as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<(string name, string text, byte[] contents, string fileName)> fields = new List<(string, string, byte[], string)>();
		readonly string boundary = "CrazyTowerForm" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			fields.Add((fieldName, value, Encoding.UTF8.GetBytes(value), null));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			// Unity names a part given a null fileName after its field and sends it as a file;
			// here it counts as a text field, so in an otherwise urlencoded form its bytes are not
			// sent.
			fields.Add((fieldName, null, contents, fileName));
		}

		bool Multipart
		{
			get { return fields.Any(f => f.fileName != null); }
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", Multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (!Multipart)
				{
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(f.text))));
				}
				MemoryStream body = new MemoryStream();
				foreach ((string name, string text, byte[] contents, string fileName) in fields)
				{
					string head = "--" + boundary + "\r\n"
						+ (fileName == null
							? "Content-Type: text/plain; charset=\"utf-8\"\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n"
							: "Content-Type: application/octet-stream\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\n\r\n");
					body.Write(Encoding.UTF8.GetBytes(head));
					body.Write(contents);
					body.Write(Encoding.UTF8.GetBytes("\r\n"));
				}
				body.Write(Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
				return body.ToArray();
			}
		}
	}
}
