using System;
using Random = UnityEngine.Random;

// ReSharper disable InconsistentNaming

namespace logic.Environment
{
	/// <summary>
	/// Plain class with no members.
	/// </summary>
	public class ViewBlockerTemp
	{
		
	}
}
