/*
 * Hosts the program's plug-in components and acts as a component, a forwarding logger and a web
 * settings provider itself. The constructor parses "--key=value" arguments. DoStart discovers
 * ILoadable plug-ins, sorts them and starts the enabled ones, moving each between
 * stoppedComponents and runningComponents. Starting an ILogger component redirects all logging to
 * it, and starting an IConfiguration component applies its settings and opens a command listener
 * for remote ping and shutdown requests. Web requests list the disableable components, change
 * their enabled state or trigger shutdown. DoStop stops everything in reverse order and lets
 * MainLoop return.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.WebConfig;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Util;

namespace ElveRo.CALLAREL.Core.Loader
{
	/// <summary>
	/// Because the loader implements ILogger, it can serve as the active logger before any logging
	/// component runs.
	/// </summary>
	public class Loader : AComponent, ILoader, ILogSource, ILogger, IComponent, IWebConfigContentProvider
	{
		/// <summary>
		/// ID, NAME and PRIO go to the base constructor and are reused for the loader's own
		/// settings page extension.
		/// </summary>
		private const string	ID = "ElveRo.CALLAREL.Core.Loader";
		private const string	NAME = "Loader";
		private const int		PRIO = 10;
		private const bool		START_BY_DEFAULT = true;
		private const bool		DISABLABLE = true;
		private const string	SHORT_LOG_NAME = "LDR";


		#region ILogSource Members

		public string ShortLogName
		{
			get
			{
				return SHORT_LOG_NAME;
			}
		}

		public LogMessageType DefaultEnabledLogMessageTypes
		{
			get	{ return LogMessageType.All;}
		}

		public LogMessageType SendsLogMessageTypes
		{
			get
			{
				return	LogMessageType.Fatal |
					LogMessageType.Error |
					LogMessageType.Warning |
					LogMessageType.Info |
					LogMessageType.Debug |
					LogMessageType.Entry |
					LogMessageType.IPC;
			}
		}

		#endregion

		#region ILogger Members

		public void Log(ILogSource src, LogMessageType type, string fmtMsg, params Object[] objects)
		{
			// The check also stops Log from calling itself endlessly while logger still points at
			// the loader.
			if(logger != this)
				logger.Log(src, type, fmtMsg, objects);
			//else - Hier werden die LogMessages der eigenen Komponente 
			//ignoriert => die Loader-Komponente hat keine
			//Logging-Funktion und leitet Loggingrequests immer an den 
			//ueberliegenden Logger weiter
		}

		public string[] GetLatestLogMessages(int lines, bool reverse)
		{
			// The loader stores no messages, so it always answers with an empty array.
			return new string[0];
		}


		#endregion



		#region ILoader Members

		public event ComponentStateChangedHandler ComponentStarted;
		public event ComponentStateChangedHandler ComponentStopped;
		public event ComponentStateChangedHandler StoppingComponent;
		public event StartedUpHandler StartedUp;


		public ILogger Logger
		{
			get 
			{
				return logger;
			}
		}


		public IConfiguration Configuration
		{
			get 
			{
				return config;
			}
		}

		public NameValueCollection Arguments 
		{
			get 
			{
				return arguments;
			}
		}

		public IComponent[] GetRunningComponents()
		{
			List<IComponent> compList = new List<IComponent>();
			// The loader itself comes first, followed by the running components in their list
			// order.
			compList.Add(this);
			foreach(IComponent comp in this.runningComponents)
				compList.Add(comp);
				
			return compList.ToArray();
		}


		public IComponent GetComponentByInterface(Type type)
		{
			// Returns the first running match; stopped components are not searched, and null means
			// no running component implements the type.
			foreach(IComponent comp in runningComponents)
			{
				if(comp.ImplementsInterface(type))
					return comp;
			}
			
			return null;
		}
		
		public void Shutdown()
		{
			// Each step has its own try so that one failure does not skip the rest, and the
			// finally block kills the process whatever happened before.
			try
			{
				try
				{
					cmdListener.Stop();
				}
				catch{}
				
				// Logged before the logger component is stopped so the message still reaches it.
				Logger.Log(this, LogMessageType.Info, "Shutting down CALLAREL");
				
				try
				{
					StopComponent(Configuration);
				}
				catch{}
				try
				{
					if(Logger != this)
						StopComponent(Logger);
				}
				catch{}
				
			}
			finally
			{
				try
				{
					// Killing the current process ends it even if other threads are still running.
					Process p = Process.GetCurrentProcess();
					p.Kill();
				}
				catch{}
			}
		}


		#endregion

		public void MainLoop()
		{
			try
			{
				// If startup throws, the message goes to the console and MainLoop returns at once.
				Start(this);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Startup failed: " + ex.Message);
				return;
			}
			// Polls every 500 ms until DoStop sets shutdownMainLoop.
			while(!shutdownMainLoop)
			{
				try
				{
					Thread.Sleep(500);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// This method is used to get the task runner interface from the ui context.
		/// This method may not work in all callarel builds. The value of uiContext may be null,
		/// because there is no task runner implementation in callarel by default.
		/// </summary>
		public ITaskRunner GetUIContextRunner()
		{
			if(uiContext == null)
				throw new InvalidOperationException("No UI context available.");
			return uiContext;
		}

		protected override void DoStart(ILoader loader)
		{
			// Later relative paths resolve against the application directory.
			Directory.SetCurrentDirectory(ElveRo.CALLAREL.Core.Util.Environment.AppPath);

			shutdown = false;
			// settings must exist before LoadAndStartComponents, which asks it whether each
			// component is enabled.
			settings = new LoaderMemento(this);
			InitConfigExtensions();
			LoadAndStartComponents();

			//Something may went wrong while loading the main components, so return
			if(shutdown)
				return;

			logger.Log(	this, LogMessageType.Info, "======== CALLAREL {0} started up successfully ========",
				System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() );

			// Subscribed only after startup, so settings changes made while starting, such as
			// disabling a component that failed, never reach this handler and do not re-enter
			// StartComponent or StopComponent.
			settings.ComponentSettingsChanged += new ComponentSettingsChangedHandler(this.ComponentSettingsChangedHandler);
		}

		protected override void DoStop()
		{
			try
			{
				logger.Log(this, LogMessageType.Info, "======== Shutting down CALLAREL... ========");
				
				try
				{
					cmdListener.Stop();
				}
				catch{}
				cmdListener = null;
				// Removing a new delegate instance works because delegates with the same target
				// and method compare equal.
				settings.ComponentSettingsChanged -= new ComponentSettingsChangedHandler(this.ComponentSettingsChangedHandler);
					
				UnloadAllComponents();
				settings = null;
				settingsPageExts = null;
			}
			finally
			{
				// In finally so that MainLoop exits even if unloading throws.
				shutdownMainLoop = true;
			}
		}

		protected override void DoPostStart()
		{
			// If the command listener failed during startup, the loader stops itself instead of
			// raising StartedUp.
			if(shutdown)
				Stop();
			else
				FireStartedUp();
		}

		#region IWebConfigContentProvider Members

		public WebConfigExtension[] StartPageExtensions
		{
			// Null means the loader adds nothing to the start page or the main page.
			get{ return null;}
		}

		public WebConfigMainPageExtension[] MainPageExtensions
		{
			get{ return null;}
		}

		public WebConfigExtension[] SettingsPageExtensions
		{
			get 
			{ 
				return settingsPageExts;
			}
		}

		public void HandleWebRequest(IHttpRequest request)
		{
			System.Uri uri = request.Uri;
			// The last URI segment selects the action: for "/x/Loader/Shutdown" it is "Shutdown".
			// A trailing slash leaves "Shutdown/", which matches nothing and gives 404.
			string method = uri.Segments[uri.Segments.Length-1];
			switch(method)
			{
				case "GetLoaderSettings":
					HandleGetLoaderSettings(request);
					break;

				case "SetLoaderSettings":
					HandleSetLoaderSettings(request);
					break;

				case "Shutdown":
					HandleShutdown(request);
					break;

				default:
					throw new HttpRequestException("404");
			}
		}

		public void HandleSetLoaderSettings(IHttpRequest request)
		{
			// newSettings holds one "id|state" pair per line, for example "A|1\nB|0"; lines are
			// applied in order, so earlier lines stay applied when a later one fails.
			string newSettings = request.GetPostVar("newSettings");
			string[] compStateChanges = newSettings.Split('\n');
			for(int i=0; i<compStateChanges.Length; i++)
			{
				string[] stateChange = compStateChanges[i].Split('|');
				// An unknown id, a missing id or a non-disableable component all end in
				// HttpRequestException "400", because the catch turns every exception here into
				// 400.
				try
				{
					IComponent comp = this.GetComponentById(stateChange[0]);
					if(!comp.Disabable)
					{
						this.Logger.Log(this, LogMessageType.Error, "SetLoaderSettings, someone tryied to enable/disable not disableable component {0}", stateChange[0]);
						throw new HttpRequestException("400");
					}
				}
				catch
				{
					throw new HttpRequestException("400");
				}
				
				try
				{
					// Only "1" enables; any other value disables. A line without "|" throws at
					// stateChange[1], and that error is answered with a text message.
					bool enabled = stateChange[1] == "1";
					this.SetComponentEnabled(stateChange[0], enabled);
				}
				catch(Exception ex)
				{
					this.Logger.Log(this, LogMessageType.Error, "SetLoaderSettings, error while changeing component state: {0}", ex.Message);
					request.Response.SendStringResponse("Error while changeing state of component " + stateChange[0], ".txt");
					return;
				}
			}

			request.Response.SendStringResponse("", ".txt");
		}

		public void HandleGetLoaderSettings(IHttpRequest request)
		{
			// Only disableable components are listed, whether running or stopped, sorted by name.
			List<IComponent> complist = new List<IComponent>();
			foreach(IComponent comp in runningComponents)
				if(comp.Disabable)
					complist.Add(comp);
			foreach(IComponent comp in stoppedComponents)
				if(comp.Disabable)
					complist.Add(comp);
	
			complist.Sort(new Loader.CompNameComparer());
		
			StringBuilder strb = new StringBuilder();
			bool first = true;
			foreach(IComponent comp in complist)
			{
				if(first) first = false;
				else strb.Append('\n');
				// Each line is "id|name|1" for a running component or "id|name|0" otherwise, for
				// example "A|Alpha|1"; the lines are joined with '\n' and have no trailing
				// newline.
				strb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}|{1}|{2}", comp.Id, comp.Name, comp.IsRunning ? "1" :"0");
			}

			request.Response.SendStringResponse(strb.ToString(), ".txt");
		}

		public void HandleShutdown(IHttpRequest request)
		{
			request.Response.SendStringResponse("Shutdown complete.", ".txt");
			// The reply is sent first; the worker thread waits 2 s before Shutdown kills the
			// process, so the response has time to go out.
			Thread t = new Thread(new ThreadStart(StopAsync));
			t.Start();
		}

		private void StopAsync()
		{
			Thread.Sleep(2000);
			Shutdown();
		}
		#endregion

		#region private stuff
		private void InitConfigExtensions()
		{
			// One settings page, with advOnly set to true and its HTML and script files under the
			// loader's component id.
			this.settingsPageExts = new WebConfigExtension[]{
				new WebConfigExtension(
					ID, NAME, PRIO,
					"/__callarel__/comps/ElveRo.CALLAREL.Core.Loader/settings.html",
					"/__callarel__/comps/ElveRo.CALLAREL.Core.Loader/settings.js",
					this, true)
			};
		}
		#endregion

		public Loader(string[] args, ITaskRunner uiContext) : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
		{
			if(args == null)
				args = new string[0];

			this.uiContext = uiContext;

			// Until an ILogger component starts, logging goes to the loader itself, which drops
			// the messages.
			this.logger = this;

			arguments = new NameValueCollection();
			foreach(string arg in args)
			{
				// InvalidArgument exits the process, so the steps after it run only for valid
				// arguments.
				if(!arg.StartsWith("--"))
					InvalidArgument(arg);
				
				string e = arg.Substring(2);
				if(e.Length == 0)
					InvalidArgument(arg);
				
				// Splits at the first '=': "--port=80" gives key "port" and value "80", "--a=b=c"
				// gives key "a" and value "b=c", "--=x" is rejected, and "--remote" gives key
				// "remote" with an empty value.
				int delimPos = e.IndexOf('=');
				if(delimPos == 0)
					InvalidArgument(arg);
				else if(delimPos > 0)
				{
					//schluessel = wert
					string w = e.Substring(delimPos+1);
					e = e.Substring(0, delimPos);
					arguments.Add(e, w);
				}
				else
				{
					// NameValueCollection.Add keeps repeated keys; the indexer then returns their
					// values joined by commas.
					arguments.Add(e, string.Empty);
				}
			}

			// An empty value is still non-null, so a bare "--remote" is enough.
			if(arguments["remote"] != null)
			{
				this.startedRemotely = true;
			}
		}

		private void InvalidArgument(string arg)
		{
			Console.WriteLine("Invalid argument: " + arg);
			// Exits with code 1 without starting anything.
			System.Environment.Exit(1);
		}

		private void LoadAndStartComponents()
		{
			PlugInLoader loader = new PlugInLoader(this, this);
			
			List<ILoadable> l = loader.FindAndInstantiate<ILoadable>();
			// The foreach casts each ILoadable to IComponent.
			foreach(IComponent comp in l)
				stoppedComponents.Add(comp);
			stoppedComponents.Sort(CompComparer.Instance);
			// Iterates a copy because StartComponent moves entries out of stoppedComponents.
			IComponent[] temp = stoppedComponents.ToArray();

			foreach(IComponent comp in temp)
				if(!shutdown && settings.IsComponentEnabled(comp))
				{
					StartComponent(comp);
					if(comp is IConfiguration)
						((IConfiguration)comp).GetSettings(this, settings);
				}

		}

		private void StartComponent(IComponent comp)
		{
			logger.Log(this, LogMessageType.Debug | LogMessageType.Entry, "StartComponent (" + comp.Id + ")" );
			
			// Precondition: the component must be in stoppedComponents; otherwise a Fatal message
			// is logged and InvalidOperationException is thrown.
			if(!stoppedComponents.Contains(comp))
			{
				string err = "Can't start component " + comp.Name + ". Component not in list of stopped components.";
				logger.Log(this, LogMessageType.Fatal, err);
				throw new InvalidOperationException(err);
			}

			try
			{
				comp.Start(this);
				stoppedComponents.Remove(comp);
				runningComponents.Add(comp);

				// A later ILogger replaces the earlier one; because of the else, a component that
				// is both a logger and a configuration is treated only as a logger.
				if(comp is ILogger)
					logger = (ILogger)comp;
				else if(comp is IConfiguration)
				{
					config = (IConfiguration)comp;
					ApplyConfiguration(config);
					// The command listener is created once, by the first configuration component
					// that starts.
					if(cmdListener == null)
					{
						cmdListener = new LoaderCommandListener(this, new RemoteCommandHandler(HandleRemoteRequest) );
						if(!cmdListener.Start())
						{
							shutdown = true;
							// Returning here skips ComponentStarted; DoPostStart then stops the
							// loader.
							return;
						}
					}
				}
				FireComponentStarted(comp);
			}
			catch(Exception ex)
			{
				// A component whose Start threw stays in stoppedComponents and is marked disabled
				// in settings.
				settings.SetComponentEnabled(comp, false);

				string err = "Can't start component " + comp.Name + "Error: " + ex.Message;
				logger.Log(this, LogMessageType.Fatal, err);
			}
		}

		private void UnloadAllComponents()
		{
			// Stops components in the reverse of the start ordering, working on a copy because
			// StopComponent changes both lists.
			runningComponents.Sort(CompComparer.Instance);
			runningComponents.Reverse();
			
			IComponent[] temp = runningComponents.ToArray();
			foreach(IComponent comp in temp)
				StopComponent(comp);
			
			// Every stopped component, including those just stopped, is disposed in reverse order;
			// a failing Dispose is logged and the rest continue.
			stoppedComponents.Sort(CompComparer.Instance);
			stoppedComponents.Reverse();
			
			temp = stoppedComponents.ToArray();
			foreach(IComponent comp in temp)
			{
				try
				{
					if(comp is IDisposable)
						(comp as IDisposable).Dispose();
				}
				catch(Exception ex)
				{
					string err = "Can't dispose component " + comp.Name + ". Error: " + ex.Message;
					logger.Log(this, LogMessageType.Error, err);
				}
			}

			stoppedComponents.Clear();
		}

		private void StopComponent(IComponent comp)
		{
			// The logger falls back to the loader before Stop, so messages logged while a logger
			// component stops are dropped.
			FireStoppingComponent(comp);
			if(comp is ILogger)
				logger = this;
			else if(comp is IConfiguration)
				config = null;

			try
			{
				logger.Log(this, LogMessageType.Entry, "Stopping component '{0}'..", comp.Name);
				// A failing Stop is logged, but the component is still moved to stoppedComponents
				// and ComponentStopped is still raised.
				comp.Stop();
			}
			catch(Exception ex)
			{
				string err = "Can't stop component " + comp.Name + "Error: " + ex.Message;
				logger.Log(this, LogMessageType.Error, err);
			}

			runningComponents.Remove(comp);
			stoppedComponents.Add(comp);
			
			FireComponentStopped(comp);
		}

		private void ApplyConfiguration(IConfiguration config)
		{
			Logger.Log(this, LogMessageType.Debug, "Applying settings to loader");

			// If settings.ApplyConfiguration returns false, no components are stopped.
			if(!settings.ApplyConfiguration(config))
				return;
			
			
			//Now stop components that should not be running..
			IComponent[] comps = runningComponents.ToArray();
			// Iterates a copy because StopComponent removes entries from runningComponents.
			foreach(IComponent comp in comps)
			{
				if(!settings.IsComponentEnabled(comp))
					StopComponent(comp);
			}
		}

		private void ComponentSettingsChangedHandler(IComponent comp)
		{
			// Starts or stops the component so that its state matches its enabled setting; a
			// component already in the matching state is left unchanged.
			if(settings.IsComponentEnabled(comp) && stoppedComponents.Contains(comp))
				StartComponent(comp);
			else if(!settings.IsComponentEnabled(comp) && runningComponents.Contains(comp))
				StopComponent(comp);
		}

		private string HandleRemoteRequest(string req)
		{
			if(!this.IsRunning)
				return "Error: Core is not ready/running";
			
			switch(req)
			{
				// Each ping counts one remote client.
				case "ping":
					System.Threading.Interlocked.Increment(ref remoteClientCount);
					return "pong";
				case "shutdown":
					int count, remaining;
					// The compare-and-swap loop decrements without ever dropping below zero under
					// concurrent requests: two pings give 2, the first shutdown leaves 1, the
					// second leaves 0, and a further shutdown returns "OK" unchanged.
					do
					{
						count = remoteClientCount;
						if(count <= 0)
							return "OK";
						remaining = count - 1;
					} while(System.Threading.Interlocked.CompareExchange(ref remoteClientCount, remaining, count) != count);
					// Only a loader started with --remote stops itself, and only when the last
					// counted client leaves.
					if(startedRemotely && remaining == 0)
						Stop();
					return "OK";
				default:
					this.Logger.Log(this, LogMessageType.Warning | LogMessageType.IPC, "Unknown request from remote client '{0}'", req);
					return "Error: Unknown request '" + req + "'";
			}
		} 


		private void FireComponentStarted(IComponent comp)
		{
			// Event handler exceptions are logged rather than propagated, so a failing subscriber
			// cannot interrupt starting or stopping.
			try
			{
				if(ComponentStarted!=null)
					ComponentStarted(this, comp);
			}
			catch(Exception ex)
			{
				string err = "Error while firing ComponentStarted event. Error: " + ex.Message;
				logger.Log(this, LogMessageType.Error, err);
			}
		}

		private void FireStoppingComponent(IComponent comp)
		{
			try
			{
				if(StoppingComponent!=null)
					StoppingComponent(this, comp);
			}
			catch(Exception ex)
			{
				string err = "Error while firing StoppingComponent event. Error: " + ex.Message;
				logger.Log(this, LogMessageType.Error, err);
			}
		}

		private void FireComponentStopped(IComponent comp)
		{
			try
			{
				if(ComponentStopped!=null)
					ComponentStopped(this, comp);
			}
			catch(Exception ex)
			{
				string err = "Error while firing ComponentStopped event. Error: " + ex.Message;
				logger.Log(this, LogMessageType.Error, err);
			}
		}

		private void FireStartedUp()
		{
			try
			{
				if(StartedUp != null)
					StartedUp(this);
			}
			catch(Exception ex)
			{
				string err = "Error while firing StartedUp event. Error: " + ex.Message;
				logger.Log(this, LogMessageType.Error, err);
			}
		}
	

		////////////////////////////////////////////////////////////////////////
		// Loader Frontend
		public bool IsComponentEnabled(string compId)
		{
			// Throws InvalidOperationException for an unknown id.
			IComponent comp = GetComponentById(compId);
			return settings.IsComponentEnabled(comp);
		}

		public void SetComponentEnabled(string compId, bool enabled)
		{
			IComponent comp = GetComponentById(compId);
			// The resulting state change happens through ComponentSettingsChangedHandler.
			settings.SetComponentEnabled(comp, enabled);
		}
		//
		////////////////////////////////////////////////////////////////////////


		private IComponent GetComponentById(string compId)
		{
			// Searches running components first, then stopped ones; the loader itself is in
			// neither list.
			foreach(IComponent comp in this.runningComponents)
				if(comp.Id == compId)
					return comp;
			foreach(IComponent comp in this.stoppedComponents)
				if(comp.Id == compId)
					return comp;

			throw new InvalidOperationException("No component with id '" + compId + "' found");
		}


		public int CommandPort
		{
			// settings exists only between DoStart and DoStop.
			get {return settings.CommandPort;}
			set {settings.CommandPort = value;}
		}

		/// <summary>
		/// Components move between these two lists as they start and stop; UnloadAllComponents
		/// empties both.
		/// </summary>
		private List<IComponent> runningComponents = new List<IComponent>();
		private List<IComponent> stoppedComponents = new List<IComponent>();
		private WebConfigExtension[] settingsPageExts;

		#region Member
		private ILogger logger;
		private IConfiguration config;

		private LoaderMemento settings;
		private LoaderCommandListener cmdListener;

		private bool shutdownMainLoop = false;
		/// <summary>
		/// shutdownMainLoop releases MainLoop; shutdown marks a failed command listener during
		/// startup.
		/// </summary>
		private bool shutdown;
		
		private bool startedRemotely;
		/// <summary>
		/// Changed only through Interlocked calls in HandleRemoteRequest.
		/// </summary>
		private int remoteClientCount;

		private NameValueCollection arguments;
		private ITaskRunner uiContext;

		#endregion

		/// <summary>
		/// Compares the name of two components
		/// </summary>
		public class CompNameComparer : IComparer<IComponent>
		{
			#region IComparer<IComponent> Members

			public int Compare(IComponent x, IComponent y)
			{
				// Culture-sensitive string comparison of component names.
				return x.Name.CompareTo(y.Name);
			}
			#endregion
		}

		private static void Main(string[] args)
		{
			Loader loader;
			// Argument parsing runs in the constructor, so an invalid argument exits here; with a
			// null UI context, GetUIContextRunner throws.
			loader = new Loader(args, null);
		}
	}
}
