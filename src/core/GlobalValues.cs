/*
 * Holds shared scene and table name constants plus static vector values; AniSepPlayed is a mutable
 * static list, so its entries persist across scenes until removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core
{
    public class GlobalValues
    {
        public const string MAIN_MENU_SCENE = "Menu Scene";
        public const string MAIN_GAME_SCENE = "GameScene";
        public const string TOOLTIP_TABLE = "TooltipTable";
        public const string MATERIAL_TABLE = "MaterialTable";
        public const string NOTICE_TABLE = "NoticeTable";
        public const string PARTS_TABLE = "Parts Table";
        public const string START_STATION = "0k6rCQRlKfgy";
        
        public static List<string> AniSepPlayed = new List<string>();
        /// <summary>
        /// Readonly copies of Unity's constant vectors; V3Up alone stays writable.
        /// </summary>
        public static readonly Vector3 V3One = Vector3.one;
        public static readonly Vector3 V3Zero = Vector3.zero;
        public static readonly Vector2 V2Zero = Vector2.zero;
        public static Vector3 V3Up = Vector3.up;
    }
}
