/*
 * Walks the current call stack to the first frame that belongs neither to a System type nor to a
 * listener type. It formats that frame's type, method name and parameter list as a preamble for a
 * trace message.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	/// Builds a preamble naming the method that issued a trace message.
	/// </summary>
	internal class StackInfo
	{
		/// <summary>
		/// NoInlining keeps this method as its own frame 0, which the loop skips by starting at
		/// frame 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetPreambleMessage()
		{
			StringBuilder sbPreamble = new StringBuilder();
			StackTrace stackTrace = new StackTrace();
			MethodBase method;
			string sTypeName;
			int iFrame = 0;

			// skip the frames of the framework and of the listeners
			do
			{
				// A frame is skipped when its reflected type name starts with System or ends with
				// Listener, so a caller in any type whose name ends that way is passed over too.
				iFrame++;
				method = stackTrace.GetFrame( iFrame ).GetMethod();
				sTypeName = method.ReflectedType.FullName;
			}
			while ( sTypeName.StartsWith( "System" ) || sTypeName.EndsWith( "Listener" ) );

			sbPreamble.Append( sTypeName );
			sbPreamble.Append( "." );
			sbPreamble.Append( method.Name );
			sbPreamble.Append( "( " );

			// list the parameters of the calling method
			ParameterInfo[] parameters = method.GetParameters();
			for ( int i = 0; i < parameters.Length; i++ )
			{
				if ( i > 0 )
					sbPreamble.Append( ", " );

				// For example, a caller Foo.Bar(int n, string s) gives "Foo.Bar( Int32 n, String s
				// ): " followed by a tab.
				sbPreamble.Append( parameters[ i ].ParameterType.Name );
				sbPreamble.Append( " " );
				sbPreamble.Append( parameters[ i ].Name );
			}

			sbPreamble.Append( " ): \t" );
			return sbPreamble.ToString();
		} // GetPreambleMessage()
	} // class StackInfo
} // namespace ElveRo.PG5.Diagnostics
