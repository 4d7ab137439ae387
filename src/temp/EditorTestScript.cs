/*
 * Logs in the editor whether the target tile connects to the reference tiles, each time a
 * serialized value changes.
 */
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.tools;

namespace temp
{
	public class EditorTestScript : MonoBehaviour
	{
		[SerializeField] private Pair<int2, int2> targetTile;
		[SerializeField] private Pair<int2, int2>[] refTiles;
	 	
		private void OnValidate()
		{
			// An empty reference list logs an error instead and skips the check.
			if (refTiles.Length == 0)
			{
				Debug.LogError("Ref Tiles is empty");
				return;
			}
			
			Debug.Log("Connection result: " 
			          + NearTileCalc.IsNeighbourTile(targetTile, refTiles).ColBool());			
		}
	}
}
