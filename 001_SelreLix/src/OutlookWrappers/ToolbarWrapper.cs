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
		private Microsoft.Office.Core.CommandBarButton miConfigureBlogs;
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

			if (miConfigureBlogs != null)
			{
				NGUtils.ReleaseComObject(miConfigureBlogs);
				miConfigureBlogs = null;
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

		/// <summary>
		/// Adds the toolbar with its search box and the main menu to the explorer; runs on every
		/// activation and folder switch, and builds them only once.
		/// </summary>
		public void InitializeToolbar()
		{
			if (m_cbInboxToolbar != null)
				return;
			Office.CommandBars bars = m_olExplorer.CommandBars;
			m_cbInboxToolbar = bars.Add(_S("ToolbarName"), Office.MsoBarPosition.msoBarTop, false, true);

			m_cbpInboxPopupMenu = (Office.CommandBarPopup)AddControl(Office.MsoControlType.msoControlPopup);
			m_cbpInboxPopupMenu.Caption = _S("ToolbarName");
			miUpdateAllFeeds = AddMenuItem(OnUpdateAllFeeds, "UpdateAllFeeds", false, "UpdateAllFeeds.bmp");
			miAddSubscriptions = AddMenuItem(OnAddSubscriptions, "AddSubscriptions", true, "AddSubscriptions.bmp");
			miManageSubscriptions = AddMenuItem(OnManageSubscriptions, "ManageSubscriptions", false, "ManageSubscriptions.bmp");
			miReadingHabits = AddMenuItem(OnReadingHabits, "ReadingHabits", false, "ReadingHabits.bmp");
			miCleanupWizard = AddMenuItem(OnCleanupWizard, "CleanupWizard", false, "CleanupWizard.bmp");
			miPostToBlog = (Office.CommandBarPopup)m_cbpInboxPopupMenu.Controls.Add(Office.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			miPostToBlog.Caption = _S("PostToBlog");
			miStartNewPost = AddMenuItem(miPostToBlog, OnStartNewPost, "StartNewPost", false, "StartNewPost.bmp");
			miStartNewQuotePost = AddMenuItem(miPostToBlog, OnStartNewQuotePost, "StartNewQuotePost", false, "StartNewQuotePost.bmp");
			miConfigureBlogs = AddMenuItem(miPostToBlog, OnConfigureBlogs, "ConfigureBlogs", true, "OtherOptions.bmp");
			miOtherOptions = AddMenuItem(OnOtherOptions, "OtherOptions", true, "OtherOptions.bmp");
			AddMenuItem(OnNewsPageOptions, "NewsPageOptions", false, "OtherOptions.bmp");
			AddMenuItem(OnColumnMappings, "ColumnMappings", false, "OtherOptions.bmp");
			miAlerts = AddMenuItem(OnAlerts, "Alerts", false, "Alerts.bmp");
			miSynchronizeWithGarbeBex = AddMenuItem(OnSynchronize, "SynchronizeWithGarbeBex", true, "Synchronize.bmp");
			miCheckForUpdates = AddMenuItem(OnCheckForUpdates, "CheckForUpdates", false, "CheckForUpdates.bmp");
			AddMenuItem(OnConnectionTest, "ConnectionTest", false, "Synchronize.bmp");
			miHelp = AddMenuItem(OnHelp, "Help", true, "Help.bmp");
			miGarbeBexForums = AddMenuItem(OnForums, "GarbeBexForums", false, "Forums.bmp");
			miProvideFeedback = AddMenuItem(OnProvideFeedback, "ProvideFeedback", false, "ProvideFeedback.bmp");
			miAbout = AddMenuItem(OnAbout, "About", true, "About.bmp");

			btnUpdateAllFeeds = (Office.CommandBarButton)AddControl(Office.MsoControlType.msoControlButton);
			SetCommandBarButtonProperties(btnUpdateAllFeeds, new Office._CommandBarButtonEvents_ClickEventHandler(OnUpdateAllFeeds), _S("UpdateAllFeeds"), _S("UpdateAllFeeds"), Office.MsoButtonStyle.msoButtonIconAndCaption, false, "SelreLix.Toolbar.UpdateAllFeeds.bmp", "btnUpdateAllFeeds");

			if (ConfigInfo.ShowSearchBar)
			{
				Office.CommandBarComboBox search = (Office.CommandBarComboBox)AddControl(Office.MsoControlType.msoControlEdit);
				search.Caption = _S("SearchForFeeds");
				search.TooltipText = _S("SearchForFeeds");
				Connect.SyncForm.AddOutlookComboBox(search, m_nginbox);
			}
			m_cbInboxToolbar.Visible = true;
			OnSyncChanged();
		}

		private object AddControl(Office.MsoControlType type)
		{
			return m_cbInboxToolbar.Controls.Add(type, Type.Missing, Type.Missing, Type.Missing, true);
		}

		private Office.CommandBarButton AddMenuItem(Office._CommandBarButtonEvents_ClickEventHandler onClick, string name, bool beginGroup, string icon)
		{
			return AddMenuItem(m_cbpInboxPopupMenu, onClick, name, beginGroup, icon);
		}

		private Office.CommandBarButton AddMenuItem(Office.CommandBarPopup menu, Office._CommandBarButtonEvents_ClickEventHandler onClick, string name, bool beginGroup, string icon)
		{
			Office.CommandBarButton item = (Office.CommandBarButton)menu.Controls.Add(Office.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			SetCommandBarButtonProperties(item, onClick, _S(name), _S(name), Office.MsoButtonStyle.msoButtonIconAndCaption, beginGroup, "SelreLix.Toolbar." + icon, name);
			return item;
		}

		#region Click handlers
		private void OnUpdateAllFeeds(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			m_nginbox.UpdateAllFeeds();
		}

		private void OnAddSubscriptions(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			m_nginbox.ShowAddSubscriptions();
		}

		private void OnManageSubscriptions(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			using (Dialogs.DialogManageSubscriptions dialog = new Dialogs.DialogManageSubscriptions(m_nginbox))
				dialog.ShowDialog();
		}

		/// <summary>
		/// Lists the subscriptions by the visits counted for their folders.
		/// </summary>
		private void OnReadingHabits(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			Aggregator.Subscription[] subs = m_nginbox.InboxSubs.GetCompleteSubscriptionList();
			Array.Sort(subs, delegate(Aggregator.Subscription a, Aggregator.Subscription b) { return b.NumVisits.CompareTo(a.NumVisits); });
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (Aggregator.Subscription s in subs)
				sb.AppendLine(_S("ReadingHabitsLine", s.title, s.NumVisits));
			MessageBox.Show(sb.ToString(), _S("ReadingHabits"));
		}

		private void OnCleanupWizard(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			using (WizardCleanUp.WizardFormCleanUp wizard = new WizardCleanUp.WizardFormCleanUp(m_nginbox))
				wizard.ShowDialog();
		}

		private void OnStartNewPost(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			PostToWeblog post = new PostToWeblog(m_nginbox.postManager, m_nginbox);
			if (post.Init())
				post.PostThisItem(null);
		}

		private void OnStartNewQuotePost(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			Microsoft.Office.Interop.Outlook.Selection selection = m_olExplorer.Selection;
			if (selection.Count == 0)
				return;
			PostToWeblog post = new PostToWeblog(m_nginbox.postManager, m_nginbox);
			if (post.Init())
				post.PostThisItem(selection[1]);
		}

		private void OnConfigureBlogs(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			PostToWeblog post = new PostToWeblog(m_nginbox.postManager, m_nginbox);
			if (post.Init())
				post.Configure();
		}

		private void OnOtherOptions(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			using (Dialogs.Options.DialogUpdateFeedsOptions options = new Dialogs.Options.DialogUpdateFeedsOptions())
				options.ShowDialog();
		}

		private void OnNewsPageOptions(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			m_nginbox.ShowOptions();
		}

		private void OnColumnMappings(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			using (Dialogs.ColMappingDlg dialog = new Dialogs.ColMappingDlg())
				dialog.ShowDialog();
		}

		private void OnAlerts(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			m_nginbox.postManager.ShowAlerts();
		}

		private void OnSynchronize(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			m_nginbox.Synchronize();
		}

		private void OnConnectionTest(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			using (WizardConnectionTest.WizardFromConnectionTest wizard = new WizardConnectionTest.WizardFromConnectionTest(m_nginbox))
				wizard.ShowDialog();
		}

		private void OnCheckForUpdates(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			if (!m_nginbox.CheckForUpdates())
				MessageBox.Show(_S("NoUpdates"), _S("CheckForUpdates"));
		}

		private void OnHelp(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			OpenLink(ConfigInfo.HelpPath);
		}

		private void OnForums(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			OpenLink(ConfigInfo.NGINBOX_FORUMS_URL);
		}

		private void OnProvideFeedback(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			OpenLink(ConfigInfo.GarbeBexFeedbackUrl);
		}

		private void OnAbout(Office.CommandBarButton ctrl, ref bool cancelDefault)
		{
			MessageBox.Show(_S("AboutText", BuildInfo.VersionString), _S("About"));
		}

		private void OpenLink(string link)
		{
			try
			{
				System.Diagnostics.Process.Start(link);
			}
			catch (Exception e)
			{
				Logger.Error("ToolbarWrapper: cannot open " + link, e);
			}
		}
		#endregion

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
			try
			{
				return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture( image );
			}
			catch (NotImplementedException)
			{
				// Mono has no OLE pictures: the button keeps no face of its own
				return null;
			}
		}
	}
}
