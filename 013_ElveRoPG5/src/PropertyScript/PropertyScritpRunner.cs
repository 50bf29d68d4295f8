/*
 * Runs the notification and validation scripts of a property by reflection. SetClassAssembly must
 * be called first. It looks up the type Script.PropertyScript in the given assembly and keeps it.
 * Both Run methods then invoke a public static method of that type by name, passing the caller's
 * argument array. Failures never propagate: notification reports false, validation returns a
 * MessageList holding an error code, and details go to the trace switch, labelled with Name.
 */
using System;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.PropertyScript {
	/// <summary>
	/// This class implements the methods used by the property grid handler class
	/// to run the scripts associated to the properties.
	/// </summary>
	internal class PropertyScritpRunner {

		#region Variables

		private System.Reflection.Assembly assembly;
		/// <summary>
		/// Stays null until SetClassAssembly finds the script type, and both Run methods check it
		/// before invoking anything.
		/// </summary>
		private Type scriptType;
		private string sName;

		#endregion

		#region Methods

		public PropertyScritpRunner() {
			assembly = null;
			scriptType = null;
			sName = String.Empty;
		}

		public void SetClassAssembly(System.Reflection.Assembly assembly) {
			this.assembly = assembly;
			try {
				// Assembly.GetType returns null when the type is absent, so a missing script
				// leaves scriptType null without reaching the catch; a null assembly throws and is
				// caught there.
				scriptType = assembly.GetType(PS_Global.sTYPE_SCRIPT);
			} catch (Exception e) {
				System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError, 
					String.Format("Error: '{0}' getting the type of the assembly failed ({1}).", sName, e.Message));
				scriptType = null;
			}
		}

		/// <summary>
		/// Run a property notification script.
		/// </summary>
		/// <param name="arguments">Argument list for the script (according to CPG 6000 implementation).</param>
		/// <returns>The returned value of the script. If an error occurs the return value will be false.</returns>
		/// Call from property grid handler
		public bool RunNotification(object[] arguments) {

			if (scriptType != null) {
				object result = null;

				try {
					// The static method is found by name, so its parameters must accept the
					// elements of arguments in order; a mismatch throws and is reported as false.
					result = scriptType.InvokeMember(PS_Global.sMETHOD_NOTIFICATION,
						   System.Reflection.BindingFlags.InvokeMethod |
						   System.Reflection.BindingFlags.Public |
						   System.Reflection.BindingFlags.Static, null, null, arguments);
				} 
				catch (Exception e) {
					System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
						String.Format("Error: run notification failed for '{0}' ({1}).", sName, e.Message));
					return false;
				}

				// Any result other than a boxed bool, including null, counts as failure, so a
				// caller cannot tell a script answer of false from an error.
				if (result != null && result is bool)
					return (bool) result;
				else
					System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
						"Error: Return value of notification not valid.");

				return false;
			} 
			else
				System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
					String.Format("Error: run notification failed for '{0}' (script type is not set).", sName));

			return false;
		}

		/// <summary>
		/// Run a property validation script.
		/// </summary>
		/// <param name="arguments">Argument list for the script (according to CPG 6000 implementation).</param>
		/// <returns>The returned value of the script. If an error occurs the MessageList will contain a message.</returns>
		/// Call from property grid handler
		public MessageList RunValidation(object[] arguments) {

			MessageList result = new MessageList();

			if (scriptType != null) {
				object returnResult = null;

				try {
					returnResult = scriptType.InvokeMember(PS_Global.sMETHOD_VALIDATION,
						   System.Reflection.BindingFlags.InvokeMethod |
						   System.Reflection.BindingFlags.Public |
						   System.Reflection.BindingFlags.Static, null, null, arguments);
				}
				catch (Exception e) {
					System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
						String.Format("Error: run validation failed for '{0}' ({1}).", sName, e.Message));
					// Elements 1 and 2 of arguments are cast to string for the message, so they
					// must be strings or null for this error path to work.
					result.AddMessage("ER_0001", (string) arguments[1], (string) arguments[2], MessageContext.IDContext);
					return result;
				}

				if (returnResult != null && returnResult is MessageList) {
					return (MessageList) returnResult;
				}
				else
					System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
						String.Format("Error: run validation failed for '{0}' (return value is not valid).", sName));

				result.AddMessage("ER_0001", (string) arguments[1], (string) arguments[2], MessageContext.IDContext);
				return result;
			}
			else
				System.Diagnostics.Trace.WriteLineIf(PS_Global.PS_Switch.TraceError,
					String.Format("Error: run validation failed for '{0}' (script type is not set).", sName));

			// ER_0002 marks a missing script type, while ER_0001 covers a script that threw or
			// returned something other than a MessageList.
			result.AddMessage("ER_0002", (string) arguments[1], (string) arguments[2], MessageContext.IDContext);

			return result;
		}

		#endregion

		#region Properties

		public string Name {
			get { return sName; }
			set { sName = value; }
		}
		#endregion
	}
}
