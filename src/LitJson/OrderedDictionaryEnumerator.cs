/*
 * Lets code written against the non-generic IDictionaryEnumerator walk pairs of string keys and
 * JsonData values. Every member forwards to the wrapped generic enumerator, so position, order and
 * Reset behaviour are those of the enumerator passed in.
 */
using System.Collections;
using System.Collections.Generic;


namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator {

		IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


		public object Current {
			get { return Entry; }
		}


		public DictionaryEntry Entry {
			get {
				KeyValuePair<string,JsonData> curr = list_enumerator.Current;
				// A new DictionaryEntry is built from the current pair on each read.
				return new DictionaryEntry (curr.Key, curr.Value);
			}
		}

		public object Key {
			get { return list_enumerator.Current.Key; }
		}

		public object Value {
			get { return list_enumerator.Current.Value; }
		}


		public OrderedDictionaryEnumerator (
			IEnumerator<KeyValuePair<string, JsonData>> enumerator) {

			list_enumerator = enumerator;
		}


		public bool MoveNext ()
		{
			return list_enumerator.MoveNext ();
		}

		public void Reset ()
		{
			list_enumerator.Reset ();
		}
	}
}
