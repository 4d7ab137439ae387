/*
 * Holds backpack contents keyed by string for the save system. The serialized valuePairs array is
 * what goes to JSON, and valueDict mirrors it for lookups. Parsing fills both, and setting or
 * removing a value updates the dictionary and rebuilds the array through base-class helpers.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.tools;
using logic;
using UnityEngine;

namespace general.managers.saves.data
{
    public class BackPackSaveContainer : SaveContainerBase
    {
        /// <summary>
        /// JsonUtility does not serialize dictionaries, so this array is the only form that reaches
        /// the file.
        /// </summary>
        [SerializeField]
        protected Pair<string, VirtualBackpackContent>[] valuePairs;
    
        protected Dictionary<string, VirtualBackpackContent> valueDict = new Dictionary<string, VirtualBackpackContent>();
    
        public BackPackSaveContainer(string containerKey) : base(containerKey)
        {
            valuePairs = Array.Empty<Pair<string, VirtualBackpackContent>>();
        }
    
        protected override ISaveSys ParseContainer(string cfg)
        {
            BackPackSaveContainer backPackSaveContainer = JsonUtility.FromJson<BackPackSaveContainer>(cfg);
            
            valuePairs = backPackSaveContainer.valuePairs;
            // The dictionary is rebuilt from the parsed pairs, because only the array survives
            // deserialization.
            valueDict = backPackSaveContainer.valuePairs.ToDictionary();
            
            
            Debug.Log($"SaveContainerSingle Parsed, layer Dict:{valueDict.Print("\n")}");
            
            return this;
        }
        
        protected override void SetValue<T>(string valueKey, T val)
        {
            // The value must already be a VirtualBackpackContent; the cast is needed only to pass
            // the generic argument to the typed helper.
            SetValue(valueDict, out valuePairs, valueKey, (VirtualBackpackContent)Convert.ChangeType(val, typeof(VirtualBackpackContent)));
        }
    
        protected override T[] GetValues<T>()
        {
            if (valueDict == null)
            {
                return Array.Empty<T>();
            }
            
            T[] res = new T[valueDict.Values.Count];

            int i = 0;
            
            foreach (VirtualBackpackContent value in valueDict.Values)
            {
                res[i] = (T)Convert.ChangeType(value, typeof(T));
                
                i++;
            }

            return res;
        }
    
        protected override void RemoveValue<T>(string valueKey)
        {
            RemoveValue(valueDict, out valuePairs, valueKey);
        }
    
        protected override T GetValue<T>(string levelKey)
        {
            if (valueDict == null)
            {
                Debug.LogError("Save container tried to get value, but dictionary is null");

                return (T)Convert.ChangeType(null, typeof(VirtualBackpackContent));
            }
            
            // A missing key gives the dictionary's default instead of throwing.
            return (T)Convert.ChangeType(valueDict.GetValueOrDefault(levelKey), typeof(VirtualBackpackContent));
        }
    }
}
