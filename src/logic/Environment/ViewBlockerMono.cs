using UnityEngine;
// ReSharper disable InconsistentNaming

namespace logic.Environment
{
	/// <summary>
	/// Unity component with no members of its own.
	/// </summary>
	public class ViewBlockerMono : MonoBehaviour
	{
	}
}
