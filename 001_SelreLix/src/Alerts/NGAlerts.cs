using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using SelreLix.Util;

namespace SelreLix.Alerts
{
	/// <summary>
	/// Holds the user's alerts and stores them on disk.
	/// </summary>
	public class NGAlerts : GlobalizedObject
	{
		/// <summary>
		/// Built once per process from the user's app-data path; both saving and loading use this
		/// one file, so moving it orphans any earlier alerts.
		/// </summary>
		public static readonly string NG_ALERTS_FILE = NGUtils.GetUserAppDataPath() + "alerts.xml";

		/// <summary>
		/// Constructor
		/// </summary>
		public NGAlerts ()
		{		
			// Keyed by alert id, so two alerts with the same id cannot both be held; the second
			// Add throws.
			allAlerts = new Hashtable();
		}

		/// <summary>
		/// Loads the alerts from disk
		/// </summary>
		public void LoadAlerts ()
		{
			// Loading replaces the in-memory set rather than merging, so alerts created before
			// this call are lost unless saved first.
			allAlerts.Clear();
			if (File.Exists(NG_ALERTS_FILE))
			{
				ReadAlertsFromFile();
			}
		}

		/// <summary>
		/// Saves the alerts file to disk
		/// </summary>
		public void SaveAlerts ()
		{
			lock (this)
			{
				try
				{
					// write out xml file
					FileStream fs = new FileStream(NG_ALERTS_FILE, FileMode.Create, FileAccess.Write);
					XmlTextWriter xtw = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
					xtw.WriteStartDocument();
					xtw.WriteStartElement(ALERT_INFO);
						// Stored so ids keep counting up across runs and a new alert never reuses
						// the id of one already in the file.
						xtw.WriteAttributeString(LAST_ID_USED, lastIdUsed.ToString());
						
					// Hashtable order is arbitrary, so the file is not in date order; readers sort
					// after loading.
					foreach(NGAlertInfo alert in allAlerts.Values)
					{
						xtw.WriteStartElement(ALERT);
							xtw.WriteAttributeString(ALERT_ID, alert.ID.ToString());
							xtw.WriteAttributeString(TYPE, ((int)alert.AlertType).ToString());
							xtw.WriteAttributeString(ICON, ((int)alert.Icon).ToString());
							xtw.WriteAttributeString(DESCRIPTION, alert.Description);
							xtw.WriteAttributeString(MESSAGE, alert.Message);
							// Must use the same format string that ReadAlertsFromFile passes to
							// ParseExact, or every alert fails to load.
							xtw.WriteAttributeString(TIMESTAMP, alert.TimeStamp.ToString(ConfigInfo.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
							xtw.WriteAttributeString(AUX_DATA_1, alert.AuxData1);
							xtw.WriteAttributeString(AUX_DATA_2, alert.AuxData2);
							xtw.WriteAttributeString(AUX_DATA_3, alert.AuxData3);
							xtw.WriteAttributeString(AUX_DATA_4, alert.AuxData4);
							xtw.WriteAttributeString(READ, alert.Read.ToString());
						xtw.WriteEndElement();
					}
					xtw.WriteEndElement();
					xtw.WriteEndDocument();
					xtw.Close();
					fs.Close();
				}
				catch (Exception ex)
				{
                    Logger.Error("Unable to save alert data", ex);
				}
			}
		}

		/// <summary>
		/// Creates a new alert
		/// </summary>
		public void CreateNewAlert (NGAlertType t, NGAlertIcon i, string d, string m, DateTime ts, string a1, string a2, string a3, string a4, bool r)
		{
			// Raised on every create, even for alerts marked read; only the NewAlerts setter
			// lowers it.
			hasNewAlerts = true;

			NGAlertInfo ai = new NGAlertInfo();
			// Ids start at 1 on a fresh store, since lastIdUsed begins at 0, and grow by one per
			// alert.
			lastIdUsed++;
			ai.ID = lastIdUsed;
			ai.AlertType = t;
			ai.Icon = i;
			ai.Description = d;
			ai.Message = m;
			ai.TimeStamp = ts;
			ai.AuxData1 = a1;
			ai.AuxData2 = a2;
			ai.AuxData3 = a3;
			ai.AuxData4 = a4;
			ai.Read = r;
			try
			{
				// A duplicate id is logged and the alert dropped; lastIdUsed has still advanced,
				// so that id is skipped.
				allAlerts.Add(ai.ID, ai);
			}
			catch (Exception ex)
			{
				Logger.Error("Could not create an alert", ex);

			}
		}

		/// <summary>
		/// Gets a specific alert by id
		/// </summary>
		/// <param name="alertID">The id of the alert</param>
		/// <returns>The alert info object for this alert, or null</returns>
		public NGAlertInfo GetAlert (int alertID)
		{
			return (NGAlertInfo)allAlerts[alertID];
		}

		/// <summary>
		/// Gets a sorted list of alerts with the most recent at the top
		/// </summary>
		public NGAlertInfo[] GetAllAlerts ()
		{
			ArrayList sortedAlerts = new ArrayList(allAlerts.Values);
			// Uses NGAlertInfo's CompareTo, which puts the latest timestamp first.
			sortedAlerts.Sort();

			return (NGAlertInfo[])sortedAlerts.ToArray(typeof(NGAlertInfo));
		}

		/// <summary>
		/// Reads in all the alerts
		/// </summary>
		private void ReadAlertsFromFile ()
		{
			lock (this)
			{
				try
				{
					using (FileStream fs = new FileStream(NG_ALERTS_FILE, FileMode.Open, FileAccess.Read))
					{
						XmlTextReader xtr = new XmlTextReader(fs);
						// No resolver, so external DTDs or entities in the file are never fetched.
						xtr.XmlResolver = null;

						while (xtr.Read())
						{
							if (xtr.IsStartElement(ALERT_INFO))
							{
								// Overwrites the counter that was in memory; a file written by
								// SaveAlerts always carries it before any alert.
								if (xtr.MoveToAttribute(LAST_ID_USED)) lastIdUsed = int.Parse(xtr.Value);
							}

							if (xtr.IsStartElement(ALERT))
							{
								NGAlertInfo alert = new NGAlertInfo();
								bool moreAttributes = true;
								while (moreAttributes)
								{
									// Attributes may come in any order; unknown names are skipped,
									// and missing ones leave the field at its default.
									if (xtr.Name == ALERT_ID) alert.ID = int.Parse(xtr.Value);
									else if (xtr.Name == TYPE) alert.AlertType = (NGAlertType)int.Parse(xtr.Value);
									else if (xtr.Name == ICON) alert.Icon = (NGAlertIcon)int.Parse(xtr.Value);
									else if (xtr.Name == DESCRIPTION) alert.Description = xtr.Value;
									else if (xtr.Name == MESSAGE) alert.Message = xtr.Value;
									else if (xtr.Name == TIMESTAMP ) alert.TimeStamp = DateTime.ParseExact(xtr.Value, ConfigInfo.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
									else if (xtr.Name == AUX_DATA_1 ) alert.AuxData1 = xtr.Value;
									else if (xtr.Name == AUX_DATA_2 ) alert.AuxData2 = xtr.Value;
									else if (xtr.Name == AUX_DATA_3 ) alert.AuxData3 = xtr.Value;
									else if (xtr.Name == AUX_DATA_4 ) alert.AuxData4 = xtr.Value;
									else if (xtr.Name == READ ) alert.Read = bool.Parse(xtr.Value);
									
									// Reads attributes of the current element until none remain;
									// the reader then stays on the last attribute.
									moreAttributes = xtr.MoveToNextAttribute();
								}
								try
								{
									// A repeated id in the file keeps the first alert and logs the
									// rest.
									allAlerts.Add(alert.ID, alert);
								}
								catch (Exception ex)
								{
									Logger.Error("Could not load an alert", ex);
								}
							}
						}
						fs.Close();
					}
				}
				catch (Exception ex)
				{
					// Any parse error aborts the rest of the file, but alerts read before it stay
					// loaded.
					Logger.Error("Unable to open data set", ex);
				}
			}
		}


		/// <summary>
		/// Deletes an alert
		/// </summary>
		/// <param name="ai">The alert info object for the alert to delete</param>
		public void RemoveAlert (NGAlertInfo ai)
		{
			// Only changes memory; the file still holds the alert until SaveAlerts runs.
			allAlerts.Remove(ai.ID);
		}

		/// <summary>
		/// Marks an alert as read or unread Note: not save to disk until after save is called
		/// </summary>
		/// <param name="alertID">The alert id</param>
		/// <param name="read">True to mark as read, false to mark as unread</param>
		public void MarkAlertRead (int alertID, bool read)
		{
			NGAlertInfo ai = (NGAlertInfo)allAlerts[alertID];
			if (ai != null) ai.Read = read;
		}


		public bool NewAlerts
		{
			get{return hasNewAlerts;}
			set{hasNewAlerts = value;}
		}

		public int NumberOfAlerts
		{
			get {return allAlerts.Count;}
		}

		public int NumberOfUnreadAlerts
		{
			get
			{
				int c = 0;
				foreach(NGAlertInfo ai in allAlerts.Values)
				{
					if (!ai.Read) c++;
				}
				
				return c;
			}
		}

		/// <summary>
		/// Gets the message string for the most recent alert
		/// </summary>
		public string LastMessage
		{
			get 
			{
				ArrayList sortedAlerts = new ArrayList(allAlerts.Values);
				sortedAlerts.Sort();

				// An empty store yields an empty string rather than null.
				if (sortedAlerts.Count <= 0) return "";
				return ((NGAlertInfo)sortedAlerts[0]).Message;
			}
		}

		/// <summary>
		/// Clears all the alerts from the alert info
		/// </summary>
		public void ClearAllAlerts ()
		{
			allAlerts.Clear();
		}

		public int LastIDUsed
		{
			get {return lastIdUsed;}
		}

		//set when a new alert is created
		private bool hasNewAlerts;
		private Hashtable allAlerts;
		private int lastIdUsed;

		//alerts xml file scheme constants
		private readonly string ALERT_INFO = "alertInfo";
		private readonly string LAST_ID_USED = "lastIdUsed";
		private readonly string ALERT = "alert";
		private readonly string ALERT_ID = "id";
		private readonly string TYPE = "type";
		private readonly string ICON = "icon";
		private readonly string DESCRIPTION = "description";
		private readonly string MESSAGE = "message";
		private readonly string TIMESTAMP = "timeStamp";
		private readonly string AUX_DATA_1 = "auxData1";
		private readonly string AUX_DATA_2 = "auxData2";
		private readonly string AUX_DATA_3 = "auxData3";
		private readonly string AUX_DATA_4 = "auxData4";
		private readonly string READ = "read";
	}

	/// <summary>
	/// A single alert.
	/// </summary>
	public class NGAlertInfo : GlobalizedObject, IComparable
	{
		public string AlertTypeString
		{
			get 
			{
				// The label comes from the icon, not from AlertType, so an alert's label follows
				// the icon it was given.
				if (Icon == NGAlertIcon.errorIcon) return _S("Error");
				else if (Icon == NGAlertIcon.warnIcon) return _S("Warning");
				else if (Icon == NGAlertIcon.infoIcon) return _S("Information");	
				
				return "";
			}
		}

		#region IComparable Members

		int IComparable.CompareTo(object x)
		{
			if (x is NGAlertInfo)
			{
				NGAlertInfo ai = (NGAlertInfo)x;
				// Newer timestamps sort first; alerts with the same time are ordered by id, higher
				// first.
				int c = ai.timeStamp.CompareTo(timeStamp);
				return (c != 0) ? c : ai.id.CompareTo(id);
			}
			else return 1;
		}

		#endregion

		#region Getters and Setters
		public int ID
		{
			get {return id;}
			set{id = value;}
		}

		public NGAlertType AlertType
		{
			get {return alertType;}
			set {alertType = value;}
		}

		public NGAlertIcon Icon
		{
			get {return icon;}
			set {icon = value;}
		}

		public string Description
		{
			get {return description;}
			set {description = value;}
		}

		public string Message
		{
			get {return message;}
			set {message = value;}
		}

		public DateTime TimeStamp
		{
			get{return timeStamp;}
			set {timeStamp = value;}
		}

		public string AuxData1
		{
			get {return auxData1;}
			set {auxData1 = value;}
		}

		public string AuxData2
		{
			get {return auxData2;}
			set {auxData2 = value;}
		}

		public string AuxData3
		{
			get {return auxData3;}
			set {auxData3 = value;}
		}

		public string AuxData4
		{
			get {return auxData4;}
			set {auxData4 = value;}
		}

		public bool Read
		{
			get {return read;}
			set {read = value;}
		}
		#endregion

		#region Alert Info Object Fields

		private int id;
		private NGAlertType alertType;
		private NGAlertIcon icon;
		private string description;
		private string message;
		private DateTime timeStamp;
		private string auxData1;
		private string auxData2;
		private string auxData3;
		private string auxData4;
		private bool read;
		#endregion
	}
}
