/*
 * Plays a short tap burst on a pooled UI object. Rotated particle images fade in and out and move
 * outward along curves, while the background glows fade, then the object deactivates and releases
 * its pool slot. SetupTapFX marks the PoolObj used, positions the object and activates it.
 * Activation fires OnEnable, which starts the coroutine, and UnuseObj at its end hands the object
 * back.
 */
using System.Collections;
using ClashOfClickers.Pooling;
using UnityEngine;
using UnityEngine.UI;

public class TapFX : MonoBehaviour
{
	[System.Serializable]
	public struct SetupParticles
	{
		public Image[] particles;

		public float maxAlpha;

		public float maxVel;
	}

	public float animationTime;

	public AnimationCurve animVel;

	public AnimationCurve animTrans;

	public Image[] backgroundGlow;

	public SetupParticles[] setupParticles;

	private readonly Vector3 vector3Zero = Vector3.zero;

	private PoolObj selfReference;

	private Vector3 initialPos;

	public void SetupTapFX(PoolObj poolObj, Vector3 iniPos)
	{
		selfReference = poolObj;
		selfReference.UseObj();
		base.transform.position = iniPos;
		base.gameObject.SetActive(value: true);
	}

	private void OnEnable()
	{
		StartCoroutine(Animation());
	}

	private IEnumerator Animation()
	{
		float time = 0f;
		// A random start angle, advanced by 360/count per particle, spreads a group evenly around
		// a circle. For example, 4 particles starting at 30° point at 30, 120, 210 and 300
		// degrees. The angle is not reset between groups.
		float angle = Random.Range(0f, 360f);
		for (int i = 0; i < setupParticles.Length; i++)
		{
			for (int j = 0; j < setupParticles[i].particles.Length; j++)
			{
				Color color = setupParticles[i].particles[j].color;
				color.a = 0f;
				setupParticles[i].particles[j].color = color;
				setupParticles[i].particles[j].transform.localPosition = vector3Zero;
				setupParticles[i].particles[j].transform.localRotation = Quaternion.identity;
				setupParticles[i].particles[j].transform.Rotate(new Vector3(0f, 0f, angle));
				angle += 360f / (float)setupParticles[i].particles.Length;
			}
			for (int k = 0; k < backgroundGlow.Length; k++)
			{
				Color color2 = backgroundGlow[k].color;
				color2.a = 0f;
				backgroundGlow[k].color = color2;
			}
		}
		while (time < animationTime)
		{
			for (int l = 0; l < setupParticles.Length; l++)
			{
				for (int m = 0; m < setupParticles[l].particles.Length; m++)
				{
					Color color3 = setupParticles[l].particles[m].color;
					// Both curves are sampled at normalized time 0..1. Each particle moves along
					// its own rotated up axis, so it travels outward in its own direction.
					// Particle alpha is scaled by the group's maxAlpha, while glow alpha uses the
					// curve value unscaled.
					color3.a = setupParticles[l].maxAlpha * animTrans.Evaluate(time / animationTime);
					setupParticles[l].particles[m].color = color3;
					setupParticles[l].particles[m].transform.localPosition += setupParticles[l].maxVel * setupParticles[l].particles[m].transform.up * Time.deltaTime * animVel.Evaluate(time / animationTime);
				}
			}
			for (int n = 0; n < backgroundGlow.Length; n++)
			{
				Color color4 = backgroundGlow[n].color;
				color4.a = animTrans.Evaluate(time / animationTime);
				backgroundGlow[n].color = color4;
			}
			time += Time.deltaTime;
			yield return null;
		}
		// Alphas are forced to zero after the loop so the object is invisible when the pool hands
		// it out again.
		for (int o = 0; o < setupParticles.Length; o++)
		{
			for (int p = 0; p < setupParticles[o].particles.Length; p++)
			{
				Color color5 = setupParticles[o].particles[p].color;
				color5.a = 0f;
				setupParticles[o].particles[p].color = color5;
				setupParticles[o].particles[p].transform.localPosition += setupParticles[o].maxVel * setupParticles[o].particles[p].transform.up * Time.deltaTime * animVel.Evaluate(time / animationTime);
			}
		}
		for (int q = 0; q < backgroundGlow.Length; q++)
		{
			Color color6 = backgroundGlow[q].color;
			color6.a = 0f;
			backgroundGlow[q].color = color6;
		}
		base.gameObject.SetActive(value: false);
		selfReference.UnuseObj();
	}
}
