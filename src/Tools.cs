/*
 * Declares a Tools class with a DebugTime method taking text.
 */
using Android.Util;

namespace RENNEDEX
{
    public class Tools
    {
        public Tools()
        {
        }
		public void DebugTime(string texte)
		{
		}
	}
}
