/*
 * Builds a player's starting stat set and default weapon ID from the player-default table row
 * keyed by the difficulty number as a string. Both public methods load that table on first use and
 * keep it in one shared field, so either may be called first.
 */
using Mitatix.GameApp;

using Sys = System;

using GenericCol = System.Collections.Generic;

using Automation.DataTable;

namespace Game.Tabled
{
    public class TabledPlayerStatModelFactory : IPlayerStatModelFactory
    {
        private DataTable<PlayerDefaultStat_TableRow> m_table;

        public PlayerStatModel LoadStatModelByDifficulty(int pDifficulty)
        {
            // 테이블이 반드시 추가되어 있도록
            if (m_table == null)
            {
                m_table = DataTableLoader.GetTable<PlayerDefaultStat_TableRow>();
            }

            // The difficulty is used as a string key, so difficulty 2 reads the row whose ID is
            // "2".
            var row = m_table[pDifficulty.ToString()];

            var stats = new GenericCol::List<PlayerStatDecorator>();
            stats.Add(new PlayerStatDecorator(PlayerStatType.Health, row.DefaultPlayer_HP));
            stats.Add(new PlayerStatDecorator(PlayerStatType.Speed, row.DefaultPlayer_Speed));
            stats.Add(new PlayerStatDecorator(PlayerStatType.Damage, row.DefaultPlayer_Atack));
            stats.Add(new PlayerStatDecorator(PlayerStatType.CriticalOdd, row.DefaultPlayer_CritRate));
            stats.Add(new PlayerStatDecorator(PlayerStatType.CriticalDamage, row.Default_CritDMG));
            
            // The model is tagged with the same difficulty that selected the row.
            return new PlayerStatModel(pDifficulty, stats);
        }

        public int GetPlayerDefaultWeaponID(int pDifficulty)
        {
            if (m_table == null)
            {
                m_table = DataTableLoader.GetTable<PlayerDefaultStat_TableRow>();
            }

            var row = m_table[pDifficulty.ToString()];
            return row.Default_Weapon;
        }
    }
}
