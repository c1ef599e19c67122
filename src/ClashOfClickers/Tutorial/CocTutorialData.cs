/*
 * Stores pointer settings, each a radius and an angle, plus a list of float offsets that tutorials
 * fetch by list index.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using ClashOfClickers.UI;

namespace ClashOfClickers.Tutorial
{
	[CreateAssetMenu()]
	public class CocTutorialData : ScriptableObject
	{
		[System.Serializable]
		public class Pointer
		{
			public float	Radius;
			public float 	Angle;
		}

		[SerializeField]
		private List<Pointer>			_pointerData;
		[SerializeField]
		private List<float>				_offsetData;

		/// <summary>
		/// An index outside either list throws ArgumentOutOfRangeException.
		/// </summary>
		public Pointer GetPointer		( int index)
		{
			return _pointerData[ index];
		}

		public float GetOffset			( int index)
		{
			return _offsetData[ index];
		}
	}

}
