#define CUSTOMICONS

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using Office = Microsoft.Office.Core;
using SelreLix.Util;

namespace SelreLix.OutlookWrappers
{
	/// <summary>
	/// wraps the Outlook CommandBar and allows
	/// for usage in a simple/controlled manner
	/// </summary>
	internal class ToolbarWrapper : GlobalizedObject, IDisposable
	{
		//Toolbar fields
		private Microsoft.Office.Core.CommandBar m_cbInboxToolbar;
		private Microsoft.Office.Core.CommandBarPopup m_cbpInboxPopupMenu;
		private Microsoft.Office.Core.CommandBarButton btnGarbeBexMainMenu;
		private Microsoft.Office.Core.CommandBarButton btnUpdateAllFeeds;
		private Microsoft.Office.Core.CommandBarButton miUpdateAllFeeds;
		private Microsoft.Office.Core.CommandBarButton miAddSubscriptions;
		private Microsoft.Office.Core.CommandBarButton miManageSubscriptions;
		private Microsoft.Office.Core.CommandBarButton miReadingHabits;
		private Microsoft.Office.Core.CommandBarButton miCleanupWizard;
		private Microsoft.Office.Core.CommandBarPopup miPostToBlog;
		private Microsoft.Office.Core.CommandBarButton miStartNewPost;
		private Microsoft.Office.Core.CommandBarButton miStartNewQuotePost;
		private Microsoft.Office.Core.CommandBarButton miOtherOptions;
		private Microsoft.Office.Core.CommandBarButton miHelp;
		private Microsoft.Office.Core.CommandBarButton miGarbeBexForums;
		private Microsoft.Office.Core.CommandBarButton miSynchronizeWithGarbeBex;
		private Microsoft.Office.Core.CommandBarButton miAbout;
		private Microsoft.Office.Core.CommandBarButton miCheckForUpdates;
		private Microsoft.Office.Core.CommandBarButton miAlerts;
		private Microsoft.Office.Core.CommandBarButton miProvideFeedback;
		
		private Microsoft.Office.Interop.Outlook.Explorer			m_olExplorer;
		
		private Connect m_nginbox;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="nginbox"></param>
		/// <param name="olExplorer"></param>
		public ToolbarWrapper(Connect nginbox, Microsoft.Office.Interop.Outlook.Explorer olExplorer)
		{
			m_nginbox = nginbox;
			m_olExplorer = olExplorer;
		}

		#region IDisposable Members

		/// <summary>
		/// Does nothing; COM objects are released by Cleanup()
		/// </summary>
		public void Dispose()
		{
		}

		#endregion

		//Clean up
		
