/*
 * Struct save container holding four typed maps: int, float, string and bool. Each map exists both
 * as a runtime dictionary and as a serialized pair array for JsonUtility. SetV and RemoveV pick a
 * map by type and call SaveSysContainerProcessor, which updates the dictionary and rebuilds the
 * array through ref. Parse rebuilds the dictionaries from the arrays. Being a struct, the
 * container changes only the copy a method is called on, so callers must keep and reuse the same
 * variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;
using Utilities.tools;

namespace general.managers.saves.data
{
    [Serializable]
    public struct SaveSysContainer : ISaveSys
    {
        /// <summary>
        /// The flag is not serialized, so parsed data starts with it cleared.
        /// </summary>
        bool _touched;
        
        [SerializeField]
        string key;

        /// <summary>
        /// The dictionaries are runtime-only lookups. They stay null in default(SaveSysContainer)
        /// and are rebuilt by Parse or the constructor.
        /// </summary>
        Dictionary<string, int> _intDict;

        [SerializeField]
        Pair<string, int>[] intValues;

        Dictionary<string, float> _floatDict;

        [SerializeField]
        Pair<string, float>[] floatValues;

        Dictionary<string, string> _stringDict;

        [SerializeField]
        Pair<string, string>[] stringValues;

        Dictionary<string, bool> _boolDict;

        [SerializeField]
        Pair<string, bool>[] boolValues;

        /// <summary>
        /// The constructor is the way to get non-null dictionaries and empty arrays;
        /// default(SaveSysContainer) has neither.
        /// </summary>
        public SaveSysContainer(string key)
        {
            _intDict = new Dictionary<string, int>();
            _floatDict = new Dictionary<string, float>();
            _stringDict = new Dictionary<string, string>();
            _boolDict = new Dictionary<string, bool>();
            _touched = false;
            
            this.key     = key;

            intValues    = new Pair<string, int>[0];
            floatValues  = new Pair<string, float>[0];
            stringValues = new Pair<string, string>[0];
            boolValues   = new Pair<string, bool>[0];
        }
        
        public bool IsTouched() => _touched;

        public bool Touch() => _touched = true;

        public bool UnTouch() => _touched = false;

        public string GetKey() => key;

        public string Serialize() => JsonUtility.ToJson(this);
      
        public ISaveSys Parse(string cfg)
        {
            // Unlike SaveContainerBase, this parse also restores the key. LINQ ToDictionary throws
            // if a saved array repeats a key.
            var parsed = JsonUtility.FromJson<SaveSysContainer>(cfg);
            key     = parsed.key;
            _intDict = parsed.intValues.ToDictionary(v => v.a, v2 => v2.b);
            _floatDict = parsed.floatValues.ToDictionary(v => v.a, v2 => v2.b);
            _stringDict = parsed.stringValues.ToDictionary(v => v.a, v2 => v2.b);
            _boolDict = parsed.boolValues.ToDictionary(v => v.a, v2 => v2.b);
            intValues = parsed.intValues;
            floatValues = parsed.floatValues;
            stringValues = parsed.stringValues;
            boolValues = parsed.boolValues;
            
            // Returning the struct as ISaveSys boxes a copy, so later changes to this struct and
            // to the returned object do not affect each other.
            return this;
        }

        /// <summary>
        /// The map is chosen from the runtime type of val. Example: SetV("volume", 0.5f) writes to
        /// the float map, while a long or a double matches no branch and is dropped. Touch runs in
        /// every case.
        /// </summary>
        public void SetV<T>(string valueKey, T val)
        {
            if (val is int) SaveSysContainerProcessor.SetValue(_intDict, ref intValues, valueKey, (int)Convert.ChangeType(val, typeof(int)));
            if (val is float) SaveSysContainerProcessor.SetValue(_floatDict, ref floatValues, valueKey, (float)Convert.ChangeType(val, typeof(float)));
            if (val is string) SaveSysContainerProcessor.SetValue(_stringDict, ref stringValues, valueKey, (string)Convert.ChangeType(val, typeof(string)));
            if (val is bool) SaveSysContainerProcessor.SetValue(_boolDict, ref boolValues, valueKey, (bool)Convert.ChangeType(val, typeof(bool)));
            Touch();
        }

        /// <summary>
        /// The map is chosen by T. A missing key returns the dictionary default: 0, 0f, false, or
        /// null for string. A null string dictionary returns "" instead.
        /// </summary>
        public T GetV<T>(string valueKey)
        {
            if (typeof(T) == typeof(int))
            {
                if (_intDict == null) return (T) Convert.ChangeType(0, typeof(T));

                return (T)Convert.ChangeType(_intDict.GetValueOrDefault(valueKey), typeof(T));
            }

            if (typeof(T) == typeof(float))
            {
                if (_floatDict == null) return (T)Convert.ChangeType(0, typeof(T));

                return (T) Convert.ChangeType(_floatDict.GetValueOrDefault(valueKey), typeof(T));
            }

            if (typeof(T) == typeof(string))
            {
                if (_stringDict == null) return (T) Convert.ChangeType("", typeof(T));

                Debug.Log("[SAVESYS] String dict GetValueOrDefault");
                return (T)Convert.ChangeType(_stringDict.GetValueOrDefault(valueKey), typeof(T));
            }

            if (typeof(T) == typeof(bool))
            {
                if(_boolDict == null) return (T) Convert.ChangeType(false, typeof(T));

                return (T) Convert.ChangeType(_boolDict.GetValueOrDefault(valueKey), typeof(T));
            }

            // For any other T, Convert.ChangeType receives null, which yields null for reference
            // types.
            return (T) Convert.ChangeType(null, typeof(T));
        }

        /// <summary>
        /// Values come back in dictionary enumeration order, without their keys. An unsupported T
        /// gets an empty array.
        /// </summary>
        public T[] GetVs<T>()
        {
            if (typeof(T) == typeof(int))
            {
                if (_intDict == null) return new T[0];

                return
                    _intDict
                       .Values.Select(v => (T)
                           Convert.ChangeType(v, typeof(int)))
                       .ToArray();
            }

            if (typeof(T) == typeof(float))
            {
                if (_floatDict == null) return new T[0];

                return
                    _floatDict
                       .Values.Select(v => (T)
                           Convert.ChangeType(v, typeof(float)))
                       .ToArray();
            }

            if (typeof(T) == typeof(string))
            {
                if (_stringDict == null) return new T[0];

                return
                    _stringDict
                       .Values.Select(v => (T)
                           Convert.ChangeType(v, typeof(string)))
                       .ToArray();
            }

            if (typeof(T) == typeof(bool))
            {
                if (_boolDict == null) return new T[0];

                return
                    _boolDict
                       .Values.Select(v => (T)
                           Convert.ChangeType(v, typeof(bool)))
                       .ToArray();
            }

            return new T[0];
        }

        /// <summary>
        /// The map is chosen by T. Removing an absent key changes nothing, but the container is
        /// still marked touched.
        /// </summary>
        public void RemoveV<T>(string valueKey)
        {
            if (typeof(T) == typeof(int)) 
                SaveSysContainerProcessor.RemoveValue(_intDict, ref intValues, valueKey);
            
            if (typeof(T) == typeof(float)) 
                SaveSysContainerProcessor.RemoveValue(_floatDict, ref floatValues, valueKey);
            
            if (typeof(T) == typeof(string)) 
                SaveSysContainerProcessor.RemoveValue(_stringDict, ref stringValues, valueKey);
            
            if (typeof(T) == typeof(bool)) 
                SaveSysContainerProcessor.RemoveValue(_boolDict, ref boolValues, valueKey);
            Touch();
        }

        public void SetKey(string containerKey) => key = containerKey;
    }
}
