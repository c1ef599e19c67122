/*
 * Links a mission chest id to a chest id and the mission points it requires.
 */
namespace ClashOfClickers.Documents
{
	public class DocMissionChest 
	{
		public int Id { get; set; }
		public int ChestId { get; set; }
		public int MissionPointsRequired { get; set; }
	}
}