		/// <summary>
		/// Releases COM objects 
		/// </summary>
		public void Cleanup()
		{
			if (m_cbInboxToolbar != null) 
			{
				//Save position of the shared toolbar
				ConfigInfo.CBLeft		= m_cbInboxToolbar.Left;
				ConfigInfo.CBRowIndex	= m_cbInboxToolbar.RowIndex;
				ConfigInfo.CBPos		= (int)m_cbInboxToolbar.Position;
				ConfigInfo.CBVisible	= m_cbInboxToolbar.Visible;
				ConfigInfo.CBTop		= m_cbInboxToolbar.Top;
			}
	
			if (m_cbInboxToolbar != null)
			{
				NGUtils.ReleaseComObject(m_cbInboxToolbar);
				m_cbInboxToolbar = null;
			}

			if (m_cbpInboxPopupMenu != null)
			{
				NGUtils.ReleaseComObject(m_cbpInboxPopupMenu);
				m_cbpInboxPopupMenu = null;
			}

			if (btnGarbeBexMainMenu != null)
			{
				NGUtils.ReleaseComObject(btnGarbeBexMainMenu);
				btnGarbeBexMainMenu = null;
			}

			if (btnUpdateAllFeeds != null)
			{
				NGUtils.ReleaseComObject(btnUpdateAllFeeds);
				btnUpdateAllFeeds = null;
			}

			if (miUpdateAllFeeds != null)
			{
				NGUtils.ReleaseComObject(miUpdateAllFeeds);
				miUpdateAllFeeds = null;
			}

			if (miAddSubscriptions != null)
			{
				NGUtils.ReleaseComObject(miAddSubscriptions);
				miAddSubscriptions = null;
			}

			if (miManageSubscriptions != null)
			{
				NGUtils.ReleaseComObject(miManageSubscriptions);
				miManageSubscriptions = null;
			}

			if (miReadingHabits != null)
			{
				NGUtils.ReleaseComObject(miReadingHabits);
				miReadingHabits = null;
			}

			if (miPostToBlog != null)
			{
				NGUtils.ReleaseComObject(miPostToBlog);
				miPostToBlog = null;
			}

			if (miStartNewPost != null)
			{
				NGUtils.ReleaseComObject(miStartNewPost);
				miStartNewPost = null;
			}

			if (miStartNewQuotePost != null)
			{
				NGUtils.ReleaseComObject(miStartNewQuotePost);
				miStartNewQuotePost = null;
			}

			if (miOtherOptions != null)
			{
				NGUtils.ReleaseComObject(miOtherOptions);
				miOtherOptions = null;
			}

			if (miHelp != null)
			{
				NGUtils.ReleaseComObject(miHelp);
				miHelp = null;
			}

			if (miGarbeBexForums != null)
			{
				NGUtils.ReleaseComObject(miGarbeBexForums);
				miGarbeBexForums = null;
			}

			if (miSynchronizeWithGarbeBex != null)
			{
				NGUtils.ReleaseComObject(miSynchronizeWithGarbeBex);
				miSynchronizeWithGarbeBex = null;
			}

			if (miAbout != null)
			{
				NGUtils.ReleaseComObject(miAbout);
				miAbout = null;
			}

			if (miCheckForUpdates != null)
			{
				NGUtils.ReleaseComObject(miCheckForUpdates);
				miCheckForUpdates = null;
			}

			if (miCleanupWizard != null)
			{
				NGUtils.ReleaseComObject(miCleanupWizard);
				miCleanupWizard = null;
			}

			if (miProvideFeedback != null)
			{
				NGUtils.ReleaseComObject(miProvideFeedback);
				miProvideFeedback = null;
			}
		}

		//Helper methods
		
		private void SetCommandBarButtonProperties(Microsoft.Office.Core.CommandBarButton cmdBarButton, Office._CommandBarButtonEvents_ClickEventHandler onClick, string caption,
			string tooltip, Microsoft.Office.Core.MsoButtonStyle style, bool beginGroup, string iconResourceName, string tag)
		{
			try
			{
				cmdBarButton.Click += onClick;
				cmdBarButton.Caption = caption;
				cmdBarButton.TooltipText = tooltip;
				cmdBarButton.Style = style;
				cmdBarButton.BeginGroup = beginGroup;
				
				#if CUSTOMICONS
					AddCustomIcon(iconResourceName, cmdBarButton);
				#endif

				cmdBarButton.Tag = tag;
			}
			catch (Exception e)
			{
				if (ConfigInfo.DebugMode)
				{
					System.Windows.Forms.MessageBox.Show(e.Message + "\r\n" + e.StackTrace);
				}
				
				Logger.Error("SetCommandBarButtonProperties: ", e);
			}
		}

		private void SetCommandBarButtonProperties(Microsoft.Office.Core.CommandBarButton cmdBarButton, Office._CommandBarButtonEvents_ClickEventHandler onClick, string caption,
			string tooltip, Microsoft.Office.Core.MsoButtonStyle style, bool beginGroup, int faceID, string tag)
		{
			try
			{
				cmdBarButton.Click += onClick;
				cmdBarButton.Caption = caption;
				cmdBarButton.TooltipText = tooltip;
				cmdBarButton.Style = style;
				cmdBarButton.BeginGroup = beginGroup;
				cmdBarButton.FaceId = faceID;
				cmdBarButton.Tag = tag;
			}
			catch (Exception e)
			{
				if(ConfigInfo.DebugMode)
				{
					System.Windows.Forms.MessageBox.Show(faceID + " - " + e.Message + "\r\n" + e.StackTrace);
				}
				Logger.Error("SetCommandBarButtonProperties: ", e);
			}
		}


