/*
 * A hidden form holds the main-thread message loop while the loader runs on a pool thread, sending
 * work back through RunTask.
 */
using System;
using System.Threading;
using System.Runtime.Remoting;
using Microsoft.Win32;
using System.Windows.Forms;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Loader;

namespace CALLAREL_FF
{
	/// <summary>
	/// The main program class.
	/// </summary>
	class Program : Form, ITaskRunner
	{
		private string[] args;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main(string[] args)
		{
			Program program = new Program(args);
			SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);

			Application.Run(program);
		}

		static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
		{
			// Ends the running application
			Environment.Exit(0);
		}

		private Program(string[] args)
		{
			this.args = args;
			InitializeComponent();
		}

		private void RunLanverexNet(object state)
		{

			Loader loader = new Loader(this.args, this);
			loader.MainLoop();

			// Ends Application.Run in Main once the loader's loop returns.
			Application.Exit();
		}

		private void InitializeComponent()
		{
			// 
			// Program
			// 
			this.ShowInTaskbar = false;
			this.WindowState = FormWindowState.Minimized;
			this.FormBorderStyle = FormBorderStyle.None;

			this.Visible = false;
			this.Hide();
			this.Width = 0;
			this.Height = 0;
			this.Load += new System.EventHandler(this.WindowLoaded);
		}

		private void WindowLoaded(object sender, System.EventArgs e)
		{
			// Queued from Load so the form's handle exists before the loader can call Invoke.
			ThreadPool.QueueUserWorkItem(new WaitCallback(RunLanverexNet));
		}

		public void RunTask(Task task)
		{
			// Blocks the caller until the task has run on the form's thread.
			this.Invoke(task);
		}
	}
}
