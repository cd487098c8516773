using System;

namespace ABB.Robotics.Processes.Ixdalin
{
    /// <summary>
    /// This exception is raised when there has been an error in the 
    ///  Plug-In's Inter Process Communication
    /// </summary>
    public class DIPCCommunicationException : Exception
    {
        /// <summary>
        /// The default constructor
        /// </summary>
        public DIPCCommunicationException()
            : base()
        {
        }
        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="message">
        /// the message to be presented
        /// </param>
        public DIPCCommunicationException
            (
            string message
            )
            : base(message)
        {            
        }
        /// <summary>
        /// The more advanced constructor
        /// </summary>
        /// <param name="message">
        /// the message to be presented
        /// </param>
        /// <param name="inner">
        /// the inner exception
        /// </param>
        public DIPCCommunicationException(string message, Exception inner)
            :base(message, inner)
        {            
        }
    }
}