		/// <summary>
		/// Raised when the sync state changes
		/// </summary>
		public void OnSyncChanged()
		{
			bool isEnabled = (ConfigInfo.ActivationState != ActivationStateEnum.Disabled);
			
			miUpdateAllFeeds.Visible = isEnabled;
			btnUpdateAllFeeds.Enabled = isEnabled;
			
			miAddSubscriptions.Visible			= isEnabled;
			miManageSubscriptions.Visible		= isEnabled;
			miReadingHabits.Visible				= isEnabled;
			miCleanupWizard.Visible				= isEnabled;
			miOtherOptions.Visible				= isEnabled;
			miAlerts.Visible					= isEnabled;
			miPostToBlog.Visible				= isEnabled;
			miSynchronizeWithGarbeBex.Visible	= !ConfigInfo.NGOSSyncSubscriptions;
			miCheckForUpdates.Visible			= ConfigInfo.ActivationState != ActivationStateEnum.NGES;
		}

		/// <summary>
		/// Raised when a blog is selected
		/// </summary>
		/// <param name="enabled"></param>
		public void OnEnablePostChanged(bool enabled)
		{
			miPostToBlog.Enabled = enabled;
		}

		//custom icon support
		private void AddCustomIcon(string resourceName, Microsoft.Office.Core.CommandBarButton btn)
		{
			try
			{
				Assembly a = Assembly.GetAssembly(m_nginbox.GetType());
				Stream img = a.GetManifestResourceStream( resourceName );
				Bitmap icon = new Bitmap(img);
				
				if (m_nginbox.postManager.IsOutlookXP())
				{
					btn.Picture = AxHost2.GetIPictureDispFromPicture(icon);
					btn.Mask = AxHost2.GetIPictureDispFromPicture(CreateMask(icon));
				}
				else
				{
					//Outlook 2003
					MakeBitmapTransparent(icon);
					SaveCurrentClipboard();
					Clipboard.SetDataObject(icon);
					btn.PasteFace();
					RestoreClipboard();
				}
			}
			catch(Exception e)
			{
				if (ConfigInfo.DebugMode)
				{
					System.Windows.Forms.MessageBox.Show(e.Message + "\r\n" + e.StackTrace);
				}

				Logger.Error("Could not create custom toolbar image: " + e.Message);
			}
		}
		
		private DataObject clipboardPreserve;
		private void SaveCurrentClipboard() 
		{
			IDataObject clipDataObj = Clipboard.GetDataObject();
			clipboardPreserve = new DataObject();

			foreach(string format in clipDataObj.GetFormats(false)) 
			{
				clipboardPreserve.SetData(format, clipDataObj.GetData(format));
			}
		}
		
		private void RestoreClipboard() 
		{
			if (clipboardPreserve != null)
			{
				Clipboard.SetDataObject(clipboardPreserve, true);
			}
		}

		
		private void MakeBitmapTransparent(System.Drawing.Bitmap icon)
		{
			System.Drawing.Color color = icon.GetPixel(0, 0);
			for (int x = icon.Width-1; x >= 0; x--)
			{
				for (int y = icon.Height-1; y >= 0; y--)
				{
					if (icon.GetPixel(x, y)==color)
					{
						icon.SetPixel(x, y, System.Drawing.Color.FromKnownColor(KnownColor.Control));
					}
				}
			}
		}

		private System.Drawing.Bitmap CreateMask(System.Drawing.Bitmap original)
		{
			System.Drawing.Bitmap mask = new System.Drawing.Bitmap(16, 16);
			System.Drawing.Color color = original.GetPixel(0, 0);
			for (int x = original.Width-1; x >= 0; x--)
			{
				for (int y = original.Height-1; y >= 0; y--)
				{
					if (color==original.GetPixel(x,y))
					{
						//if it is the color,
						//  set it as transparent
						mask.SetPixel(x, y, System.Drawing.Color.White);
					}
					else
					{
						// if it is not the color, set it as masked
						mask.SetPixel(x, y, System.Drawing.Color.Black);
					}
				}
			}
			return mask;
		}
	}
	
	/// <summary>
	/// Provides access to the GetIPictureDispFromPicture method 
	/// </summary>
	public class AxHost2 : AxHost
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AxHost2() : base(null) {}

		/// <summary>
		/// Wraps IPictureDispFromPicture
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		public static stdole.IPictureDisp GetIPictureDispFromPicture( System.Drawing.Image image )
		{
			return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture( image );
		}
	}
}
