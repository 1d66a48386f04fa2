/*
 * Spawns items by weighted random choice per box ID. The constructor groups every item-rate row by
 * Box_ID into one WeightedRandom pool and sums each pool's rates. LoadItemSpawnData picks a row
 * from the requested box's pool and returns that row's item and amount.
 */
using Mitatix.GameApp;

using Sys = System;

using GenericCol = System.Collections.Generic;

using Automation.DataTable;

using Linq = System.Linq;

/// <summary>
/// 테이블로 가중된 아이템 스폰 시스템 구현
/// </summary>
public class TabledItemSpawnSystem : IItemSpawnSystem
{
    private DataTable<ItemRate_TableRow> m_itemRateTable;
    private GenericCol::Dictionary<int, WeightedRandom> m_items;

    public TabledItemSpawnSystem()
    {
        m_itemRateTable = DataTableLoader.GetTable<ItemRate_TableRow>();
        m_items = new GenericCol::Dictionary<int, WeightedRandom>();

        // Rows keep table order within a pool, and that order sets the order of the cumulative
        // ranges in GetRandom.
        foreach(ItemRate_TableRow row in m_itemRateTable)
        {
            // 아이템을 등록한다.
            if(m_items.TryGetValue(row.Box_ID, out WeightedRandom random) == false)
            {
                random = new WeightedRandom();
                m_items.Add(row.Box_ID, random);
            }
            random.AddItem(row);
        }
    }

    public ItemSpawnData LoadItemSpawnData(int pID)
    {
        // 퓨어 가중치 랜덤을 이용하여 아이템을 스폰한다.

        if(m_items.TryGetValue(pID, out WeightedRandom random) == false)
        {
            // An unknown box ID throws rather than spawning nothing.
            throw new GenericCol::KeyNotFoundException($"{pID} is not found");
        }

        ItemRate_TableRow row = random.GetRandom();
        return new ItemSpawnData(row.Item, row.Item_Acount);
    }

    class WeightedRandom
    {
        private int m_totalWeight;
        private GenericCol::List<ItemRate_TableRow> m_items;
        private Sys::Random m_random;
        private static readonly Sys::Random s_random = new Sys::Random();

        public WeightedRandom()
        {
            m_totalWeight = 0;
            m_items = new GenericCol::List<ItemRate_TableRow>();
            // Every pool draws from one shared Random, so pools made in the same tick do not
            // repeat each other's picks.
            m_random = s_random;
        }

        public void AddItem(ItemRate_TableRow pItem)
        {
            m_items.Add(pItem);
            m_totalWeight += pItem.Get_Rate;
        }

        public ItemRate_TableRow GetRandom()
        {
            // Picks a value in [0, total). With rates 3, 5 and 2 the total is 10; a pick of 4
            // passes the first row (cumulative 3) and stops at the second (cumulative 8 > 4).
            int selectedValue = m_random.Next(0, m_totalWeight);
            int currentValue = 0;

            foreach(ItemRate_TableRow row in m_items)
            {
                currentValue += row.Get_Rate;
                if(currentValue > selectedValue)
                {
                    return row;
                }
            }

            // This point is reached only when no row's cumulative rate exceeds the pick, for
            // example when every rate is zero and the pick is 0.
            throw new Sys::InvalidOperationException("why");
        }
    }
}
