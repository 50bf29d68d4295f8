using System;
using System.Collections.Specialized;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.Core.Interfaces.Loader
{
    /// <summary>
    /// A piece of work handed to an ITaskRunner.
    /// </summary>
    public delegate void Task();

    /// <summary>
    /// Runs tasks in another context (the program's UI thread).
    /// </summary>
    public interface ITaskRunner
    {
        void RunTask(Task task);
    }

    public delegate void ComponentStateChangedHandler(ILoader loader, IComponent component);

    public delegate void StartedUpHandler(ILoader loader);

    /// <summary>
    /// The loader as the components see it.
    /// </summary>
    public interface ILoader
    {
        event ComponentStateChangedHandler ComponentStarted;
        event ComponentStateChangedHandler ComponentStopped;
        event ComponentStateChangedHandler StoppingComponent;
        event StartedUpHandler StartedUp;

        ILogger Logger { get; }
        IConfiguration Configuration { get; }
        NameValueCollection Arguments { get; }
        IComponent[] GetRunningComponents();
        IComponent GetComponentByInterface(Type type);
        void Shutdown();
    }
}
