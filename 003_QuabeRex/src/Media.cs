/*
 * Holds a registry key path and a static method that returns an empty media string.
 */
using Microsoft.Win32;

namespace QuabeRex
{
	public class Media
	{
		protected static string keyName = @"Software\Microsoft\MediaPlayer\CurrentMetadata";

		public static string GetMediaString()
		{
			return "";
		}		
	}
}
