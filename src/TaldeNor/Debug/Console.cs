using UnityEngine;
using System;

namespace TaldeNor.Debug
{
	/// <summary>
	/// Font and row height differ between the editor and a device, so rows stay readable at each
	/// screen density.
	/// </summary>
	public class Console : MonoBehaviour
	{
		#region Public Attributes

		#endregion

		#region Private Attributes

		[SerializeField] 
		private Font _fontOnUnity;
		[SerializeField] 
		private Font _fontOnDevice;
		[SerializeField] 
		private int _rowHeightOnUnity = 20;
		[SerializeField] 
		private int _rowHeightOnDevice = 40;
			
		#endregion

		#region Events

		/// <summary>
		/// Has the same signature as AlleTroDebug.AssertEventHandler, so it can be subscribed to
		/// AlleTroDebug.OnAssert.
		/// </summary>
		private void OnAssert(string message)
		{

		}
		#endregion
	}
}
