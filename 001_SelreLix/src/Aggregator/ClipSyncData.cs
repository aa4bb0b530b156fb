/*
 * Keeps an in-memory index of clipped posts, persisted as an XML document whose root element
 * carries the last update time and a sync token and whose child elements each describe one post.
 * Records live in htPid keyed by post ID, while htEid maps a post EID back to a post ID, so the
 * EID-based getters resolve through both tables. The constructor loads the default store at once;
 * callers then add, update or mark posts deleted, query new and deleted posts against LastUpdate,
 * purge deleted ones with RemoveDeletedPosts, and write everything back with Save. A running count
 * of posts whose folder ID is the string "0" is kept alongside. Load, Save and GetItemsInFolder
 * lock on the instance; the other members take no lock.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using SelreLix.Util;

namespace SelreLix.Aggregator
{
	public class ClipSyncData
	{
		private static string CLIP_DATA = "ClipData";
		
		private static string SYNC_TOKEN	= "Token";
		private static string LAST_UPDATE = "LastUpdate";

		private static string CLIPPED_POST = "ClippedPost";
		private static string POST_ID = "PostID";
		private static string POST_EID = "PostEID";
		private static string POST_FOLDER_ID = "FolderID";
		private static string POST_FOLDER_EID = "FolderEID";
		private static string POST_LAST_MODIFIED = "LastModified";
		private static string POST_STATE = "State";

		/// <summary>
		/// Post ID to ClipPostInfo; the table that holds the post records themselves.
		/// </summary>
		private Hashtable htPid;
		/// <summary>
		/// Post EID to post ID; entries are added only for non-empty EIDs, and once one is removed
		/// that EID no longer resolves to its post.
		/// </summary>
		private Hashtable htEid;
		/// <summary>
		/// Number of posts whose folder ID is "0", changed by AddPost, UpdatePost and
		/// RemoveDeletedPosts; Load does not reset it.
		/// </summary>
		private int baseClipFolderItemCount;
		private string syncToken;

		// sync token property
		public string SyncToken
		{
			get { return syncToken; }
			set { syncToken = value; }
		}

		// last update property
		private DateTime lastUpdate = DateTime.MinValue;
		
		/// <summary>
		/// Backed by a field that starts at DateTime.MinValue, so until a store with LastUpdate is
		/// loaded or this is set, every post with a real timestamp counts as changed.
		/// </summary>
		public DateTime LastUpdate
		{
			get { return lastUpdate; }
			set { lastUpdate = value; }
		}

		// base clip folder item count property
		public int BaseClipFolderItemCount
		{
			get { return baseClipFolderItemCount; }
		}

		// constructor
		public ClipSyncData()
		{
			htPid = new Hashtable();
			htEid = new Hashtable();
			baseClipFolderItemCount = 0;
			// Load catches its own failures, so construction still succeeds with whatever was read
			// if the store is missing or unreadable.
			Load(SyncData.CLIP_SYNC_STORE);
		}
		
		/// <summary>
		/// Load the clip data from an XML file
		/// </summary>
		public void Load(string fileName)
		{
			// Load adds to the tables without clearing them; posts whose ID is already present are
			// skipped by AddPost.
			lock(this)
			{
				try
				{
					FileStream inp = new FileStream(fileName, FileMode.Open, FileAccess.Read);
					using (inp)
					{
						XmlTextReader xtr = new XmlTextReader(inp);
						// With no resolver the reader does not fetch external DTDs or entities.
						xtr.XmlResolver = null;
						while (xtr.Read()) 
						{
							if(xtr.IsStartElement(CLIP_DATA))
							{
								if(xtr.MoveToAttribute(LAST_UPDATE))
								{
									Logger.Debug("ClipSyncData.LastUpdate = {0}", xtr.Value);
									// The value must match SyncData.DATE_TIME_FORMAT_FULL exactly;
									// a mismatch throws and ends the whole load at the catch
									// below, keeping the posts read so far.
									lastUpdate = DateTime.ParseExact(xtr.Value, SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
								}
								if(xtr.MoveToAttribute(SYNC_TOKEN))
								{
									syncToken = xtr.Value;
								}
							}

							if(xtr.IsStartElement(CLIPPED_POST))
							{
								// Attributes may come in any order; unknown ones are ignored and
								// missing ones keep the defaults below (null strings, state 0,
								// MinValue time).
								bool hasMoreAttribs = xtr.MoveToFirstAttribute();
								string postID = null;
								string postEID = null;
								string folderID = null;
								string folderEID = null;
								int state = 0;
								DateTime lastModified = DateTime.MinValue;

								// enumerate through the attributes and grab the post info
								while (hasMoreAttribs)
								{
									if (xtr.Name == POST_ID)
									{
										postID = xtr.Value;
									}
									else if (xtr.Name == POST_EID)
									{
										postEID = xtr.Value;
									}
									else if (xtr.Name == POST_FOLDER_ID)
									{
										folderID = xtr.Value;
									}
									else if (xtr.Name == POST_FOLDER_EID)
									{
										folderEID = xtr.Value;
									}
									else if (xtr.Name == POST_LAST_MODIFIED)
									{
										lastModified = DateTime.ParseExact(xtr.Value, SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo);
									}
									else if (xtr.Name == POST_STATE)
									{
										state = Int32.Parse(xtr.Value);
									}

									hasMoreAttribs = xtr.MoveToNextAttribute(); 
								}							

								// An element without PostID is dropped; a post with no PostEID is
								// stored but cannot be found by EID.
								if (postID != null)
									AddPost(postID, postEID, folderID, folderEID, lastModified, state);
							}
						}
					}			
				}
				catch (Exception ex)
				{
					// Every failure, including a missing file, is only logged.
					Logger.Log(Logger.Level.ERROR, "Unable to open data set", ex);
				}
			}
		}		

				
		/// <summary>
		/// Save the clip data to an XML file
		/// </summary>
		public void Save(string fileName)
		{
			lock(this)
			{
				try
				{
					// FileMode.Create truncates an existing file, so the previous store is
					// replaced by what is written here.
					FileStream outp = new FileStream(fileName, FileMode.Create, FileAccess.Write);
					XmlTextWriter xtw = new XmlTextWriter(outp, Encoding.UTF8);
					xtw.WriteStartDocument();
					xtw.WriteStartElement(CLIP_DATA);
					xtw.WriteAttributeString(LAST_UPDATE, lastUpdate.ToString(SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
					xtw.WriteAttributeString(SYNC_TOKEN, syncToken);						

					// Posts are written in Hashtable enumeration order, not insertion order;
					// records in state 2 not yet purged are written too, so a reload brings them
					// back.
					foreach (ClipPostInfo clPost in htPid.Values)
					{	
						xtw.WriteStartElement(CLIPPED_POST);
						
						xtw.WriteAttributeString(POST_ID, clPost.postID);
						xtw.WriteAttributeString(POST_EID, clPost.postEID);
						xtw.WriteAttributeString(POST_FOLDER_ID, clPost.folderID);
						xtw.WriteAttributeString(POST_FOLDER_EID, clPost.folderEID);
						xtw.WriteAttributeString(POST_LAST_MODIFIED, clPost.lastModified.ToString(SyncData.DATE_TIME_FORMAT_FULL, DateTimeFormatInfo.InvariantInfo));
						xtw.WriteAttributeString(POST_STATE, clPost.state.ToString());

						xtw.WriteEndElement();
					}
					
					xtw.WriteEndElement();
					xtw.WriteEndDocument();
					// Closing the writer flushes the buffered XML before the stream itself is
					// closed.
					xtw.Close();
					outp.Close();
				}
				catch (Exception ex)
				{
					Logger.Log(Logger.Level.ERROR, "Unable to save clippings data", ex);
				}
			}
		}


		#region [public methods]
		public bool doesPostIDExist(string postID)
		{
			return htPid.Contains(postID);
		}

		public bool doesPostEIDExist(string postEID)
		{
			return htEid.Contains(postEID);
		}
		

		/// <summary>
		/// Resolves EID to ID, then confirms the record exists in htPid; "" means not found. A null
		/// postEID throws in the Hashtable lookup, which the catch logs before "" is returned.
		/// </summary>
		public string GetPostID(string postEID)
		{
			string returnVal = "";
			try
			{
				string postID = (String) htEid[postEID];
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.postID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetPostID", ex);
			}

			return returnVal;
		}
		
		/// <summary>
		/// The ID-based getters return "" (or -1 for state) for an unknown ID; the null check comes
		/// first because Hashtable indexing throws on a null key.
		/// </summary>
		public string GetPostEID(string postID)
		{
			string returnVal = "";
			try
			{
				ClipPostInfo item = null;
				
				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.postEID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetPostEID", ex);
			}

			return returnVal;
		}

		public string GetFolderID(string postID)
		{
			string returnVal = "";
			try
			{
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.folderID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetFolderID", ex);
			}

			return returnVal;
		}

		public string GetFolderEID(string postID)
		{
			string returnVal = "";
			try
			{
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.folderEID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetFolderEID", ex);
			}

			return returnVal;
		}

		/// <summary>
		/// Same two-step lookup as GetPostID, ending at the folder ID instead.
		/// </summary>
		public string GetFolderIDFromEID(string postEID)
		{
			string returnVal = "";
			try
			{
				string postID = (String) htEid[postEID];
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.folderID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetFolderIDFromEID", ex);
			}

			return returnVal;
		}

		public string GetFolderEIDFromEID(string postEID)
		{
			string returnVal = "";
			try
			{
				string postID = (String) htEid[postEID];
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.folderEID;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetFolderEIDFromEID", ex);
			}

			return returnVal;
		}

		/// <summary>
		/// -1 marks an unknown post, distinct from stored states such as 0 and 2.
		/// </summary>
		public int GetPostState(string postID)
		{
			int returnVal = -1;
			try
			{
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.state;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetPostState", ex);
			}

			return returnVal;
		}

		public int GetPostStateFromEID(string postEID)
		{
			int returnVal = -1;
			try
			{
				string postID = (String) htEid[postEID];
				ClipPostInfo item = null;

				if (postID != null)
				{
					item = (ClipPostInfo) htPid[postID];
				}

				if (item != null)
				{
					returnVal = item.state;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("GetPostStateFromEID", ex);
			}

			return returnVal;
		}

		/// <summary>
		/// Returns the live record, so changing its fields changes the index directly; null if the
		/// ID is absent.
		/// </summary>
		public ClipPostInfo GetClipPostInfo(string postID)
		{
			return (ClipPostInfo) htPid[postID];
		}

		public ClipPostInfo GetClipPostInfoByEID(string postEID)
		{
			ClipPostInfo item = null;
			string postID = (String) htEid[postEID];
			if (postID != null)
			{
				item = (ClipPostInfo) htPid[postID];
			}


			return item;
		}

		/// <summary>
		/// Matches on folderEID with exact, case-sensitive comparison and returns post EIDs, not
		/// post IDs.
		/// </summary>
		public string[] GetItemsInFolder(string entryId)
		{
			StringCollection keySet = new StringCollection();
			lock(this)
			{
				foreach (ClipPostInfo item in htPid.Values)
				{
					if (item.folderEID.Equals(entryId))
						keySet.Add(item.postEID);
				}
			}

			string[] keyArray = new string[keySet.Count];
			keySet.CopyTo(keyArray, 0);

			return keyArray;
		}
		

		/// <summary>
		/// Appends to the caller's list without clearing it; lastModified must be strictly after
		/// LastUpdate. Example: with LastUpdate 10:00, a state 1 post at 10:01 is added, one
		/// stamped exactly 10:00 is not.
		/// </summary>
		public void GetNewClippedPosts(ArrayList newPosts)
		{
			foreach(ClipPostInfo postInfo in htPid.Values)
			{
				if (postInfo.lastModified > this.lastUpdate && postInfo.state != 2) //2 = STATE_DELETED
				{
					newPosts.Add(postInfo);
				}
			}
		}

		/// <summary>
		/// Mirror of GetNewClippedPosts for state 2, collecting IDs rather than records.
		/// </summary>
		public void GetDeletedClippedPosts(ArrayList postIDs)
		{
			foreach(ClipPostInfo postInfo in htPid.Values)
			{
				if (postInfo.lastModified > this.lastUpdate && postInfo.state == 2)
				{
					postIDs.Add(postInfo.postID);
				}
			}
		}

		/// <summary>
		/// postID must already be present, otherwise item is null and the call throws; the old EID
		/// mapping is dropped first so the old EID stops resolving.
		/// </summary>
		public void SetPostEID(string postID, string postEID)
		{
			ClipPostInfo item = (ClipPostInfo) htPid[postID];

			if (item.postEID != null)
				htEid.Remove(item.postEID);
			
			item.postEID = postEID;
			htEid[postEID] = postID;
		}

		public void RemoveDeletedPosts()
		{
			try
			{
				Logger.Debug("START REMOVE " + htPid.Count);
				// IDs are gathered first and removed in a second pass because a Hashtable cannot
				// be modified while its Values are being enumerated.
				Hashtable postTable = new Hashtable();

				// first find deleted posts
				foreach(ClipPostInfo postInfo in htPid.Values)
				{					
					if (postInfo.state == 2) //2 = STATE_DELETED
					{
						// Passing "" as the new folder makes the decrement happen exactly when the
						// deleted post sat in folder "0".
						SubtractFromBaseClipFolderItemCount("", postInfo.folderID);
						postTable.Add(postInfo.postID, postInfo.postEID);
					}
				}

				// now remove
				string postEID;
				foreach(string postID in postTable.Keys)
				{
					postEID = (string) postTable[postID];
					htPid.Remove(postID);

					if (postEID != null && postEID.Length > 0)
						htEid.Remove(postEID);
				}

		
			   Logger.Debug("END REMOVE " + htPid.Count);
			}
			catch (Exception ex)
			{
				Logger.Error("RemoveDeletedPosts", ex);
			}
		}

		/// <summary>
		/// Soft delete: the record stays, with state 2 and a current timestamp so
		/// GetDeletedClippedPosts reports it as changed since LastUpdate, until RemoveDeletedPosts
		/// purges it. An unknown EID changes nothing.
		/// </summary>
		public void MarkPostDeleted(string postEID)
		{
			string postID = (string) htEid[postEID];
			Logger.Debug("Marking post {0} as deleted", postID); 
			if (postID != null)
			{
				ClipPostInfo item = (ClipPostInfo) htPid[postID];    
				if (item != null)
				{
					item.state = 2;//2 = STATE_DELETED
					item.lastModified = DateTime.Now;
				}                   
			}
		}

		
		/// <summary>
		/// A duplicate PostID is ignored entirely, and an EID already mapped keeps its first post;
		/// the folder count grows only for folder "0".
		/// </summary>
		public void AddPost(string PostID, string PostEID, string FolderID, string FolderEID, DateTime LastModified, int State)
		{
		    try
		    {
				Logger.Debug("Adding post to folder {0}", FolderEID); 
				if (!htPid.Contains(PostID)) 
				{
					htPid.Add(PostID, new ClipPostInfo(PostID, PostEID, FolderID, FolderEID, LastModified, State)); 

					if (PostEID != null && PostEID.Length > 0)
					{
						if (!htEid.Contains(PostEID))
							htEid.Add(PostEID, PostID);
					}

					AddToBaseClipFolderItemCount(FolderID);
				}
		    }
		    catch (Exception ex)
		    {
				Logger.Error("AddPost", ex);
		    }
		}

		/// <summary>
		/// An unknown ID falls through to AddPost; a known one is overwritten field by field and
		/// its EID mapping moved to the new EID.
		/// </summary>
		public void UpdatePost(string PostID, string PostEID, string FolderID, string FolderEID, DateTime LastModified, int State)
		{
			try
			{
				string oldFolderID = "";
				Logger.Debug("Updating post to folder {0}", FolderEID); 

				if (!htPid.Contains(PostID)) 
				{
					AddPost(PostID, PostEID, FolderID, FolderEID, LastModified, State);
				}
				else 
				{
					ClipPostInfo item = (ClipPostInfo) htPid[PostID];

					oldFolderID = item.folderID;

					if (item.postEID != null)
						htEid.Remove(item.postEID);

					item.postEID = PostEID;
					item.folderID = FolderID;
					item.folderEID = FolderEID;
					item.lastModified = LastModified;
					item.state = State;

					if (PostEID != null)
						htEid[PostEID] = PostID;

					// Leaving "0" decrements, entering "0" increments, staying in "0" changes
					// nothing. Example: old "0", new "7" calls Subtract("7", "0") and decrements;
					// old "7", new "0" calls Add("0") and increments.
					if (oldFolderID == "0")
					{
						SubtractFromBaseClipFolderItemCount(FolderID, oldFolderID);
					}
					else
					{
						AddToBaseClipFolderItemCount(FolderID);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error("UpdatePost", ex);
			}
		}

		// Base clip folder item count maintenance functions
		private void AddToBaseClipFolderItemCount(string folderID)
		{
			if (folderID == "0")
			{
				baseClipFolderItemCount++;
				Logger.Debug("BaseClipFolderItemCount ADD - {0}", baseClipFolderItemCount);
			}
		}

		/// <summary>
		/// Decrements only when a post leaves folder "0" for any other value, including the "" that
		/// RemoveDeletedPosts passes.
		/// </summary>
		private void SubtractFromBaseClipFolderItemCount(string folderID, string oldFolderID)
		{
			if (folderID != "0" && oldFolderID == "0")
			{
				baseClipFolderItemCount--;
				Logger.Debug("BaseClipFolderItemCount SUBTRACT - {0}", baseClipFolderItemCount);
			}
		}

		#endregion
	}
}
