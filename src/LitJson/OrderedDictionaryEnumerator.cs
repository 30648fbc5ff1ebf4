/*
 * Adapts a generic enumerator of string keys and JsonData values to the non-generic
 * IDictionaryEnumerator. This lets the pairs be walked as DictionaryEntry items, in whatever order
 * the wrapped enumerator yields them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    internal class OrderedDictionaryEnumerator :
        IDictionaryEnumerator, IEnumerator
    {
        IEnumerator<KeyValuePair<String, JsonData>> list_enumerator;

        public object Current
        {
            // Each read of Current boxes a new DictionaryEntry built from the wrapped enumerator's
            // current pair.
            get { return Entry; }
        }

        public DictionaryEntry Entry
        {
            get {
                KeyValuePair<String, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key
        {
            get { return list_enumerator.Current.Key; }
        }

        public object Value
        {
            get { return list_enumerator.Current.Value; }
        }

        public OrderedDictionaryEnumerator (IEnumerator<KeyValuePair<String, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }

        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            // The call is passed straight to the wrapped enumerator, so whether Reset works
            // depends on that enumerator.
            list_enumerator.Reset ();
        }
    }
}
