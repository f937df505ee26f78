// Stand-in for UnityScript's Array: a list whose indexer grows, Clear, and ToBuiltin.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	/// <summary>
	/// Grows its list on indexed writes and copies into typed arrays.
	/// </summary>
	public class Array
	{
		readonly List<object> items = new List<object>();

		public object this[int index]
		{
			get { return items[index]; }
			set
			{
				while (items.Count <= index)
					items.Add(null);
				items[index] = value;
			}
		}

		public void Clear() { items.Clear(); }

		public System.Array ToBuiltin(System.Type type)
		{
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				result.SetValue(items[i], i);
			return result;
		}
	}
}
