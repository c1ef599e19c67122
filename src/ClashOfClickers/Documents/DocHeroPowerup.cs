/*
 * Hero powerup record holding an id, a name and one float array per level.
 */
using System.Collections.Generic;

namespace ClashOfClickers.Documents
{
	public class DocHeroPowerup
    {
		public DocHeroPowerup(
			int id,
			string name
		)
		{
			Id = id;
			Name = name;
			_valuesPerLevel = new List<float[]>();
		}

	    #region Properties
	    public int								Id					{ get; set; }
	    public string							Name				{ get; set; }
	    public List< float[] >					ValuesPerLevel
	    {
		    get { return _valuesPerLevel; }
		    set { _valuesPerLevel = value; }
	    }
	    #endregion

		/// <summary>
		/// Indexes the list directly, so level 0 is the first entry, and a level at or past Count
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public float[] GetValuesAtLevel( int powerupLevel )
		{
			return _valuesPerLevel[powerupLevel];
		}

		private List<float[]>					_valuesPerLevel;
    }
}
