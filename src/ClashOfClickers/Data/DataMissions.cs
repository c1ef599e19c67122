/*
 * Turns two sheets of economy data into lists of mission and mission-chest documents, filled once
 * in the constructor. Each row becomes one document, field by field. Whole numbers are cast
 * straight from the row's nodes, ranges go through NumericRange.Parse, and the restriction
 * parameters go through JSON.Deserialize. The lists have private setters, so callers see them
 * exactly as built here.
 */
using System.Collections.Generic;
using ClashOfClickers.Documents;
using GSSNiceJson;
using TaldeNor.Utils;

namespace ClashOfClickers.Data
{
    /// <summary>
    /// The mission documents, read from the "Missions" and "MissionChest" sheets of the economy
    /// data. A missing sheet or a bad row throws.
    /// </summary>
    public class DataMissions
    {
        public List<DocMission> Missions { get; private set; }
        public List<DocMissionChest> MissionChests { get; private set; }

        public DataMissions(JsonNode sheets)
        {
            Missions = new List<DocMission>();
            JsonArray missionRows = sheets[GlobalConstants.Missions] as JsonArray;
            // Walking by index keeps each document at its row's position, so Missions follows the
            // sheet's order.
            for (int i = 0; i < missionRows.Count; i++)
            {
                JsonNode row = missionRows[i];
                DocMission doc = new DocMission();
                doc.Id = (string)row["Id"];
                doc.Type = (string)row["Type"];
                doc.RestrictionType = (string)row["RestrictionType"];
                // A JSON array of strings, for example ["A"]; an empty cell means no parameters.
                string parameters = (string)row["RestrictionParameters"];
                // A blank or absent cell gives an empty list rather than null, so readers can loop
                // over it without a check.
                doc.RestrictionParameters = string.IsNullOrEmpty(parameters) ? new List<string>() : JSON.Deserialize<List<string>>(parameters);
                doc.MinStageReachedToStartMission = (int)row["MinStageReachedToStartMission"];
                doc.TargetAmountRange = NumericRange.Parse((string)row["TargetAmountRange"]);
                doc.RewardType = (string)row["RewardType"];
                doc.RewardAmountRange = NumericRange.Parse((string)row["RewardAmountRange"]);
                doc.ChestMissionPoints = (int)row["ChestMissionPoints"];
                Missions.Add(doc);
            }

            MissionChests = new List<DocMissionChest>();
            JsonArray chestRows = sheets[GlobalConstants.MissionChest] as JsonArray;
            for (int i = 0; i < chestRows.Count; i++)
            {
                JsonNode row = chestRows[i];
                DocMissionChest doc = new DocMissionChest();
                // Unlike a mission's Id, which is read as a string, a chest's Id is read as a
                // number.
                doc.Id = (int)row["Id"];
                doc.ChestId = (int)row["ChestId"];
                doc.MissionPointsRequired = (int)row["MissionPointsRequired"];
                MissionChests.Add(doc);
            }
        }
    }
}
