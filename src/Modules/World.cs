using System.Collections.Generic;

namespace Features.Modules
{
    /// <summary>
    /// Holds the modules. Modules added together are all registered before any is created, so
    /// they can look each other up in CreateModule whatever their order.
    /// </summary>
    public sealed class World
    {
        private readonly List<AbstractModule> modules = new List<AbstractModule>();

        public World(params AbstractModule[] modules)
        {
            Add(modules);
        }

        /// <summary>
        /// Returns the module of type T, or null when there is none.
        /// </summary>
        public T GetModule<T>() where T : AbstractModule
        {
            foreach (AbstractModule module in modules)
            {
                if (module is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public void Add(params AbstractModule[] added)
        {
            modules.AddRange(added);
            foreach (AbstractModule module in added)
            {
                module.Create(this);
            }
        }

        /// <summary>
        /// Disposes and removes the module of type T, if there is one.
        /// </summary>
        public void Remove<T>() where T : AbstractModule
        {
            T module = GetModule<T>();
            if (module != null)
            {
                module.Dispose();
                modules.Remove(module);
            }
        }

        public void Dispose()
        {
            modules.ForEach(m => m.Dispose());
            modules.Clear();
        }
    }
}
