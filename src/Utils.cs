/*
 * Helpers that grow an array by one appended item and lower a string's first character
 * invariantly, passing null or empty through.
 */
using System;

namespace raksha {
    public static class Utils {
        public static void AddToArray<T>(ref T[] array, T item) {
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = item;
        }

        public static string LowerInitial(string text) {
            return string.IsNullOrEmpty(text) ? text : char.ToLowerInvariant(text[0]) + text.Substring(1);
        }
    }
}
