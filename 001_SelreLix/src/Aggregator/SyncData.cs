/*
 * Keeps sync state in a DataSet with a post-state table and a one-row version table, stored as XML
 * with schema in sync.db. The constructor builds the schema, loads the file, and compares the
 * stored version with currentVersion. It passes any mismatch to PostSyncData, which then loads
 * posts.db. Save stamps the version, writes sync.db, then saves the post, clip and folder stores.
 * Dispose calls Save before releasing the tables.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace SelreLix.Aggregator
{
	public class SyncData : IDisposable
	{
		//Current syncdb version 
		private static string currentVersion = "1";
		/// <summary>
		/// Static initializers compute these store paths once, from the user app data path.
		/// </summary>
		public static string SYNC_STORE = NGUtils.GetUserAppDataPath() + @"sync.db";
		public static string POST_SYNC_STORE = NGUtils.GetUserAppDataPath() + @"posts.db";
		public static string CLIP_SYNC_STORE = NGUtils.GetUserAppDataPath() + @"clip.db";
		private static string VERSION_TABLE = "SyncDBVersionInfo";
		private static string VERSION_COL = "Version";
		public readonly static string DATE_TIME_FORMAT_FULL="yyyy-MM-ddTHH:mm:ss:ffff";

		/// <summary>
		/// Holds both tables and is also the lock object shared by Load and Save.
		/// </summary>
		private DataSet _ds;
		private DataTable _postTable;
		private DataTable _versionTable;
		/// <summary>
		/// View over the version table; its first row, when present, carries the stored version.
		/// </summary>
		private DataView  _dvVersionInfo;

		private FolderSyncData _folderSyncData;
		private PostSyncData _postSyncData;
		private ClipSyncData _clipSyncData;
		public FolderSyncData folderSyncData
		{
		 get { return _folderSyncData; }
		}
		public PostSyncData postSyncData
		{
			get { return _postSyncData; }
		}
		public  ClipSyncData clipSyncData
		{
			get { return _clipSyncData; }
		}
		//To check if we have receive the subscriptions data in the last sync.
		private DateTime lastUpdate_ = DateTime.MinValue;
		public DateTime LastUpdate
		{
			get {return lastUpdate_;}
			set {lastUpdate_ = value;}
		}
		public SyncData(SubscriptionManager inboxSubs)
		{
			bool initSyncDB = false;
			string loadedDBVersion = "";
			_ds = new DataSet("SyncData");
			//Create the post table
			_postTable = _ds.Tables.Add(PostSyncData.POST_STATE_TABLE_NAME);
			// Unique post ids: a duplicate id in loaded or added rows raises ConstraintException.
			_postTable.Columns.Add(PostSyncData.POST_ID_COL).Unique = true;
			_postTable.Columns.Add(PostSyncData.POST_STATE_COL).DataType = Type.GetType("System.Int32");
			_postTable.Columns.Add(PostSyncData.POST_LAST_UPDATED_COL).DataType = Type.GetType("System.DateTime");
			_postTable.Columns.Add(PostSyncData.POST_ENTRY_ID_COL).DataType = Type.GetType("System.String");
			_postTable.Columns.Add(PostSyncData.POST_LOCKED_FOR_SYNC_COL).DataType = Type.GetType("System.Int32");
			_postTable.Columns.Add(PostSyncData.POST_GUID_HASH_COL).DataType = Type.GetType("System.String");
			_postTable.Columns.Add(PostSyncData.POST_TITLE_HASH_COL).DataType = Type.GetType("System.String");
			_postTable.Columns.Add(PostSyncData.POST_LINK_HASH_COL).DataType = Type.GetType("System.String");
			_postTable.Columns.Add(PostSyncData.POST_DESCRIPTION_HASH_COL).DataType = Type.GetType("System.String");

			//Create the syncDB version table
			_versionTable = _ds.Tables.Add(VERSION_TABLE);
			_versionTable.Columns.Add(VERSION_COL).DataType = Type.GetType("System.String");
			
			// Any load failure is only logged here; the tables stay empty and construction
			// continues.
			try
			{
				Load(SYNC_STORE);
			}
			catch(Exception ex)
			{
				SelreLix.Util.Logger.Log(SelreLix.Util.Logger.Level.ERROR,"Unable to load data set: ", ex);
			}
			
			//Check the syncDB version
			this._dvVersionInfo = new DataView(this._versionTable);
			if (this._dvVersionInfo.Count >0)
			{
				loadedDBVersion = (string)this._dvVersionInfo[0][VERSION_COL];
			}
			//if the current version and the DB version are not the same invalidate all posts
			initSyncDB = !currentVersion.Equals(loadedDBVersion);

			// Must come after the version check, because the flag is fixed when PostSyncData is
			// built.
			_postSyncData = new PostSyncData(new DataView(_postTable), initSyncDB);
			_postSyncData.Load(POST_SYNC_STORE, inboxSubs);
			_folderSyncData = new FolderSyncData();
			_clipSyncData = new ClipSyncData();
		}
		public void Dispose()
		{
			Save(SYNC_STORE);
			_postSyncData.Dispose();
			_folderSyncData.Dispose();
			this._dvVersionInfo.Dispose();
			this._postTable.Dispose();
			this._versionTable.Dispose();
			_ds.Dispose();
		}
		/// <summary>
		/// ReadXml merges into the existing DataSet using the schema in the file.
		/// </summary>
		public void Load(string fileName)
		{
			//Load posts table info
			lock(this._ds)
			{
				try
				{
					// A missing file raises FileNotFoundException, an IOException, so it is only
					// logged below. Other errors, such as malformed XML, reach the constructor's
					// catch.
					using(FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read) )
						this._ds.ReadXml(fs, XmlReadMode.ReadSchema);
				}
				catch(IOException ex)
				{
					SelreLix.Util.Logger.Log(SelreLix.Util.Logger.Level.ERROR,"Unable to open data set: ", ex);
				}
			}

		}
		public void Save(string fileName)
		{
			// Inside the lock the version row is created or overwritten with currentVersion, so
			// the next load sees a matching version.
			lock(this._ds)
			{
				//Store the current version
				if (this._dvVersionInfo.Count > 0)
				{
					//Update version
					this._dvVersionInfo[0][VERSION_COL] = currentVersion;
				}
				else
				{
					//New version
					this._dvVersionInfo.Table.Rows.Add(new object[]{currentVersion} );
				}

				//Save data to sync store
				this._ds.WriteXml(SYNC_STORE, XmlWriteMode.WriteSchema);
			}
			// These run outside the lock, after sync.db is written, in the order posts, clippings,
			// folders.
			this.postSyncData.Save(POST_SYNC_STORE);
			this.clipSyncData.Save(CLIP_SYNC_STORE);
			this._folderSyncData.Save();
		}
	}
}
