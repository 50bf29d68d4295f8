using System;
using ElveRo.CALLAREL.Core.Interfaces.Loader;

namespace ElveRo.CALLAREL.Core.Interfaces.Component
{
    /// <summary>
    /// Marks a class that the loader creates when it finds it in the program's folder.
    /// </summary>
    public interface ILoadable
    {
    }

    /// <summary>
    /// A part of the runtime that the loader starts and stops.
    /// </summary>
    public interface IComponent : ILoadable
    {
        string Id { get; }
        string Name { get; }
        int Priority { get; }
        bool StartByDefault { get; }
        bool Disabable { get; }
        bool IsRunning { get; }
        void Start(ILoader loader);
        void Stop();
        bool ImplementsInterface(Type type);
    }

    /// <summary>
    /// Base class of the components: keeps the running state; subclasses do the work in DoStart/DoStop.
    /// </summary>
    public abstract class AComponent : IComponent
    {
        private readonly string id;
        private readonly string name;
        private readonly int prio;
        private readonly bool startByDefault;
        private readonly bool disablable;
        private bool isRunning;

        protected AComponent(string id, string name, int prio, bool startByDefault, bool disablable)
        {
            this.id = id;
            this.name = name;
            this.prio = prio;
            this.startByDefault = startByDefault;
            this.disablable = disablable;
        }

        public string Id { get { return id; } }
        public string Name { get { return name; } }
        public int Priority { get { return prio; } }
        public bool StartByDefault { get { return startByDefault; } }
        public bool Disabable { get { return disablable; } }
        public bool IsRunning { get { return isRunning; } }

        /// <summary>
        /// Starts the component; does nothing when it is already running.
        /// </summary>
        public void Start(ILoader loader)
        {
            if (isRunning)
                return;
            DoStart(loader);
            isRunning = true;
            DoPostStart();
        }

        public void Stop()
        {
            if (!isRunning)
                return;
            try
            {
                DoStop();
            }
            finally
            {
                isRunning = false;
            }
        }

        public bool ImplementsInterface(Type type)
        {
            return type.IsInstanceOfType(this);
        }

        public override string ToString()
        {
            return name;
        }

        protected abstract void DoStart(ILoader loader);

        protected abstract void DoStop();

        protected virtual void DoPostStart()
        {
        }
    }
}
