// Stand-in for Siaqodb's Transaction: stores and deletes wait here until Commit writes them together.
using System.Collections.Generic;

namespace Sqo.Transactions
{
	public class Transaction
	{
		readonly Siaqodb db;
		readonly List<KeyValuePair<object, bool>> operations = new List<KeyValuePair<object, bool>>();

		internal Transaction(Siaqodb db)
		{
			this.db = db;
		}

		internal void Add(object obj, bool delete)
		{
			operations.Add(new KeyValuePair<object, bool>(obj, delete));
		}

		public void Commit()
		{
			db.Apply(operations);
			operations.Clear();
		}

		public void Rollback()
		{
			operations.Clear();
		}
	}
}
