namespace Features.Modules
{
    /// <summary>
    /// A part of the game held by the World. Loaded turns true once the module is ready for use.
    /// </summary>
    public abstract class AbstractModule
    {
        protected World world;

        public bool Loaded { get; protected set; }

        /// <summary>
        /// Called by the World once every module given with this one is registered.
        /// </summary>
        internal void Create(World world)
        {
            this.world = world;
            CreateModule();
        }

        protected abstract void CreateModule();

        public virtual void Dispose()
        {
            Loaded = false;
        }
    }
}
