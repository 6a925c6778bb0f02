/*
 * Writes a dictionary's entries as text for the log, for example "a=1, b=0".
 */
using System.Collections.Generic;
using System.Linq;

namespace JALDERA
{
    public static class DictionaryExtensions
    {
        public static string Dump<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            return string.Join(", ", dictionary.Select(entry => entry.Key + "=" + entry.Value));
        }
    }
}
