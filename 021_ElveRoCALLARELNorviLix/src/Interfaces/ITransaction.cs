/*
 * Pairs a settable answer to a request with a read-only ManualResetEvent, a signal that stays set
 * once raised until it is explicitly reset.
 */
using System.Threading;

namespace ElveRo.CALLAREL.NorviLix.Interfaces
{
    public interface ITransaction
    {
        /// <summary>
        /// Gets and sets the answer associated with the request
        /// </summary>
        IRequest Answer
        {
            set;
            get;
        }
        /// <summary>
        ///  Retrieves the  associated request Event
        /// </summary>
        ManualResetEvent Event
        {
            get;
        }
    }
}
