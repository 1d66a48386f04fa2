/// <summary>
/// Maps a skillset ID to four skill IDs: basic attack, then three skills.
/// </summary>
public interface ISkillsetProvider
{
    (int, int, int, int) LoadSkillset(int pID);
}
