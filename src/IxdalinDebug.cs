using System.Diagnostics;
using ABB.Robotics.Dcl;

namespace ABB.Robotics.Processes.Ixdalin
{
    /// <summary><para>Simple class to add lines of text to the Trace</para></summary>
    public class IxdalinDebug
    {
	    /// <summary>
	    /// Prints only in debug mode
	    /// </summary>
	    /// <param name="text">First part of the output test</param>
	    [Conditional("DEBUG")]
	    public static void Write(string text)
	    {
		    // All overloads carry [Conditional("DEBUG")], so in release builds the calls and the
		    // argument expressions at the call sites are removed entirely.
		    NetTrace.Write(text + "\n");
	    }
		 /// <summary>
		 /// Prints only in debug mode
		 /// </summary>
		 /// <param name="text1">First part of the output test</param>
		 /// <param name="text2">The second string that will be output</param>
		 [Conditional("DEBUG")]
		 public static void Write(string text1, string text2)
		 {
			 // text2 is already a string; a null text2 throws here in debug builds only, because
			 // in release builds the call is never compiled in.
			 NetTrace.Write(text1 + " " + text2.ToString() + "\n");
		 }
	    /// <summary>
	    /// Prints only in debug mode
	    /// </summary> 
	    /// <param name="text">First part of the output test</param>
        /// <param name="number">The digit that will be output</param>
        [Conditional("DEBUG")]
	    public static void Write(string text , float number)
	    {
		    // number.ToString() uses the current culture, so a value such as 1.5 can be written as
		    // "1,5" on a pendant with a comma decimal separator.
		    NetTrace.Write(text + " " + number.ToString() + "\n");
	    }
        /// <summary>
        /// Prints only in debug mode
        /// </summary>
        /// <param name="text">First part of the output test</param>
        /// <param name="number">The digit that will be output</param>
        [Conditional("DEBUG")]
        public static void Write(string text, int number)
        {
            NetTrace.Write(text + " " + number.ToString() + "\n");
        }
        /// <summary>
        /// Prints only in debug mode
        /// </summary>
        /// <param name="text">First part of the output test</param>
        /// <param name="number">The digit that will be output</param>
	    [Conditional("DEBUG")]
	    public static void Write(string text, bool number)
	    {
		    NetTrace.Write(text + " " + number.ToString() + "\n");
	    }
    }
}
