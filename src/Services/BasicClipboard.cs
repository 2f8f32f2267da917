/*
 * Keeps one value per static type T in a dictionary, so copying another value of the same type
 * replaces the previous one. Paste returns the type's default when nothing is stored and hands out
 * a clone when the stored value is ICloneable, so pasted data can be changed without altering the
 * stored copy.
 */
using System;
using System.Collections.Generic;

namespace CardCreator.Services
{
    public class BasicClipboard : Clipboard
    {
        protected Dictionary<Type, object> entries;
        public BasicClipboard()
        {
            entries = new Dictionary<Type, object>();
        }

        public override void Clear()
        {
            entries.Clear();
        }

        public override bool Clear<T>()
        {
            return entries.Remove(typeof(T));
        }

        public override void Copy<T>(T element)
        {
            entries[typeof(T)] = element;
        }

        public override void CopyCloneable<T>(T element)
        {
            // Cloned on copy too, so later changes to the source do not reach the clipboard.
            entries[typeof(T)] = element.Clone();
        }

        public override void StoreCopy<T>(T copy)
        {
            entries[typeof(T)] = copy;
        }

        public override T Paste<T>()
        {
            T result = default;
            object value = null;
            // The key is typeof(T) as written at the call site, so a value copied as one type is
            // found only by pasting as that same type.
            if (entries.TryGetValue(typeof(T), out value))
            {
                result = (T)value;
            }
            if (result is ICloneable)
            {
                result = (T)((ICloneable)result).Clone();
            }
            return result;
        }

        public override bool Contains<T>()
        {
            return entries.ContainsKey(typeof(T));
        }
    }
}
