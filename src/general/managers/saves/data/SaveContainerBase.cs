/*
 * Abstract base for keyed save containers that implement ISaveSys. The public SetV, GetV, GetVs,
 * RemoveV and Parse methods forward to protected abstract hooks that subclasses implement. A
 * touched flag records unsaved changes. Two protected helpers update a dictionary and rebuild its
 * matching serializable pair array. SaveContainerSingle<T1> is the concrete variant that stores a
 * single value type.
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
    public abstract class SaveContainerBase : ISaveSys
    {
        bool   _isTouched;

        /// <summary>
        /// This field is private and lacks [SerializeField], so Serialize leaves it out of the
        /// JSON, and parsing keeps whatever key the instance already has.
        /// </summary>
        string _containerKey;

        protected         abstract ISaveSys                  ParseContainer(string    cfg);
        protected         abstract void            SetValue<T>(string valueKey, T val);
        protected         abstract             T[] GetValues<T>();
        protected         abstract void    RemoveValue<T>(string valueKey);
        protected         abstract T       GetValue<T>(string    levelKey);

        protected SaveContainerBase(string containerKey)
        {
            _containerKey = containerKey;
        }
        
        public bool IsTouched()      => _isTouched;
        public bool Touch()          => _isTouched = true;
        public bool UnTouch()        => _isTouched = false;
        public string GetKey()       => _containerKey;
        public string Serialize()    => JsonUtility.ToJson(this);
        public void SetKey(string key) => _containerKey = key;

        public ISaveSys Parse(string cfg) => ParseContainer(cfg);

        /// <summary>
        /// The touched flag is set after the hook returns, even when a subclass chose to ignore the
        /// value.
        /// </summary>
        public void SetV<T>(string valueKey, T val)
        {
            SetValue(valueKey, val);
            Touch();
        }

        /// <summary>
        /// An existing key is overwritten. The whole pair array is then regenerated in dictionary
        /// enumeration order. This helper does not touch the container; SetV does.
        /// </summary>
        protected void SetValue<T>(Dictionary<string, T> dict, out Pair<string, T>[] values,
                                   string                valueKey, T            val)
        {
            dict[valueKey] = val;
            values         = dict.Select(v => new Pair<string, T>(v.Key, v.Value)).ToArray();
        }

        /// <summary>
        /// Unlike SetValue, this helper marks the container touched itself. Removing a missing key
        /// leaves the dictionary as it was but still sets the flag.
        /// </summary>
        protected void RemoveValue<T>(Dictionary<string, T> dict, out Pair<string, T>[] values, string valueKey)
        {
            dict.Remove(valueKey);
            values = dict.Select(v => new Pair<string, T>(v.Key, v.Value)).ToArray();
            Touch();
        }

        public T    GetV<T>(string    valueKey) => GetValue<T>(valueKey);
        public T[]  GetVs<T>()                  => GetValues<T>();
        /// <summary>
        /// RemoveV sets no flag directly and relies on the subclass calling the RemoveValue helper.
        /// </summary>
        public void RemoveV<T>(string valueKey) => RemoveValue<T>(valueKey);
    }

    [Serializable]
    public class SaveContainerSingle<T1> : SaveContainerBase
    {
        [SerializeField]
        public Pair<string, T1>[] valuePairs;

        protected Dictionary<string, T1> valueDict = new Dictionary<string, T1>();

        /// <summary>
        /// valuePairs starts as an empty array rather than null.
        /// </summary>
        public SaveContainerSingle(string containerKey) : base(containerKey)
            => valuePairs = Array.Empty<Pair<string, T1>>();

        protected override ISaveSys ParseContainer(string cfg)
        {
            // The dictionary is replaced by the one built from the parsed pairs.
            var parsed = JsonUtility.FromJson<SaveContainerSingle<T1>>(cfg);
            valuePairs = parsed.valuePairs;
            valueDict = parsed.valuePairs.ToDictionary();
            Debug.Log($"SaveContainerSingle Parsed, layer Dict:{valueDict.Print("\n")}");
            return this;
        }

        protected override void SetValue<T>(string valueKey, T val)
        {
            // val is converted to T1 with Convert.ChangeType, which throws if no conversion
            // exists.
            SetValue(valueDict, out valuePairs, valueKey, (T1)Convert.ChangeType(val, typeof(T1)));
        }

        protected override T[] GetValues<T>()
        {
            if (valueDict == null)          return new T[0] {  };

            return valueDict.Values.Select(v => (T)Convert.ChangeType(v, typeof(T))).ToArray();
        }

        protected override void RemoveValue<T>(string valueKey)
        {
            RemoveValue(valueDict, out valuePairs, valueKey);
        }

        protected override T GetValue<T>(string levelKey)
        {
            if (valueDict == null)
            {
                Debug.LogError($"Save container tried to get value, but dictionary is null");
                return (T) Convert.ChangeType(null, typeof(T));
            }
            
            // A missing key gives default(T1), which is then converted to T.
            return (T) Convert.ChangeType(valueDict.GetValueOrDefault(levelKey), typeof(T));
        }
    }
}
