/*
 * Places a pooled UI particle effect over the center of a RectTransform, then deactivates it after
 * its longest child particle duration. PlayParticles asks SimplePool for a free object keyed by
 * the enum that GetPoolEnumType reports. It positions and scales that object, then starts the
 * coroutine that later switches it off. Nothing happens if no free object is returned.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ClashOfClickers.UI
{
	public class UIParticleSystemSpawner : SimplePool
	{
		public enum ParticleType
		{
			ParticlesUI_01,
			ParticlesUI_02,
			ParticlesUI_03
		}

		private Vector3[] _graphicCorners = new Vector3[4];

		private Vector2 _center;

		public void PlayParticles(ParticleType particleSystemType, RectTransform particlesPosition, Vector3 scale)
		{
			GameObject gameObject = GiveFreeObject(particleSystemType);
			if (!(gameObject != null))
			{
				return;
			}
			RectTransform component = gameObject.GetComponent<RectTransform>();
			// GetWorldCorners fills the corners as bottom-left, top-left, top-right, bottom-right.
			// X is therefore averaged along the bottom edge (0 and 3) and y along the left edge (0
			// and 1). For example, corners spanning x 10..30 and y 5..25 give a center of (20,
			// 15).
			particlesPosition.GetWorldCorners(_graphicCorners);
			_center.x = (_graphicCorners[0].x + _graphicCorners[3].x) / 2f;
			_center.y = (_graphicCorners[0].y + _graphicCorners[1].y) / 2f;
			component.position = _center;
			component.localScale = scale;
			StartCoroutine(ReleaseParticleSystemPoolObjDelayed(gameObject));
		}

		protected override Type GetPoolEnumType()
		{
			return typeof(ParticleType);
		}

		private IEnumerator ReleaseParticleSystemPoolObjDelayed(GameObject poolObj)
		{
			ParticleSystem[] componentsInChildren = poolObj.GetComponentsInChildren<ParticleSystem>();
			float maxDuration = 0f;
			ParticleSystem[] array = componentsInChildren;
			foreach (ParticleSystem particleSystem in array)
			{
				if (particleSystem.main.duration > maxDuration)
				{
					maxDuration = particleSystem.main.duration;
				}
			}
			// Waits for the longest main duration among child systems, with particle lifetime not
			// counted. With no ParticleSystem children the wait is zero seconds.
			yield return new WaitForSeconds(maxDuration);
			poolObj.SetActive(value: false);
		}
	}
}
