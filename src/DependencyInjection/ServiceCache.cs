using System;
using System.Collections.Generic;
using System.Linq;
using Unity.VisualScripting;

namespace DependencyInjection
{
    /// <summary>
    /// Static per closed generic type, so each service type keeps its own tables, keyed by
    /// collection ID.
    /// </summary>
    static class ServiceCache<T>    //하나의 서비스에 대총하는 영역, T는 Interface 여야함
    {
        private static Dictionary<int, Func<ServiceProvider, T>> m_ctor = new();
        private static HashSet<int> m_singletons = new();
        private static Dictionary<int, T> m_instance = new();

        /// <summary>
        /// 이 서비스에 적합한 생성자 의존성 주입 함수 등록
        /// </summary>
        public static void Assign(int pID, Func<ServiceProvider, T> pCtor, bool pIsSingleton = false)
        {
            m_ctor[pID] = pCtor;
            // Re-assigning without the flag clears an earlier singleton mark for this ID.
            if (pIsSingleton) m_singletons.Add(pID);
            else m_singletons.Remove(pID);
        }
        
        /// <summary>
        /// 이 서비스에 할당된 인스턴스 반환
        /// </summary>
        public static T Get(ServiceProvider pProvider)
        {
            if (!m_ctor.ContainsKey(pProvider.ID))
            {
                // The message lists the collection IDs that do have this service, to show which
                // provider was used.
                throw new Exception($"Service of {typeof(T).Name} is not assigned for {pProvider.ID}. {m_ctor.Keys.ToCommaSeparatedString()}");
            }

            if (m_singletons.Contains(pProvider.ID))
            {
                // An instance that was already created is kept even if the constructor is assigned
                // again later.
                if (!m_instance.ContainsKey(pProvider.ID))
                {
                    m_instance[pProvider.ID] = m_ctor[pProvider.ID].Invoke(pProvider);
                }

                return m_instance[pProvider.ID];
            }
            else
            {
                // Every call runs the constructor again, so each caller gets a separate object.
                return m_ctor[pProvider.ID].Invoke(pProvider);
            }
        }
    }
}
