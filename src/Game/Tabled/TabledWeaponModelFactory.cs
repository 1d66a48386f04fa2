/*
 * Turns weapon table rows into weapon data and weapon models, and keeps one original model per
 * weapon ID. The first LoadModel call for an ID builds that original from the table row and stores
 * it. That call and every later call return a clone, so callers never receive the stored instance.
 * LoadData reads the row directly and does not use the stored originals.
 */
using UnityEngine;

using Mitatix.GameApp;

using GenericCol = System.Collections.Generic;

using Automation.DataTable;

namespace Game.Tabled
{
    public class TabledWeaponModelFactory : IWeaponModelFactory
    {
        private DataTable<Weapon_TableRow> m_table;
        /// <summary>
        /// Originals keyed by weapon ID; only LoadModel fills this.
        /// </summary>
        private GenericCol::Dictionary<int, WeaponModel> m_modelOriginals;

        public TabledWeaponModelFactory()
        {
            m_table = DataTableLoader.GetTable<Weapon_TableRow>();
            m_modelOriginals = new GenericCol::Dictionary<int, WeaponModel>();
        }

        public WeaponData LoadData(int pID)
        {
            var row = m_table[pID.ToString()];

            // The weapon ID doubles as the clip ID.
            int clipID = pID;
            string name = row.Name;

            return new WeaponData(name, clipID);
        }

        public WeaponModel LoadModel(int pID)
        {
            // 원본이 있을 경우
            if (m_modelOriginals.TryGetValue(pID, out WeaponModel model))
            {
                return (WeaponModel)model.Clone();
            }

            // 테이블에 없는 경우
            if (m_table.ContainsID(pID.ToString()) == false)
            {
                // A missing ID is never stored, so every call for it logs this warning again and
                // returns null.
                Debug.LogWarning($"Weapon Table does not contains {pID}");
                return null;
            }


            var row = m_table[pID.ToString()];

            int clipID = pID; // 무기 ID
            string name = row.Name; // 이름
            int description = row.Explain; // 설명
            
            var stat = new GenericCol::List<PlayerStatDecorator>();
            // 스탯 설정
            stat.Add(new(PlayerStatType.Damage, row.Attack)); // 공격력
            stat.Add(new(PlayerStatType.CriticalOdd, row.CritRate));// 크리티컬 확률
            stat.Add(new(PlayerStatType.CriticalDamage, row.CritDMG)); // 크리티컬 데미지

            stat.Add(new(PlayerStatType.FireNum, row.FireBulletNum)); // 발사 개수
            stat.Add(new(PlayerStatType.CostBulletCount, row.Weapon_UseBullet)); // 탄환 사용 개수
            stat.Add(new(PlayerStatType.MultipleFireInterval, row.LinkedBulletFireSpeed)); // 연사 시 발사 속도
            stat.Add(new(PlayerStatType.BulletAngle, row.BulletAngle)); // 발사 각도

            stat.Add(new(PlayerStatType.BulletSpeed, row.Bulltet_Speed)); // 탄속
            stat.Add(new(PlayerStatType.FireSpeed, row.FireSpeed)); // 발사 속도

            // The boolean flag is stored as a stat number: 1 when set, 0 otherwise.
            stat.Add(new(PlayerStatType.IsSingleLoader, row.SingleLoader ? 1 : 0)); // 단일 장전 여부

            stat.Add(new(PlayerStatType.Penetrate, row.BulletPenetration)); // 관통력
            stat.Add(new(PlayerStatType.MaxBullet, row.Magazine)); // 탄창 수
            stat.Add(new(PlayerStatType.ReloadTime, row.Reloading)); // 장전 시간

            // 원본 만들기
            m_modelOriginals.Add(pID, new WeaponModel(clipID, name, description, stat));

            // TryGetValue found no entry for this ID above, so the Add just before cannot meet a
            // duplicate key; the caller gets a clone of the new original.
            return (WeaponModel)(m_modelOriginals[pID].Clone());
        }
    }
}
