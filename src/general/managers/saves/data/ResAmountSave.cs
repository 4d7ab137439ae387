/*
 * Saves resource amounts for map nodes. Records are grouped by a layer key, and each record is
 * identified by a parent coordinate plus a cell coordinate. Each layer is held twice: as the
 * serialized layerValues pair array that JsonUtility writes, and as the runtime _layerDict lookup.
 * The base-class SetValue and RemoveValue helpers rebuild the array from the dictionary, which
 * keeps the two in step. The static helpers GetAmtByCoords and EditLayer work on a LayerValues
 * copy. EditLayer returns a new struct, which only takes effect once it is stored back with SetV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.tools;
using Random = UnityEngine.Random;

namespace general.managers.saves.data
{
    [Serializable]
    public class ResAmountSave : SaveContainerBase
    {
        /// <summary>
        /// This is the serialized form. It is replaced wholesale from _layerDict after every set or
        /// remove, so edit the dictionary rather than this array.
        /// </summary>
        [SerializeField] Pair<string, LayerValues>[] layerValues;

        public string LayerValuesPrint()
        {
            return layerValues.Print("\n");
        }

        [Serializable]
        internal struct AmountValues
        {
            /// <summary>
            /// currAmt is the stored amount. parentCoord and cellCoord together identify the
            /// record; the helpers below treat a second record with the same pair as an error.
            /// </summary>
            public int    currAmt;
            public int2 parentCoord;
            public int2 cellCoord;

            public AmountValues(int currAmt, int2 parentCoord, int2 cellCoord)
            {
                this.currAmt     = currAmt;
                this.parentCoord = parentCoord;
                this.cellCoord   = cellCoord;
            }

            public override string ToString()
                => $"{Ext.Col(nameof(AmountValues), ClrUtil.Struct)} [[{parentCoord}]] [{cellCoord}] ({currAmt})";
        }

        [Serializable]
        internal struct LayerValues
        {
            public string           layerKey;
            public AmountValues[] nodeAmounts;

            public LayerValues(string layerKey, params AmountValues[] nodeAmounts)
            {
                this.layerKey    = layerKey;
                this.nodeAmounts = nodeAmounts;
            }

            public override string ToString()
            {
                return
                    $"{Ext.Col(nameof(LayerValues), ClrUtil.Struct)} [{layerKey}]:\n{nodeAmounts.Print("\n")}";
            }
        }

        /// <summary>
        /// This lookup lives at runtime only and is rebuilt from layerValues in ParseContainer.
        /// </summary>
        Dictionary<string, LayerValues> _layerDict = new Dictionary<string, LayerValues>();

        public ResAmountSave(string containerKey): base(containerKey) { }

        /// <summary>
        /// LayerValues is a struct held by value in the dictionary, so the record array is copied,
        /// extended and written back as a new struct. The dictionary indexer throws if layerKey is
        /// absent. Duplicate coordinates are not checked here.
        /// </summary>
        void AddNodeCell(string layerKey, AmountValues nodeAv)
        {
            var newV = _layerDict[layerKey].nodeAmounts.ToList();
            newV.Add(nodeAv);
            _layerDict[layerKey] = new LayerValues(layerKey, newV.ToArray());
        }

        protected override ISaveSys ParseContainer(string cfg)
        {
            // The JSON is parsed into a separate instance, and its array is then copied into this
            // one.
            var parsed = JsonUtility.FromJson<ResAmountSave>(cfg);
            layerValues = parsed.layerValues;
            _layerDict  = parsed.layerValues.ToDictionary();
            Debug.Log($"[RES NODE VALUES] Parsed, layer Dict:{_layerDict.Print("\n")}");
            return this;
        }

        protected override void SetValue<T>(string valueKey, T val)
        {
            // Only LayerValues values are stored; any other type is ignored, although SetV still
            // marks the container touched.
            if (val is LayerValues)
                this.SetValue(_layerDict, out layerValues, valueKey, (LayerValues) Convert.ChangeType(val, typeof(LayerValues)));
        }

        protected override T[] GetValues<T>()
        {
            // Callers asking for any type other than LayerValues get an empty array.
            if (typeof(T) != typeof(LayerValues)) return new T[0];
            if (_layerDict == null) return new T[0];

            var resArr = new T[_layerDict.Values.Count];

            int i = 0;
            foreach (var value in _layerDict.Values)
            {
                // Each value already is a LayerValues, so Convert.ChangeType returns it unchanged.
                // The cast to T succeeds because T was checked above.
                resArr[i] = (T) Convert.ChangeType(value, typeof(LayerValues));
                ++i;
            }

            return resArr;
        }

        protected override void RemoveValue<T>(string valueKey)
        {
            if (typeof(T) == typeof(LayerValues))
                this.RemoveValue(_layerDict, out layerValues, valueKey);
        }

        protected override T GetValue<T>(string levelKey)
        {
            if (typeof(T) == typeof(LayerValues))
            {
                // With no dictionary, the result is a placeholder layer holding one default
                // record: amount 0 at zero coordinates.
                if (_layerDict == null)
                    return (T) Convert.ChangeType(new LayerValues(levelKey, new AmountValues[1]), typeof(T));

                // A missing key yields default(LayerValues), with a null layerKey and null
                // nodeAmounts.
                return (T) Convert.ChangeType(_layerDict.GetValueOrDefault(levelKey), typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// Returns the amount of the single record matching both coordinates, or -1 after logging
        /// an error. Example: a layer with the record (5, parent [0,0], cell [1,2]) gives 5 for
        /// [0,0]/[1,2], and -1 for [0,0]/[2,2].
        /// </summary>
        internal static int GetAmtByCoords(int2 rNodeParentCoords, int2 cellCoords, LayerValues layerV)
        {
            var amtVArr = layerV.nodeAmounts
                                .Where(v => v.parentCoord.Equals(rNodeParentCoords) && v.cellCoord.Equals(cellCoords))
                                .ToArray();
            
            if(amtVArr.Length == 0)
            {
                Debug.LogError($"Node on coordinates [{rNodeParentCoords} : {cellCoords}] not Found!");
                return -1;
            }

            if (amtVArr.Length > 1)
            {
                Debug.LogError($"Several nodes on coordinates [{rNodeParentCoords} : {cellCoords}]!");
                return -1;
            }

            return amtVArr[0].currAmt;
        }

        public override string ToString()
        {
            return base.ToString() + $" [{GetKey()}]";
        }

        /// <summary>
        /// Inserts a record or replaces its amount, working on a copied list so edLv's array is
        /// left as it was. Example: for a layer holding (5, [0,0], [1,2]), calling EditLayer with
        /// [0,0], [1,2] and 3 returns a layer holding (3, [0,0], [1,2]). If more than one record
        /// matches, the layer is returned unmodified.
        /// </summary>
        internal static LayerValues EditLayer(LayerValues edLv, int2 parentCoord, int2 cellCoord, int amt)
        {
            var newNodeAmounts = edLv.nodeAmounts.ToList();
            var modNodeArr = newNodeAmounts
                                       .Where(v => v.parentCoord.Equals(parentCoord) && v.cellCoord.Equals(cellCoord))
                                       .ToArray();

            if (modNodeArr.Length == 0)
            {
                newNodeAmounts.Add(new AmountValues(amt, parentCoord, cellCoord));
                return new LayerValues(edLv.layerKey, newNodeAmounts.ToArray());
            }

            if (modNodeArr.Length > 1)
            {
                Debug.LogError(
                               $"Multiple nodes on the same cell");
                return edLv;
            }

            // List.Remove compares structs field by field and drops the first equal record. The
            // replacement is appended, so the edited record moves to the end.
            newNodeAmounts.Remove(modNodeArr[0]);
            newNodeAmounts.Add(new AmountValues(amt, parentCoord, cellCoord));

            return new LayerValues(edLv.layerKey, newNodeAmounts.ToArray());
        }
    }
}
