/*
 * On Start, sets the canvases found under Tab_1, Tab_2 and Tab_3 to sorting order 1, then forces
 * every canvas to update.
 */
using UnityEngine;
using Utilities;

namespace ui.common
{
	public class ForcedCanvasUpdater : MonoBehaviour
	{
		void Start()
		{
			foreach (var canvas in transform.FindComponents<Canvas>("Tab_1", "Tab_2", "Tab_3"))
			{
				canvas.sortingOrder = 1;
			}
			Canvas.ForceUpdateCanvases();
		}
	
		void Update()
		{
		
		}
	}
}
