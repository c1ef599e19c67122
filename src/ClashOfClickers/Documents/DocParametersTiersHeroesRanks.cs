/*
 * Serializable table of hero rank parameters per tier. Each property is an array of starting
 * values, factors, exponents or goals for health, damage, experience, revive and add-life timing,
 * or apple revive values.
 */
namespace ClashOfClickers.Documents
{
	using System;

	[Serializable]
	public class DocParametersTiersHeroesRanks
	{
		public float []		HealthStarting						{ get; set; }
		public float []		HealthFactor						{ get; set; }
		public float []		HealthExp							{ get; set; }

		public float []		DamageStarting						{ get; set; }
		public float []		DamageFactor						{ get; set; }
		public float []		DamageExp							{ get; set; }

		/// <summary>
		/// The two experience arrays and ApplesReviveStarting are int arrays; the rest are float.
		/// </summary>
		public int []		ExperiencePointsFactor				{ get; set; }
		public int []		ExperiencePointsGoal				{ get; set; }

		public float []		TimeReviveStarting					{ get; set; }
		public float []		TimeReviveFactor					{ get; set; }

		public float []		TimeAddLifeStarting					{ get; set; }
		public float []		TimeAddLifeFactor					{ get; set; }

		public int []		ApplesReviveStarting				{ get; set; }
		public float []		ApplesAddReviveSumator				{ get; set; }
	}
}
