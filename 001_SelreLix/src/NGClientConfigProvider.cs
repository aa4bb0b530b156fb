/*
 * Loads NGClientConfig.xml from the assembly directory and copies its settings into static
 * ConfigInfo members, and returns SilentInstallOptions when the file includes inbox settings.
 * ReadConfigFile records the file's last-write ticks in ConfigInfo.InstallConfigTimeStamp after a
 * successful read, and ConfigIsNewer compares the file against that stored value. Until a read
 * succeeds, ConfigIsNewer reports true for any existing file. Load failures in ReadConfigFile are
 * logged, and in debug mode also shown in a message box, instead of being thrown. Settings
 * assigned before a failure stay in ConfigInfo.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SelreLix.Util;
using AlreTra;

namespace SelreLix
{
    public class NGClientConfigReader
    {
       public NGClientConfigReader()
       {
       }



      /// <summary>
      /// The file name is appended straight to the directory string, with no separator added here;
      /// the other members build the path the same way.
      /// </summary>
      public static bool ConfigFileExists
      {
         get{
            return  (File.Exists(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml")) ;
         }
      }

      public static bool ConfigIsNewer
      {
         get{
             bool retVal = false;
             if ( File.Exists(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml")  )
             {
                 // Ticks are compared as decimal strings. A stored value that differs by even one
                 // tick, or is null or empty because no read has succeeded, makes this property
                 // true.
                 string ticks = File.GetLastWriteTime(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml").Ticks.ToString();
                 if (!ticks.Equals(ConfigInfo.InstallConfigTimeStamp))
                 {
                      retVal = true;
                 }
             }
             return retVal;
         }
      }

      /// <summary>
      /// Nothing here catches exceptions, so a failure in Load reaches the caller. It loads a fresh
      /// config each time and does not touch ConfigInfo.
      /// </summary>
      public static bool HasSilentInstallOptions()
      {
         NGClientConfig theConfig = new NGClientConfig();
         theConfig.Load(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml");
         return theConfig.IncludeInboxSettings;
      }

      /// <summary>
      /// The result stays null unless IncludeInboxSettings is true and every step up to building
      /// the options has succeeded.
      /// </summary>
      public static SilentInstallOptions ReadConfigFile()
      {
          NGClientConfig theConfig = new NGClientConfig();
          SilentInstallOptions theOptions=null;

          try
          {
              theConfig.Load(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml");

              // Upper-casing lets "ngos" or "Ngos" match the switch cases. A null InstallType
              // would throw here, and the outer catch would then skip every assignment below.
              SetInstallationType(theConfig.InstallType.ToUpper());
              ConfigInfo.ActivationRequired = theConfig.RequiresActivation;
              ConfigInfo.AuthenticationMethod = theConfig.AuthenticationMethod;
              ConfigInfo.NGOSBaseURL = theConfig.BaseServicesUrl;
              ConfigInfo.UseLoginCredentials = theConfig.UseLoginCredentials;
              ConfigInfo.DefaultDomainName = theConfig.DefaultDomain;
              ConfigInfo.AllowEditDomain = theConfig.AllowDomainEdit;
              ConfigInfo.AllowNonSyncFeeds = theConfig.AllowNonSyncFeeds;
              ConfigInfo.OrgCode = theConfig.OrgCode;


              //set inbox install values if specified
              if (theConfig.IncludeInboxSettings)
              {
                 NGClientConfig.InboxFolderLocationType location = theConfig.InboxFolderLocation;
                 string pstPath = theConfig.InboxPstPath;
                 string pstName = theConfig.InboxPstName;
                 string newsFolderName = theConfig.InboxBaseNewsFolderName;
                 string clipFolderName = theConfig.InboxBaseClipFolderName;
                 string locationName = theConfig.InboxLocationName;
                 // The options object is created before the remaining inbox assignments. If one of
                 // those throws, the catch still returns this non-null object, while ConfigInfo is
                 // only partly updated.
                 theOptions = new SilentInstallOptions(location, pstPath, pstName, newsFolderName, clipFolderName, locationName);
                 ConfigInfo.AlertOptions = theConfig.InboxAlertOptions;
                 ConfigInfo.GlobalSubAutoClipPodcast = theConfig.InboxGlobalSubAutoClipPodcastPosts;
                 ConfigInfo.GlobalSubDownloadEnclosure = theConfig.InboxGlobalSubDownloadEnclosures;
                 ConfigInfo.GlobalSubIncludeInNewsPage = theConfig.InboxGlobalSubIncludeInNewspage;
                 ConfigInfo.GlobalSubAutoFSPodcast = theConfig.InboxGlobalSubQueuePodcastInFeedStation;
                 ConfigInfo.GlobalSubRetrieveWebPage = theConfig.InboxGlobalSubRetrieveWebPage;
                 ConfigInfo.GlobalSubTestDrive = theConfig.InboxGlobalSubTestDrive;
                 ConfigInfo.GlobalSubTestDriveDays = theConfig.InboxGlobalSubTestDriveDays;
                 ConfigInfo.GlobalSubUnsubscribe = theConfig.InboxGlobalSubUnsubscribe;
                 ConfigInfo.GlobalSubUnsubscribeDays = theConfig.InboxGlobalSubUnsubscribeDays;
                 ConfigInfo.PodcastFileExtenstions = theConfig.InboxPodcastFileTypes;
                 ConfigInfo.AlwaysCheckFeedPrefix = theConfig.InboxPromptDefaultFeedHandler;
                 ConfigInfo.ProxyAddress = theConfig.InboxProxyAddress;
                 ConfigInfo.BypassProxyOnLocal = theConfig.InboxProxyBypassOnLocal;

                 // Any value other than CustomProxy or NoProxy, including DefaultProxy itself,
                 // maps to ConfigInfo.ProxyType.DefaultProxy.
                 switch (theConfig.InboxProxyServerType)
                 {
                    case NGClientConfig.ProxyType.CustomProxy:
                          ConfigInfo.ProxyServerType = ConfigInfo.ProxyType.CustomProxy;
                          break;
                    case NGClientConfig.ProxyType.NoProxy:
                          ConfigInfo.ProxyServerType = ConfigInfo.ProxyType.NoProxy;
                          break;
                    default:
                          ConfigInfo.ProxyServerType = ConfigInfo.ProxyType.DefaultProxy;
                          break;
                 }

                 ConfigInfo.ProxyUseDefaultCredentials = theConfig.InboxProxyUseDefaultCredentials;

                // When automatic retrieval is off, the interval is stored as 0 whatever
                // InboxRetrieveInterval holds. For example, a configured interval of 30 with
                // retrieval off still stores 0.
                if (theConfig.InboxRetrieveAutomatically)
                {
                   ConfigInfo.Interval = theConfig.InboxRetrieveInterval;
                }
                else
                {
                   ConfigInfo.Interval = 0;
                }
                ConfigInfo.RetrieveAtStartup = theConfig.InboxRetrieveOnStartup;
                ConfigInfo.RetrieveStartupWait = theConfig.InboxRetrieveStartupDelay;
                ConfigInfo.ShowNewMessageNotification = theConfig.InboxShowNewPostNotification;
                ConfigInfo.ShowProgress = theConfig.InboxShowRetrieveStatus;
                ConfigInfo.ShowBusyIcon = theConfig.InboxShowTaskbarRetrieveIcon;
                ConfigInfo.UpdateNOGSOnShutdown = theConfig.InboxSyncOnOutlookClose;
                ConfigInfo.ThreadCount = theConfig.InboxThreadSetting;
                ConfigInfo.ShowSearchBar = theConfig.InboxShowSearchBar;
                ConfigInfo.SupportEmail = theConfig.SupportEmail;
             }

             // This runs last, so it is reached only when nothing above has thrown. After a failed
             // read the previous timestamp is kept, and ConfigIsNewer goes on reporting true.
             ConfigInfo.InstallConfigTimeStamp = File.GetLastWriteTime(NGUtils.GetAssemblyDir() + @"NGClientConfig.xml").Ticks.ToString();
          }
          catch (Exception exc)
          {
              // The stack trace is shown only in debug mode, but the error is logged either way.
              if (ConfigInfo.DebugMode)
              {
                  MessageBox.Show("Error reading NGClientConfig: " + exc.Message + "\r\n" + exc.StackTrace, "Error Reading NGClientConfig", MessageBoxButtons.OK, MessageBoxIcon.Error);
              }
              Logger.Error("Error reading NGClientConfig: ", exc);
          }

          return theOptions;

          }

      /// <summary>
      /// Maps the upper-cased install type onto ConfigInfo.InstallationType, and both "NGOS" and
      /// "NGHS" become InstallType.NGOS. Only "NGES" also sets ActivationState. An unknown value,
      /// such as "XYZ", throws and is caught right here: the message is logged at Info level and
      /// the type falls back to NGOS, while ActivationState is left unchanged. ReadConfigFile
      /// therefore keeps going.
      /// </summary>
      private static void SetInstallationType(string installType)
      {
          try
          {
              switch (installType)
              {
                  case "NGES":
                      ConfigInfo.InstallationType = InstallType.NGES;
					  ConfigInfo.ActivationState = ActivationStateEnum.NGES;
                      break;
                  case "NGOS":
                      ConfigInfo.InstallationType = InstallType.NGOS;
                      break;
                  case "NGHS":
                      ConfigInfo.InstallationType = InstallType.NGOS;
                      break;
                  default:
                      throw new ArgumentException("Expected 'NGES', 'NGOS', 'NGHS' - received: " + installType);
              }
          }
          catch (Exception exc)
          {
              Logger.Info("Could not read {0} from NGClientConfig - using default value: {1}", "InstallationType", exc.Message);
              ConfigInfo.InstallationType = InstallType.NGOS; // default value
          }

      }
   }

   /// <summary>
   /// Read-only carrier for the inbox folder placement from the config file: location type, PST
   /// path and name, base news and clip folder names, and location name. ReadConfigFile fills it
   /// from the NGClientConfig inbox properties.
   /// </summary>
   public class SilentInstallOptions
   {
      NGClientConfig.InboxFolderLocationType   _folderLocation;
      string  _pstPath;
      string  _pstName;
      string  _baseNewsFolderName;
      string  _baseClipFolderName;
      string  _locationName;

      public NGClientConfig.InboxFolderLocationType FolderLocation
      {
         get
         {
            return _folderLocation;
         }
      }

      public string PstPath
      {
         get
         {
            return _pstPath;
         }
      }

      public string PstName
      {
         get
         {
            return _pstName;
         }
      }

      public string BaseNewsFolderName
      {
         get
         {
            return _baseNewsFolderName;
         }
      }

      public string BaseClipFolderName
      {
         get
         {
            return _baseClipFolderName;
         }
      }

      public string LocationName
      {
         get
         {
            return _locationName;
         }
      }

      public SilentInstallOptions(NGClientConfig.InboxFolderLocationType folderLocation,
                                  string pstPath,
                                  string pstName,
                                  string baseNewsFolderName,
                                  string baseClipFolderName,
                                  string locationName)
      {
         _folderLocation = folderLocation;
         _pstPath = pstPath;
         _pstName = pstName;
         _baseNewsFolderName = baseNewsFolderName;
         _baseClipFolderName = baseClipFolderName;
         _locationName = locationName;
      }
   }

}
