/*
 * Plain exception type that only passes its message to Exception.
 */
using System;

namespace ElveRo.CALLAREL.NorviLix.Exceptions
{
	public class BestPracticeViolationException : Exception 
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">msg detailing the cause of exception</param>
		public BestPracticeViolationException(string message) : base(message)
		{}
	}
}
