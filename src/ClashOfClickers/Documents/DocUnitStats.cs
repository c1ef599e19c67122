/*
 * Serializable unit stats: float damage and HP plus CocDouble counterparts for large values.
 */
using System;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	[Serializable]
	public class DocUnitStats
	{
		/// <summary>
		/// Only the private [SerializeField] fields reach Unity's serializer; the BigHp and
		/// BigDamage auto-properties have no serialized backing field.
		/// </summary>
		[SerializeField]
		private float _damage;

		public float Damage
		{
			get { return _damage; }
			set { _damage = value; }
		}

		[SerializeField]
		private float _hp;

		public float Hp
		{
			get { return _hp; }
			set { _hp = value; }
		}

		public CocDouble BigHp { get; set; }
		public CocDouble BigDamage { get; set; }
	}
}
