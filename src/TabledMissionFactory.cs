/*
 * Loads mission data and models from the mission table, draws three daily missions from the
 * daily-pattern table and reads per-day spawner counts. LoadMissionModel wraps LoadMissionData,
 * and LoadDailyMission passes each drawn mission ID through LoadMissionData too.
 */
using UnityEngine;

using Mitatix.GameApp;

using Automation.DataTable;

using System.Linq;
using GenericCol = System.Collections.Generic;

public class TabledMissionFactory : IMissionFactory
{
    DataTable<Mission_TableRow> m_missionTable;
    DataTable<Daily_PatternRow> m_dailyPatternTable;
    DataTable<MonSpawnerWorking_TableRow> m_spawnerTable;

    public TabledMissionFactory()
    {
        m_missionTable = DataTableLoader.GetTable<Mission_TableRow>();
        m_dailyPatternTable = DataTableLoader.GetTable<Daily_PatternRow>();
        m_spawnerTable = DataTableLoader.GetTable<MonSpawnerWorking_TableRow>();
    }

    public MissionData LoadMissionData(int pID)
    {
        Mission_TableRow row = m_missionTable[pID.ToString()];
        // A Reward_Type of 2 sets the boolean argument; the other numeric columns are cast to int.
        return new MissionData(pID, (int)row.Title, (int)row.Mobile_Title, (int)row.Text,(int)row.Mobile_Text, row.Reward_Value, (int)row.MissionPoint, (int)row.Monster_Spawn, row.SpawnPoint, row.Reward_Type == 2, row.Client);
    }

    public MissionModel LoadMissionModel(int pID)
    {
        return new MissionModel(LoadMissionData(pID));
    }

    public MissionData[] LoadDailyMission(int pDate)
    {
        GenericCol::IEnumerable<Daily_PatternRow> dayPatterns = m_dailyPatternTable.Where(row => row.Day == pDate);
        // When no rows exist for the requested day, the rows of the largest Day in the table are
        // used instead, so days past the table's end repeat its last day.
        if (dayPatterns.Any() == false)
        {
            int maxDate = 0;
            foreach (var data in m_dailyPatternTable)
            {
                if (data.Day >= maxDate)
                {
                    maxDate = data.Day;
                }
            }
            dayPatterns = m_dailyPatternTable.Where(row => row.Day == maxDate);
        }
        // Each draw removes the chosen row from this copy, so the three missions come from three
        // different rows. With fewer than three candidates, Range(0, 0) returns 0 and indexing the
        // empty list throws.
        GenericCol::List<Daily_PatternRow> candidates = new GenericCol::List<Daily_PatternRow>(dayPatterns);
        int random = UnityEngine.Random.Range(0, candidates.Count);
        int id = candidates[random].Mission_ID;
        candidates.RemoveAt(random);
        MissionData mission1 = LoadMissionData(id);
        random = UnityEngine.Random.Range(0, candidates.Count);
        id = candidates[random].Mission_ID;
        candidates.RemoveAt(random);
        MissionData mission2 = LoadMissionData(id);
        random = UnityEngine.Random.Range(0, candidates.Count);
        id = candidates[random].Mission_ID;
        candidates.RemoveAt(random);
        MissionData mission3 = LoadMissionData(id);
        return new[] { mission1, mission2, mission3 };
    }

    public int GetDailySpawnerCount(int pDate, int pDifficulty)
    {
        MonSpawnerWorking_TableRow row = null;
        // Dates below the row count are looked up by string key, so date 3 reads row "3". Later
        // dates use the last row by position.
        if(pDate < m_spawnerTable.Count)
        {
            row = m_spawnerTable[pDate.ToString()];
        }
        else
        {
            row = m_spawnerTable.ElementAt(m_spawnerTable.Count - 1);
        }

        switch (pDifficulty)
        {
            case 1: return row.WorkSpawner_num_1;
            case 2: return row.WorkSpawner_num_2;
            case 3: return row.WorkSpawner_num_3;
            case 4: return row.WorkSpawner_num_4;
        }
        // Difficulties outside 1 to 4 log an error and fall back to the first column.
        Debug.LogError($"{pDifficulty} difficulty is not found");
        return row.WorkSpawner_num_1;
    }
}
