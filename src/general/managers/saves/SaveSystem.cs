/*
 * Keeps game state in named containers that implement ISaveSys, each loaded from and written to
 * its own JSON file under a saveData folder in Application.persistentDataPath. Init creates that
 * folder and registers the fixed containers plus one container per level resource and building
 * key, reading any existing file into each. It then starts a coroutine that writes changed
 * containers back to disk. Public properties and setters pass through the SetV/GetV helpers, which
 * find a container by its key string and delegate to it. Until Init has registered a container,
 * lookups into it log an error and return a default.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using general.managers.saves.data;
using logic;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.tools;
using world.building.data;
using world.land.environment.craft;

namespace general.managers.saves
{
    public static class SaveSystem
    {
        /// <summary>
        /// Not read anywhere in this class; warningToggles holds strings, so callers may store
        /// these names there.
        /// </summary>
        public enum WarningToggleAction
        {
            DropItemOnGround
        }

        private static char _sep = Path.DirectorySeparatorChar;
        /// <summary>
        /// Folder holding every save file; each container is written to "TestSave_&lt;key&gt;.json"
        /// inside it, for example saveData/TestSave_General.json.
        /// </summary>
        private static string _savePath = Application.persistentDataPath + "" + $"{_sep}" + "saveData";
        
        
        /// <summary>
        /// Registry of every loaded container, searched linearly by key on each read and write;
        /// filled by SaveMarking and SetResNodeValues.
        /// </summary>
        private static List<ISaveSys> _saveDatas = new List<ISaveSys>();

        public static int collectedItems
        {
            get { return GetV<int>(SaveSystemKeys.General, "CollectedItems"); }
            set { SetV(SaveSystemKeys.General, "CollectedItems", value); }
        }

        /// <summary>
        /// Stored under the General container with the key "TestMap", alongside collectedItems and
        /// the list properties below.
        /// </summary>
        public static string testMap
        {
            get { return GetV<string>(SaveSystemKeys.General, "TestMap"); }
            set
            {
                Debug.Log("Set Ground Data");
                SetV(SaveSystemKeys.General, "TestMap", value);
            }
        }
        
        public static string playerBackpackContent
        {
            get { return GetV<string>(SaveSystemKeys.General, "PlayerBackpackContent1"); }
            set
            {
                SetV(SaveSystemKeys.General, "PlayerBackpackContent1", value);
            }
        }

        /// <summary>
        /// An empty backpack has its entry removed instead of being stored, so only backpacks
        /// holding items appear in the Backpacks file.
        /// </summary>
        public static void SetVbpContent(VirtualBackpackBase vbp)
        {
            if (vbp.CurrentAmount() > 0)
            {
                SetVRoutine(vbp.Tag, new VirtualBackpackContent(vbp), SaveSystemKeys.Backpacks.ToString());
            }
            else
            {
                RemoveVRoutine<VirtualBackpackContent>(vbp.Tag, SaveSystemKeys.Backpacks.ToString());
            }
        }

        public static void SetCraftState(CraftingMachine craftingMachine)
        {
            // The container comes from the machine's own SaveKey, so forges and workbenches land
            // in different files while sharing this method.
            SetVRoutine(craftingMachine.tag, craftingMachine.GetState(), craftingMachine.SaveKey().ToString());
        }

        /// <summary>
        /// The building's location pair, serialized to JSON, is the value key, so one container per
        /// map layer holds a state for each footprint.
        /// </summary>
        public static void SetConstructionState(string mapLayerKey, ConstructionState constrState, Pair<int2, int2> buildingLocation)
        {
            SetV(mapLayerKey, buildingLocation.ToJson(), constrState);
        }

        public static ConstructionState[] GetConstructionStates(string mapLayerKey)
        {
            // Returns every state in the layer's container, or an empty array when no container
            // has that key.
            return GetValuesRoutine<ConstructionState>(mapLayerKey);
        }
        
        public static ConstructionState GetConstructionState(string mapLayerKey, Pair<int2, int2> buildingLocation)
        {
            return GetV<ConstructionState>(mapLayerKey, buildingLocation.ToJson());
        }

        public static T GetInterItemState<T>(string tag, SaveSystemKeys saveSystemKey) where T : struct
        {
            return GetV<T>(saveSystemKey, tag);
        }

        public static VirtualBackpackContent GetVbpContent(string tag)
        {
            return GetV<VirtualBackpackContent>(SaveSystemKeys.Backpacks, tag);
        }
        
        private static void SetV<T>(SaveSystemKeys storageKey, string valueKey, T val)
        {
            SetVRoutine(valueKey, val, storageKey.ToString());
        }
        
        private static void RemoveV<T>(SaveSystemKeys storageKey, string valueKey)
        {
            RemoveVRoutine<T>(valueKey, storageKey.ToString());
        }
        
        private static void SetV<T>(string storageKey, string valueKey, T val)
        {
            SetVRoutine(valueKey, val, storageKey);
        }
        
        /// <summary>
        /// The loop has no break, so if two containers share a key the later one receives the
        /// value; a missing container only logs an error and the value is dropped.
        /// </summary>
        private static void SetVRoutine<T>(string valueKey, T val, string storageKeyS)
        {
            ISaveSys targetSaveDt = null;
        
            for (int i = 0; i < _saveDatas.Count; i++)
            {
                ISaveSys sd = _saveDatas[i];
                
                if (sd.GetKey() == storageKeyS)
                {
                    targetSaveDt = sd;
                }    
            }
        
            if (targetSaveDt == null)
            {
                Debug.LogError($"Save error! Storage Key {storageKeyS} not found in {"SetVRoutine".Col(ClrUtil.Method)}");
                
                return;
            }
        
            targetSaveDt.SetV(valueKey, val);
        }
        
        private static void RemoveVRoutine<T>(string valueKey, string storageKeyS)
        {
            // Unlike SetVRoutine, this picks the first container with a matching key.
            ISaveSys targetSaveDt = _saveDatas.FirstOrDefault(v => v.GetKey() == storageKeyS );
        
            if (targetSaveDt == null)
            {
                Debug.LogError($"Save error!");
        
                return;
            }
        
            targetSaveDt.RemoveV<T>(valueKey);
        }
        
        /// <summary>
        /// Same as the string overload but also logs the value read, which is why the enum-keyed
        /// properties are noisier in the log.
        /// </summary>
        private static T GetV<T>(SaveSystemKeys storageKey, string valueKey)
        {
            T dynVal = GetVRoutine<T>(storageKey.ToString(), valueKey);

            Debug.Log($"[SAVESYS] dynamic Value of GetV of [{valueKey}]: [{dynVal}], type: {typeof(T)}");
            return dynVal;
        }
        
        private static T GetV<T>(string storageKey, string valueKey)
        {
            return GetVRoutine<T>(storageKey, valueKey);
        }
        
        /// <summary>
        /// Logs the known keys before the lookup, so a missing container error can be checked
        /// against what is registered.
        /// </summary>
        private static T GetVRoutine<T>(string storageKeyS, string valueKey)
        {
            Debug.Log($"[SAVESYS] Try get value " + valueKey + " from " + storageKeyS + ", saveData keys: " + _saveDatas.Select(sd  => sd.GetKey()).Print("\n"));
            
            Debug.Log($"[SAVESYS] SaveData keys: " + _saveDatas.Select(sd => sd.GetKey()).Print("\n"));
            ISaveSys valueSaveData = _saveDatas.FirstOrDefault(v => v.GetKey() == storageKeyS);        
            
            Debug.Log($"[SAVESYS] " + valueKey + " dt file: " +  valueSaveData.IsNull());
            
            if (valueSaveData == null)
            {
                Debug.LogError($"{"GetV".Col(ClrUtil.Method)} Load error! Doesn't has {storageKeyS} of key {valueKey}");
                
                return default;
            }
        
            // What is returned for a value key the container lacks is left to that container's
            // GetV.
            return valueSaveData.GetV<T>(valueKey);
        }

        private static T[] GetValuesRoutine<T>(string storageKeyS)
        {
            Debug.Log($"[SAVESYS] GetValuesRoutine targetKey: " + storageKeyS + ", all keys: \n" + _saveDatas.Select(sd => sd.GetKey()).Print("\n"));
            
            ISaveSys valueSaveData = _saveDatas.FirstOrDefault(v => v.GetKey() == storageKeyS);
            
            if (valueSaveData == null)
            {
                Debug.LogError($"{"GetValuesRoutine".Col(ClrUtil.Method)} Load error! Doesn't has {storageKeyS}");
                
                return Array.Empty<T>();
            }

            return valueSaveData.GetVs<T>();
        }
        
        private static bool TryGetV<T>(SaveSystemKeys storageKey, string valueKey, out T res)
        {
            return TryGetVr(valueKey, out res, storageKey.ToString());
        }

        private static bool TryGetV<T>(string storageKey, string valueKey, out T res)
        {
            return TryGetVr(valueKey, out res, storageKey);
        }
        
        /// <summary>
        /// Returns true as soon as the container exists, even if it holds nothing under valueKey;
        /// res is then whatever the container's GetV yields.
        /// </summary>
        private static bool TryGetVr<T>(string valueKey, out T res, string storageKeyS)
        {
            ISaveSys valueSaveData = _saveDatas.FirstOrDefault(v => v.GetKey() == storageKeyS);
            
            if (valueSaveData == null)
            {
                Debug.LogError($"{"TryGetVr".Col(ClrUtil.Method)} Load error! Doesn't has {storageKeyS} of key {valueKey}");
                
                res = default;
                
                return false;
            }
        
            res = valueSaveData.GetV<T>(valueKey);
            
            return true;
        }
        /// <summary>
        /// The parsed list is cached on first read; the setter stores the list it is given as the
        /// cache, so callers may change the returned list and hand it back to the setter.
        /// </summary>
        public static List<string> vbpGeneralTags
        {
            // The stored string is read on every call, but it is parsed only while the cache is
            // null; afterwards the cached list is returned unchanged.
            get
            {
                string dtTags = GetV<string>(SaveSystemKeys.General, "VbpTags");

                // An absent or empty stored string gives a fresh empty list, which then becomes
                // the cache.
                return _vbpGeneralTags ??= dtTags.IsNullOrEmpty() ? new List<string>() : 
                    JsonUtility.FromJson<WrapArray<string>>(dtTags).items.ToList();
            }

            set
            {
                _vbpGeneralTags = value;
                // The list is wrapped in WrapArray so JsonUtility, which cannot serialize a
                // top-level list, can write it.
                SetV(SaveSystemKeys.General, "VbpTags", new WrapArray<string>(value).ToJson());
            }
        }
        
        private static List<string> _vbpGeneralTags;

        /// <summary>
        /// Cached after first read and kept by the setter in the same way as vbpGeneralTags.
        /// </summary>
        public static List<string> warningToggles
        {
            get
            {
                string wrTgsJson = GetV<string>(SaveSystemKeys.General, "WarningToggles");

                return _warningToggles ??= wrTgsJson.IsNullOrEmpty() ? new List<string>() : 
                    JsonUtility.FromJson<WrapArray<string>>(wrTgsJson).items.ToList();
            }

            set
            {
                _warningToggles = value;
                SetV(SaveSystemKeys.General, "WarningToggles", new WrapArray<string>(value).ToJson());
            }
        }
        
        private static List<string> _warningToggles;

        public static void Init()
        {
            // Repeated calls are ignored once initialized, and nothing happens while Run is not
            // yet initialized, so callers may retry later.
            if (_inited || !Run.inited) {
                return;
            }
            
            Validate();
            AddSaveMarkings();
            
            // The coroutine runs on the Runner instance, so saving stops if that object is
            // destroyed.
            Runner.Instance.StartCoroutine(DelayedWrite());

            // Set only after registration and the writer start, so an early return above leaves
            // Init callable again.
            _inited = true;
        }

        private static bool _inited = false;

        private static void AddSaveMarkings()
        {
            // General must be registered first: levelResourceList and levelBuildingList below are
            // read from it, and reading them earlier would log a load error and yield empty lists.
            SaveMarking(SaveSystemKeys.General.ToString(), new SaveSysContainer(SaveSystemKeys.General.ToString()));
            SaveMarking(SaveSystemKeys.Backpacks.ToString(), new SaveContainerSingle<VirtualBackpackContent>(SaveSystemKeys.Backpacks.ToString()));
            SaveMarking(SaveSystemKeys.CraftForges.ToString(), new SaveContainerSingle<CraftMachineState>(SaveSystemKeys.CraftForges.ToString()));
            SaveMarking(SaveSystemKeys.Workbenches.ToString(), new SaveContainerSingle<CraftMachineState>(SaveSystemKeys.Workbenches.ToString()));
            SaveMarking(SaveSystemKeys.ConstructionSites.ToString(), new SaveContainerSingle<ConstructionState>(SaveSystemKeys.ConstructionSites.ToString()));

            Debug.Log("[SAVESYS] Try get LevelResourceList");
            List<string> resList = levelResourceList;
            Debug.Log($"[SAVESYS] levelResourceList: " + resList.IsNull());
            
            if (resList.Count > 0)
            {
                Debug.Log("Parse levelResourceList: " + resList.Print(", "));
            
                // Each listed resource key gets its own ResAmountSave container and file.
                resList.ForEach(rlItem =>
                {
                    SaveMarking(rlItem, new ResAmountSave(rlItem));
                });
            }
            
            List<string> bldgList = levelBuildingList;
            if (bldgList.Count > 0)
            {
                Debug.Log("Parse levelBuildingList: " + bldgList.Print(", "));
            
                bldgList.ForEach(rlItem =>
                {
                    SaveMarking(rlItem, new SaveContainerSingle<ConstructionState>(rlItem));
                });
            }
        }

        private static void SaveMarking(string svKey, ISaveSys obj)
        {
            // The key is set before the duplicate check, but if the key is already registered, obj
            // is discarded and the existing container stays.
            obj.SetKey(svKey);

            for (int i = 0; i < _saveDatas.Count; i++)
            {
                if (_saveDatas[i].GetKey() == svKey)
                {
                    return;
                }
            }

            string testStr = "TestSave_" + svKey;
            string path = _savePath + _sep + testStr + ext;
            
            Debug.Log($"Try to find file {path}");

            // Without a file the container keeps its constructed defaults and is only written once
            // something marks it touched.
            if (File.Exists(path))
            {
                string readToStr = "";
                readToStr = File.ReadAllText(path);

                Debug.Log($"Read all text of file {path}:\n{readToStr}");
                
                Debug.Log($"Parsing [{testStr}]:\n{readToStr}");
            
                obj.Parse(readToStr);
            }
            else
            {
                Debug.Log($"[SAVESYS] Save key {svKey} has default object {obj}");
            }
        
            // Added whether or not a file existed, so later SetV calls on this key succeed.
            _saveDatas.Add(obj);
        
            Debug.Log($"[SAVESYS] Marking {svKey} added! Save Datas:\n" +
                      $"{_saveDatas.Select(sd => sd.GetKey()).Print("\n ")}");
        }
        
        private static void Validate()
        {
            // Must run before any container is written, since File.WriteAllText does not create
            // missing folders.
            if (!Directory.Exists(_savePath)) {
                Directory.CreateDirectory(_savePath);
            }
        }

        private const string ext = ".json";

        private static IEnumerator DelayedWrite()
        {
            // The loop never ends: touched containers are written once before and once after the
            // end-of-frame wait. Because the loop then returns straight to the first pass, that
            // pass writes only what changed after the second pass.
            while (true)
            {
                foreach (ISaveSys saveData in _saveDatas)
                {
                    TrySaveItem(saveData);
                }
                
                yield return new WaitForEndOfFrame();

                foreach (ISaveSys saveData in _saveDatas)
                {
                    TrySaveItem(saveData);
                }
            }
        }

        private static void TrySaveItem(ISaveSys saveSys)
        {
            // Untouched containers are skipped, so a container is written only after something has
            // changed it.
            if (!saveSys.IsTouched())
            {
                return;
            }

            WriteSave(saveSys);
            
            // Cleared after the write so the same state is not written again next frame; a
            // throwing write leaves the flag set.
            saveSys.UnTouch();
        }

        private static void WriteSave(ISaveSys saveSys)
        {
            string jsonString = saveSys.Serialize();

            // Uses the same "TestSave_" prefix and extension as SaveMarking, so a written file is
            // found again on the next load.
            string testStr = "TestSave_" + saveSys.GetKey();

            string path = _savePath + _sep + testStr + ext;

            Debug.Log($"Save String ({testStr}):\n{jsonString}");

            File.WriteAllText(path, jsonString);
        }

        public static void SetResNodeValues(int2 parentCoord, int2 cellCoord, int amt, string levelKey = "TestMapResources", string layerKey = "ZeroLevel")
        {
            // Looks up the container named by levelKey; the layer key picks one layer inside it.
            bool hasValues = TryGetV(levelKey, layerKey, out ResAmountSave.LayerValues layerValues);
            
            Debug.Log($"[RES NODE VALUES] (coords: {parentCoord} - {cellCoord}) Failed to get value? {(!hasValues).ColBool()}, " + 
                      $"saveDatas:\n{_saveDatas.Print("\n")}");
            
            // With no such container, a new one is added directly, with no file load and no
            // duplicate check, and it starts with a one-entry layer for this cell.
            if (!hasValues)
            {
                _saveDatas.Add(new ResAmountSave(levelKey));
                SetV(levelKey, layerKey, new ResAmountSave.LayerValues(layerKey, 
                    new[] { new ResAmountSave.AmountValues(amt, parentCoord, cellCoord) }));    
                
                return;
            }
            
            // Otherwise the existing layer is edited for this parent and cell pair and stored back
            // whole.
            ResAmountSave.LayerValues changedValues = ResAmountSave.EditLayer(layerValues, parentCoord, cellCoord, amt);
            
            Debug.Log($"[RES NODE VALUES] Edited layer:\n{changedValues}");
            
            SetV(levelKey, layerKey, changedValues);
        }

        internal static ResAmountSave.LayerValues GetResNodeValues(string levelKey = "TestMapResources", string layerKey = "ZeroLevel")
        {
            return GetV<ResAmountSave.LayerValues>(levelKey, layerKey);
        }

        public static List<string> levelResourceList
        {
            get
            {
                string itmListS = "";

                // A failed read is written to the console and treated like an empty string, giving
                // an empty list.
                try
                {
                     itmListS = GetV<string>(SaveSystemKeys.General, "LevelResourceList");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                Debug.Log($"[SAVESYS] Try Get levelResourceList");
                
                // Unlike vbpGeneralTags, nothing is cached: each get builds a new list, so editing
                // it changes nothing until it is assigned back.
                return itmListS.IsNullOrEmpty() 
                    ? new List<string>() 
                    : JsonUtility.FromJson<WrapArray<string>>(itmListS).items.ToList();
            }
            
            set
            {
                WrapArray<string> toSave = new WrapArray<string>(value);
                
                Debug.Log("levelResourceList set:\n" + value.Print("\n"));
                
                SetV(SaveSystemKeys.General, "LevelResourceList", toSave.ToJson());
                
                // Assigning the list also registers a container for each key; keys already
                // registered are skipped by SaveMarking, so reassigning a grown list only loads
                // the new ones.
                value.ForEach(v =>
                {
                    SaveMarking(v, new ResAmountSave(v));
                });
            }
        }
        
        public static List<string> levelBuildingList
        {
            get
            {
                string itmListS = "";
                
                try
                {
                    itmListS = GetV<string>(SaveSystemKeys.General, "LevelBuildingList");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                
                // Same parsing as levelResourceList: an empty or missing string yields an empty
                // list.
                return itmListS.IsNullOrEmpty() ? new List<string>() : JsonUtility.FromJson<WrapArray<string>>(itmListS).items.ToList();
            }
            
            set
            {
                WrapArray<string> toSave = new WrapArray<string>(value);
                
                Debug.Log("levelBuildingList set:\n" + value.Print("\n"));
                
                SetV(SaveSystemKeys.General, "LevelBuildingList", toSave.ToJson());
                
                value.ForEach(v =>
                {
                    // Each building key gets a ConstructionState container, the same kind
                    // GetConstructionStates reads by map layer key.
                    SaveMarking(v, new SaveContainerSingle<ConstructionState>(v));
                });
            }
        }
    }
}
