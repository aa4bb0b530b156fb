/*
 * Reads and writes per-user settings in the Windows registry and reports which Outlook version is
 * installed. IntOfficeVersion reads the versioned ProgID under Outlook.Application\CurVer.
 * MasterCategoriesList uses that number to build the per-version Outlook Categories key, and it
 * stores the list as UTF-16 bytes above version 9 or as a plain string otherwise. The dialog size
 * properties go through WriteCurrentUser and ReadCurrentUserInt, which share the KEY_NAME key
 * under HKEY_CURRENT_USER. OutlookVersion instead creates an Outlook Application object through
 * COM to read its version string.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;
namespace QuabeRex
{
	/// <summary>
	/// Summary description for ConfigInfo.
	/// </summary>
	public class ConfigInfo
	{
		public ConfigInfo()
		{
		}

		/// <summary>
		/// returns the major version of the installed version of Outlook
		/// </summary>
		public static string OutlookVersion
        {
			get
			{
                // Creating the Application object goes through COM automation. Any failure, such
                // as Outlook not being registered, is caught and gives an empty string.
                try {
                    Microsoft.Office.Interop.Outlook.Application oApp =
                        new Microsoft.Office.Interop.Outlook.Application();
                    string sVer = oApp.Version;

                    // Only the text before the first dot is returned, so "11.0.8169" gives "11".
                    string[] versionParts = sVer.Split('.');
                    return versionParts[0];
                }
                catch {
                    return "";
                }
			}
		}//getter
	

		
		/// <summary>
		/// Fixed subkey under HKEY_CURRENT_USER that holds the dialog size values handled below.
		/// </summary>
		protected static string KEY_NAME = @"Software\LORLEVEL\GarbeBex\ZenveVia";
		///<summary>
		/// returns a list of the current master categories
		///</summary>
		public static string MasterCategoriesList 
		{
			get {
				// The path embeds the major version, so 11 gives
				// Software\Microsoft\Office\11.0\Outlook\Categories.
				string keyString = @"Software\Microsoft\Office\" + IntOfficeVersion.ToString() + ".0\\Outlook\\Categories";
				RegistryKey outlookCategories = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyString);
				if( outlookCategories != null ) {
					object theMasterList = outlookCategories.GetValue( "MasterList" );
					if( theMasterList != null ) {
                        string returnVal = "";
                        // The format follows the version: above 9 the stored value is decoded as
                        // UTF-16 bytes, otherwise it is cast to a string.
                        if (IntOfficeVersion > 9)
                            returnVal = System.Text.Encoding.Unicode.GetString((byte[])theMasterList);
                        else
                            returnVal = (string)theMasterList;
						return returnVal.Trim();
					} else
						return "";
				} else
					return "";
			}
			set {
                string keyString = @"Software\Microsoft\Office\" + IntOfficeVersion.ToString() + ".0\\Outlook\\Categories";
				// The key is opened writable. If it is missing, it is created and then reopened
				// writable.
				RegistryKey outlookCategories = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyString,true);
				if( outlookCategories == null ) {
					outlookCategories = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyString);
					outlookCategories = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyString,true);
				}
                if (IntOfficeVersion > 9)
                {
                    byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(value);
                    // The buffer has two extra zero bytes, so the value ends in a UTF-16 null
                    // character. For example, "Work" encodes to 8 bytes and is stored as 10.
                    byte[] masterListUnicode = new byte[unicodeBytes.Length+2];
                    for (int i = 0; i < unicodeBytes.Length; ++i)
                        masterListUnicode[i] = unicodeBytes[i];

                    outlookCategories.SetValue("MasterList", masterListUnicode);
                }
                else
                   outlookCategories.SetValue( "MasterList" , value);
			}
		}//getter

        /// this is really just for XP machines.
        /// we want to know if outlook is installed at all, but we don't know what version. 
        /// because the registry key changes per-version, we need to figure out exactly which version
        /// is installed on the current machine... the only way we figure this out... is with this crazy
        /// rigamorolo
        private bool IsOutlookInstalled()
        {
            // The version-independent ProgID is tried first. The Office subkeys are scanned only
            // when it is not registered.
            Type myType = Type.GetTypeFromProgID("Outlook.Application", false);
            if (myType == null)
            {
                RegistryKey outlookRegKey = null;
                try
                {
                    outlookRegKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office", false);
                    if (outlookRegKey != null)
                    {
                        double highestVersion = 0.0;
                        double thisVersion = 0.0;
                        string[] officeVersions = outlookRegKey.GetSubKeyNames();
                        for (int i = 0; i < officeVersions.Length; i++)
                        {
                            thisVersion = 0.0;
                            try
                            {
                                // Names are parsed with en-US number format so "11.0" reads as 11
                                // under any culture. Names that are not numbers throw, the error
                                // is swallowed, and they count as 0.
                                thisVersion = Convert.ToDouble(officeVersions[i], System.Globalization.CultureInfo.CreateSpecificCulture("en-US").NumberFormat);
                            }
                            catch
                            {
                            }

                            if (thisVersion > highestVersion)
                                highestVersion = thisVersion;
                        }

                        outlookRegKey.Close();

                        // The double is printed with the current culture, so a comma separator is
                        // turned into a dot. A highest version of 11 asks for
                        // "Outlook.Application.11".
                        if (highestVersion != 0.0)
                            myType = Type.GetTypeFromProgID("Outlook.Application." + highestVersion.ToString().Replace(",", "."), false);
                    }
                }
                catch
                {
                    if (outlookRegKey != null)
                        outlookRegKey.Close();
                }
            }

            return myType != null;
        }



        public static int IntOfficeVersion
        {
            get
            {
                RegistryKey officeRegKey = null;
                try
                {
                    // The default value of CurVer names the versioned ProgID. If that value is
                    // absent, "Outlook.Application.9" is used.
                    officeRegKey = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer", false);
                    if (officeRegKey != null)
                    {
                        string offVer = officeRegKey.GetValue(@"", @"Outlook.Application.9").ToString();
                        officeRegKey.Close();

                        int periodOffset = offVer.LastIndexOf(".");
                        if (periodOffset >= 0)
                        {
                            // Everything up to and including the last dot is removed, so
                            // "Outlook.Application.11" gives 11. A non-numeric suffix throws and
                            // falls through to the final return.
                            offVer = offVer.Remove(0, periodOffset + 1);
                            return Convert.ToInt32(offVer);
                        }
                    }
                }
                catch
                {
                    if (officeRegKey != null)
                        officeRegKey.Close();
                }

                // 9 is the result when the key is missing, the value has no dot, or reading or
                // parsing fails.
                return 9;
            }
        }//getter


		public static int SelectBlogsToPostToDialogWidth 
		{
			// Gives 344 when the key or the value is absent.
			get	{ return ReadCurrentUserInt("SelectBlogsToPostToDialogWidth",344); }
			set { WriteCurrentUser("SelectBlogsToPostToDialogWidth",value); }
		}

		public static int SelectBlogsToPostToDialogHeight 
		{
			get	{ return ReadCurrentUserInt("SelectBlogsToPostToDialogHeight",160); }
			set { WriteCurrentUser("SelectBlogsToPostToDialogHeight",value); }
		}


		private static void WriteCurrentUser(string valueName, int newVal)
		{
			// CreateSubKey opens the key and creates it if absent, so a write does not depend on
			// an earlier read. The finally closes it even if SetValue throws.
			RegistryKey CurrentUserMasterKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey( KEY_NAME );
			try
			{
				CurrentUserMasterKey.SetValue( valueName, newVal );
			}
			finally
			{
				CurrentUserMasterKey.Close();
			}
		}

		private static int ReadCurrentUserInt(string valueName, int defValue)
		{
			int val = defValue;
			// A missing key keeps the default. A stored value is turned into text and parsed, so
			// content that is not an integer makes int.Parse throw out of this method after the
			// key is closed.
			RegistryKey currentUserMasterKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( KEY_NAME );
			if( currentUserMasterKey != null )
			{
				try
				{
					val = int.Parse(currentUserMasterKey.GetValue( valueName, defValue ).ToString());
				}
				finally
				{
					currentUserMasterKey.Close();
				}
			}
			
			return val;
		}

	}
}
