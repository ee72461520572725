// stand-in for UnityScript's Array: a list with what the scripts call
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang {
	public class Array : IEnumerable {
		List<object> items = new();
		public int length => items.Count;
		public object this[int i] => items[i];
		public void Add (object item) { items.Add(item); }
		public void Remove (object item) { items.Remove(item); }
		public Array slice (int start) => new Array { items = items.GetRange(start, items.Count - start) };
		public IEnumerator GetEnumerator () => items.GetEnumerator();
	}
}
