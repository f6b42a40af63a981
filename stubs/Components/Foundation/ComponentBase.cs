// Stand-in for the component framework of the tool this component runs in.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Components.Foundation.Contracts;

namespace torneTec.Veos.Components.Foundation
{
    /// <summary>
    /// Base class of a component: it creates its parts and keeps them, and the host takes them by the interfaces they offer.
    /// </summary>
    public abstract class ComponentBase
    {
        private readonly List<object> createdParts = new List<object>();

        public abstract ComponentPartLifeCycleModel OfferedLifeCycleModel { get; }

        public abstract void Start();

        public abstract void Shutdown();

        /// <summary>
        /// Takes a created part by an interface it offers; null when no created part offers it.
        /// </summary>
        public TInterface GetOfferedComponentPart<TInterface>()
            where TInterface : class
        {
            return createdParts.OfType<TInterface>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the created part of type <typeparamref name="T"/>; when there is none and <paramref name="create"/> is set, creates it once.
        /// </summary>
        protected T GetCreatedComponentPart<T>(bool create)
            where T : class
        {
            T part = createdParts.OfType<T>().FirstOrDefault();
            if (part == null && create)
            {
                part = (T)Activator.CreateInstance(typeof(T), true);
                createdParts.Add(part);
            }

            return part;
        }
    }
}
