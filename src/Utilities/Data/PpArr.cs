/*
 * Wraps an array in a serializable class; the list constructor copies into a new array, while the
 * array constructor keeps the given array itself.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Data {

    [Serializable]
    public class PpArr<T> {
        public T[] array;

        public PpArr(List<T> list) {
            array = list.ToArray();
        }
        public PpArr(T[] list) {
            array = list;
        }
    }
}
