using UnityEngine;

namespace DependencyInjection
{
    /// <summary>
    /// 서비스 제공자, 각 서비스가 등록되어 있는 서비스 컬랙션의 식별자를 가짐
    /// </summary>
    public class ServiceProvider
    {
        private int m_id;
        public int ID => m_id;

        /// <summary>
        /// Null until AssignGlobal is called. Nothing here sets it automatically.
        /// </summary>
        public static ServiceProvider Global { get; private set; }
        public static void AssignGlobal(ServiceProvider pProvider)
        {
            Global = pProvider;
        }

        /// <summary>
        /// Any ID is accepted. Resolving only works for IDs that a collection has registered.
        /// </summary>
        public ServiceProvider(int pID)
        {
            m_id = pID;
        }

        public T GetService<T>()
        {
            // Throws if this provider's collection did not assign T.
            return ServiceCache<T>.Get(this);
        }
    }
}
