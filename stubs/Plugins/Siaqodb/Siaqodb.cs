// Stand-in for Siaqodb: an embedded object store keeping each stored type as one JSON file in the database folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Sqo.Transactions;

namespace Sqo
{
	public static class SiaqodbConfigurator
	{
		/// <summary>
		/// The key is ignored here; the real Siaqodb checks the license and needs it set before a
		/// database is opened.
		/// </summary>
		public static void SetLicense(string licenseKey)
		{
		}
	}

	public class Siaqodb
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
		};

		class Table
		{
			public int NextOid = 1;
			public SortedDictionary<int, JsonObject> Rows = new SortedDictionary<int, JsonObject>();
			public DateTime Stamp;
			public long Length;
		}

		readonly string folder;
		readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();

		public Siaqodb(string path)
		{
			folder = path;
			Directory.CreateDirectory(folder);
		}

		string FileOf(Type type)
		{
			return Path.Combine(folder, type.FullName + "." + type.Assembly.GetName().Name + ".esqo");
		}

		Table GetTable(Type type)
		{
			FileInfo info = new FileInfo(FileOf(type));
			DateTime stamp = info.Exists ? info.LastWriteTimeUtc : DateTime.MinValue;
			long length = info.Exists ? info.Length : -1;
			Table table;
			if (tables.TryGetValue(type, out table) && table.Stamp == stamp && table.Length == length)
			{
				return table;
			}
			table = new Table { Stamp = stamp, Length = length };
			if (info.Exists)
			{
				JsonObject root = JsonNode.Parse(File.ReadAllText(info.FullName)).AsObject();
				table.NextOid = (int)root["next"];
				foreach (JsonNode row in root["rows"].AsArray())
				{
					table.Rows[(int)row["OID"]] = row.AsObject();
				}
			}
			tables[type] = table;
			return table;
		}

		void Save(Type type, Table table)
		{
			string file = FileOf(type);
			string temp = file + ".tmp";
			using (FileStream stream = File.Create(temp))
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
			{
				writer.WriteStartObject();
				writer.WriteNumber("next", table.NextOid);
				writer.WriteStartArray("rows");
				foreach (JsonObject row in table.Rows.Values)
				{
					row.WriteTo(writer);
				}
				writer.WriteEndArray();
				writer.WriteEndObject();
			}
			File.Move(temp, file, true);
			FileInfo info = new FileInfo(file);
			table.Stamp = info.LastWriteTimeUtc;
			table.Length = info.Length;
		}

		static MemberInfo OidMember(Type type)
		{
			return (MemberInfo)type.GetProperty("OID") ?? type.GetField("OID");
		}

		static int GetOid(object obj)
		{
			MemberInfo member = OidMember(obj.GetType());
			if (member is PropertyInfo property)
			{
				return (int)property.GetValue(obj);
			}
			return member is FieldInfo field ? (int)field.GetValue(obj) : 0;
		}

		static void SetOid(object obj, int oid)
		{
			MemberInfo member = OidMember(obj.GetType());
			if (member is PropertyInfo property)
			{
				property.SetValue(obj, oid);
			}
			else if (member is FieldInfo field)
			{
				field.SetValue(obj, oid);
			}
		}

		internal void Apply(List<KeyValuePair<object, bool>> operations)
		{
			Dictionary<Type, Table> changed = new Dictionary<Type, Table>();
			foreach (KeyValuePair<object, bool> operation in operations)
			{
				object obj = operation.Key;
				Type type = obj.GetType();
				Table table = GetTable(type);
				int oid = GetOid(obj);
				if (operation.Value)
				{
					table.Rows.Remove(oid);
				}
				else
				{
					if (oid <= 0)
					{
						oid = table.NextOid++;
						SetOid(obj, oid);
					}
					else if (oid >= table.NextOid)
					{
						table.NextOid = oid + 1;
					}
					table.Rows[oid] = JsonSerializer.SerializeToNode(obj, type, options).AsObject();
				}
				changed[type] = table;
			}
			foreach (KeyValuePair<Type, Table> pair in changed)
			{
				Save(pair.Key, pair.Value);
			}
		}

		IEnumerable<T> Load<T>()
		{
			Table table = GetTable(typeof(T));
			foreach (JsonObject row in new List<JsonObject>(table.Rows.Values))
			{
				yield return row.Deserialize<T>(options);
			}
		}

		public ISqoQuery<T> Cast<T>()
		{
			return new SqoQuery<T>(Load<T>());
		}

		public ISqoQuery<T> Query<T>()
		{
			return Cast<T>();
		}

		public IList<T> LoadAll<T>()
		{
			return new List<T>(Load<T>());
		}

		public T LoadObjectByOID<T>(int oid)
		{
			JsonObject row;
			return GetTable(typeof(T)).Rows.TryGetValue(oid, out row) ? row.Deserialize<T>(options) : default(T);
		}

		public int Count<T>()
		{
			return GetTable(typeof(T)).Rows.Count;
		}

		public Transaction BeginTransaction()
		{
			return new Transaction(this);
		}

		public void StoreObject(object obj)
		{
			Apply(new List<KeyValuePair<object, bool>> { new KeyValuePair<object, bool>(obj, false) });
		}

		public void StoreObject(object obj, Transaction transaction)
		{
			transaction.Add(obj, false);
		}

		public void StoreObjectPartially(object obj, params string[] fields)
		{
			Type type = obj.GetType();
			Table table = GetTable(type);
			JsonObject row;
			if (!table.Rows.TryGetValue(GetOid(obj), out row))
			{
				StoreObject(obj);
				return;
			}
			JsonObject current = JsonSerializer.SerializeToNode(obj, type, options).AsObject();
			foreach (string field in fields)
			{
				row[field] = current[field]?.DeepClone();
			}
			Save(type, table);
		}

		public void Delete(object obj)
		{
			Apply(new List<KeyValuePair<object, bool>> { new KeyValuePair<object, bool>(obj, true) });
		}

		public void Delete(object obj, Transaction transaction)
		{
			transaction.Add(obj, true);
		}

		public void DropType<T>()
		{
			File.Delete(FileOf(typeof(T)));
			tables.Remove(typeof(T));
		}

		/// <summary>
		/// Empty because each store and delete here already writes its type's file before
		/// returning; in Siaqodb, Flush pushes buffered writes to disk.
		/// </summary>
		public void Flush()
		{
		}

		public void Close()
		{
			tables.Clear();
		}
	}
}
