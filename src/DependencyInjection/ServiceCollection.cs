/*
 * Groups service registrations under one integer ID and hands out providers that resolve against
 * that ID. Each Assign call stores a constructor delegate in the static ServiceCache for the
 * interface type, keyed by this collection's ID. Build wraps that ID in a ServiceProvider, so a
 * provider also sees registrations made after Build.
 */
using System;
using Unity.VisualScripting;

namespace DependencyInjection
{
    public class ServiceCollection
    {
        /// <summary>
        /// Shared counter: the first collection gets 10000 and the next 10001, so each collection
        /// has its own ID.
        /// </summary>
        private static int m_lastCollectionID = 10000;
        private readonly int m_collectionID;

        public ServiceCollection()
        {
            m_collectionID = m_lastCollectionID++;
        }

        public void Assign<TInterface, TService>() where TService : TInterface, new()
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => new TService());
        }

        public void Assign<TInterface>(Func<ServiceProvider, TInterface> pCtor)
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => pCtor.Invoke(c));
        }

        public void Assign<TInterface>(Func<TInterface> pCtor)
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => pCtor.Invoke());
        }

        public void AssignSingleton<TInterface, TService>() where TService : TInterface, new()
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => new TService(), true);
        }

        public void AssignSingleton<TInterface>(Func<ServiceProvider, TInterface> pCtor)
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => pCtor.Invoke(c), true);
        }

        public void AssignSingleton<TInterface>(Func<TInterface> pCtor)
        {
            ServiceCache<TInterface>.Assign(m_collectionID, (ServiceProvider c) => pCtor.Invoke(), true);
        }

        /// <summary>
        /// Every provider built here carries the same ID, so they all share the same singleton
        /// instances.
        /// </summary>
        public ServiceProvider Build()
        {
            return new ServiceProvider(m_collectionID);
        }
    }
}
