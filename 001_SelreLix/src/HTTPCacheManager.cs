/*
 * Stores ETag and Last-Modified values per URL so later downloads can be conditional, and persists
 * them to an XML file whose path is the install path with http.xml appended. Download builds a
 * request through the caller's delegate. The shared manager then adds the stored validators and
 * turns off automatic redirects. Download follows up to five redirects itself, and CheckResponse
 * records validators from each response along the way. A 304 reply returns true with no stream;
 * any other reply has its body decoded for gzip or deflate and copied into a rewound memory
 * stream. The reader fills the table through Add when the manager is constructed, Save writes the
 * whole table back, and both swallow any exception.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections;
using System.Xml;

using SelreLix.Aggregator;

namespace SelreLix
{
	public class HttpCacheManager
	{
		private static HttpCacheManager active = null;

		private static string cacheDirName;

		public static HttpCacheManager Current
		{
			get
			{
				if( active == null )
				{
					// The second null check inside the lock stops two threads that both saw null
					// from each building a manager, which would read the file twice.
					lock( typeof(HttpCacheManager) )
					{
						if( active == null )
						{
							active = new HttpCacheManager();
						}
					}
				}

				return active;
			}
		}

		/// <summary>
		/// Runs before first use, so the directory exists before the constructor's reader opens the
		/// file.
		/// </summary>
		static HttpCacheManager()
		{
            cacheDirName = AggregatorConfig.InstallPath;
                
			Directory.CreateDirectory( cacheDirName );
		}

		internal static string CacheFileName()
		{
			// No separator is inserted, so the file lands inside the directory only if InstallPath
			// ends with one.
			return cacheDirName + "http.xml";
		}

		public HttpCacheManager()
		{
			cacheInfo = new Hashtable();
			HttpCacheInfoReader rdr = new HttpCacheInfoReader();
			// The reader swallows errors, so a missing or malformed file leaves the table empty or
			// only partly filled.
			rdr.Load( this );
		}	

		/// <summary>
		/// Keys are request URIs as produced by Uri.ToString; UpdateRequest and CheckResponse must
		/// build keys the same way for lookups to match.
		/// </summary>
		private Hashtable cacheInfo;

		public delegate WebRequest CreateRequestDelegate( string url, ICredentials credentials, bool allowZip );

		/// <summary>
		/// Reads in 8192-byte chunks until a read returns 0, waiting up to 60000 ms (one minute)
		/// per chunk. On timeout it closes the input and throws. The returned stream is left at its
		/// end, so callers seek to 0.
		/// </summary>
		private static Stream MemStreamFromStream( Stream input )
		{
			int read = 0;
			byte[] buffer = new byte[8192];
			MemoryStream ms = new MemoryStream();

			do
			{
                System.IAsyncResult result = input.BeginRead(buffer, 0, 8192, null,null);
				bool complete = result.AsyncWaitHandle.WaitOne(60000,true);
				if (complete)
				{ 
					read = input.EndRead(result);
				}
				else
				{ 
					input.Close();
					throw new ApplicationException("Timed out reading data");
				}

				if( read > 0 )
				{
					ms.Write( buffer, 0, read );
				}
			} while( read > 0 );

			return ms;
		}

        /// <summary>
        /// Returns true only for 304 Not Modified, with responseStream left null; false means
        /// responseStream holds the body. newPermUrl and redirectingServer stay empty unless a 301
        /// is seen.
        /// </summary>
        public static bool Download(CreateRequestDelegate requestBuilder, string url, ICredentials credentials, bool addToCache, bool forceDownload, out string newPermUrl, out string redirectingServer, out Stream responseStream)
		{
			newPermUrl = "";
			redirectingServer = "";
			responseStream = null;
			int redirectCount = 0;
            WebResponse res = null;
            
			do
			{
                SelreLix.Util.Logger.Log(SelreLix.Util.Logger.Level.Verbose, "HttpCacheManager downloading {0}", url);

				WebRequest req = requestBuilder( url, credentials, true );
				if( req != null )
				{
					// A forced download passes false, so no validators are sent, but automatic
					// redirects are still disabled.
					Current.UpdateRequest( req, !forceDownload );
				}

				try
				{
					res = req.GetResponse();
				}
				catch( WebException ex )
				{
					// HttpWebRequest reports 304 as a WebException; that case is turned back into
					// an ordinary response, and every other failure is rethrown.
					HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
					if( errorResponse == null || errorResponse.StatusCode != HttpStatusCode.NotModified )
					{
						throw;
					}
					res = errorResponse;
				}

				// A non-empty result is the absolute redirect target, which becomes the URL for
				// the next pass of the loop.
				url = Current.CheckResponse( req, res, addToCache, ref newPermUrl, ref redirectingServer );
				if( url.Length > 0 )
				{
					// we're doing another request because there's a redirect.  
					// close this one
					res.Close();
					res.Dispose();
				}
			
				redirectCount++;
			} while( url.Length > 0 && redirectCount < 5 );

			// Example: five redirects in a row leave redirectCount at 5 with url non-empty, so
			// this throws; if the fifth reply is final, url is empty and the code continues.
			if( redirectCount == 5 && url.Length > 0 )
			{
				throw new Exception("max redirects reached");
			}

            HttpWebResponse hresponse = res as HttpWebResponse;
            // A 304 reached after redirects also ends here without touching the body.
            if (hresponse != null && hresponse.StatusCode == HttpStatusCode.NotModified)
            {
                res.Close();
                res.Dispose();
                return true; //no need to read the stream. 
            }

			Stream s = null;
			try
			{
				Stream rs = res.GetResponseStream();
				Stream memStream = null;
			
				string contentEncoding = res.Headers["Content-Encoding"];
				if( contentEncoding != null )
				{
					contentEncoding = contentEncoding.ToLower();
					
					if( contentEncoding == "gzip" )
					{
						rs = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(rs);
						s = MemStreamFromStream( rs );
					}
					else if( contentEncoding == "deflate" )
					{
						// A deflate body is buffered first so it can be read twice: once as
						// zlib-wrapped data and, if that fails, again as raw deflate.
						memStream = MemStreamFromStream( rs );

                        try
                        {
                            memStream.Seek(0, SeekOrigin.Begin);
                            rs = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(memStream);
                            s = MemStreamFromStream(rs);
                        }
                        catch (ICSharpCode.SharpZipLib.SharpZipBaseException)
                        {
                            if (s != null)
                            {
                                s.Close();
                            }

                            memStream.Seek(0, SeekOrigin.Begin);
                            // Inflater(true) expects no zlib header, which covers servers that
                            // send bare deflate data.
                            rs = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(memStream, new ICSharpCode.SharpZipLib.Zip.Compression.Inflater(true));
                            s = MemStreamFromStream(rs);
                        }
					}
					else
					{
						// unknown content encoding.  Pretend there's nothing to translate
						s = MemStreamFromStream( rs );
					}
				}
				else
				{ 
					s = MemStreamFromStream( rs );
				}
			
				// Rewinds so the caller reads from the start.
				s.Seek( 0L, SeekOrigin.Begin );

				responseStream = s;

				rs.Close();
			
				if( memStream != null )
					memStream.Close();
			}
			finally
			{
				// Runs even if decoding throws; the body has already been copied into memory, so
				// closing the response loses nothing.
				res.Close();
				res.Dispose();
			}
			
			return false;
		}

		/// <summary>
		/// cacheFileExists decides whether stored validators are applied. Disabling redirects
		/// happens regardless, because Download follows them itself and records each hop.
		/// </summary>
		public void UpdateRequest( WebRequest req, bool cacheFileExists )
		{
			HttpWebRequest hreq = req as HttpWebRequest;
			
			if( cacheFileExists && cacheInfo.ContainsKey(req.RequestUri.ToString()) )
			{
				HttpCacheInfo info = (HttpCacheInfo)cacheInfo[req.RequestUri.ToString()];
				
				if( info != null )
				{
                    SelreLix.Util.Logger.Log(SelreLix.Util.Logger.Level.Verbose, "HttpCacheManager.UpdateRequest {2} Etag {0} If-None-Match {1}", info.ETag, info.LastModified, req.RequestUri.AbsoluteUri);

                    if (info.ETag.Length > 0)
					{
						req.Headers["If-None-Match"] = info.ETag;
					}

					if( info.LastModified.Length > 0 && hreq != null)
					{
						try
						{
							// An unparsable stored date is ignored, so only If-Modified-Since is
							// dropped and the ETag is still sent.
							hreq.IfModifiedSince = DateTime.Parse( info.LastModified );
						}
						catch( System.FormatException )
						{ }
					}
				}
			}

			if( hreq != null )
			{
				// we're going to handle redirects ourselves so we can cache data along the way
				hreq.AllowAutoRedirect = false;
			}
		}

		/// <summary>
		/// Returns an absolute redirect URL for 300, 301, 302 and 307, and an empty string
		/// otherwise. Location is resolved against the request URI, so relative values work. Only a
		/// 301 sets newPermUrl and redirServer, the latter to that response's own URI. Non-HTTP
		/// responses are treated as 200.
		/// </summary>
		public string CheckResponse( WebRequest req, WebResponse res, bool addToCache, ref string newPermUrl, ref string redirServer )
		{
			HttpCacheInfo info = null;

			string requestUri = req.RequestUri.ToString();
			if( cacheInfo.ContainsKey(requestUri) )
			{
				info = (HttpCacheInfo)cacheInfo[requestUri];
			}
			else
			{
				info = new HttpCacheInfo();
			}

			string redirUrl = "";

			Uri uri = new Uri( requestUri );

			HttpWebResponse hres = res as HttpWebResponse;
			HttpStatusCode status = HttpStatusCode.OK;
			if( hres != null )
			{
				status = hres.StatusCode;
			}

            SelreLix.Util.Logger.Log(SelreLix.Util.Logger.Level.Verbose, "HttpCacheManager.CheckResponse: status {0}", status);


            switch (status)
			{
				case HttpStatusCode.MovedPermanently:
					redirUrl = new Uri(uri, res.Headers["location"]).ToString();
					newPermUrl = redirUrl;
					redirServer = hres.ResponseUri.AbsoluteUri;
					break;
				case HttpStatusCode.Found:
                    redirUrl = new Uri(uri, res.Headers["location"]).ToString();
					break;
				case HttpStatusCode.TemporaryRedirect:
                    redirUrl = new Uri(uri, res.Headers["location"]).ToString();
                    break;
                case HttpStatusCode.MultipleChoices:
                    redirUrl = new Uri(uri, res.Headers["location"]).ToString();
                    break;

				case HttpStatusCode.OK:
					// A header missing from the reply keeps the previous stored value. Without
					// addToCache both validators are cleared, so the next request for this URL is
					// unconditional.
					if( addToCache )
					{
                        if (res.Headers["Etag"] != null)
						{
							info.ETag = res.Headers["Etag"];
						}

						if( res.Headers["Last-Modified"] != null )
						{
							info.LastModified = res.Headers["Last-Modified"];
						}
					}
					else
					{
                        info.ETag = "";
						info.LastModified = "";
					}
					break;
				// Covers 304 among others; with addToCache the stored validators stay as they
				// were.
				default:
					if( !addToCache )
					{
						info.ETag = "";
						info.LastModified = "";
					}
					break;
			}
			
			// Every response writes an entry, so each redirect hop gets one, and an unseen URL
			// gets empty validators.
			Hashtable.Synchronized( cacheInfo )[requestUri] = info;
			
			return redirUrl;
		}

		/// <summary>
		/// Used by the reader during construction; a repeated URL overwrites the earlier entry.
		/// </summary>
		public void Add( string url, HttpCacheInfo i )
		{
			cacheInfo[url] = i;			
		}

		public void Delete( string url )
		{
			if( cacheInfo.ContainsKey(url) )
			{
				Hashtable.Synchronized( cacheInfo ).Remove( url );
			}
		}

		/// <summary> Saves the cache information to a file.</summary>
		public void Save()
		{
			HttpCacheInfoWriter wtr = new HttpCacheInfoWriter();
			wtr.Save( cacheInfo );
		}
		
	}

	/// <summary>
	/// Element names are shared by the writer and reader, so the file format depends on both using
	/// the same constants.
	/// </summary>
	internal class HttpCacheConsts
	{
		internal const string ROOT = "httpCache";
		internal const string ITEM = "item";
		internal const string URL = "url";
		internal const string ETAG = "etag";
		internal const string LASTMOD = "lastModified";
		internal const string COOKIE = "cookie";
	}

	public class HttpCacheInfoWriter
	{
		/// <summary>
		/// FileMode.Create replaces the file on each save. An entry with null info is written with
		/// its URL only, and the reader then loads it with empty validators. Errors are swallowed,
		/// so a failed save is silent.
		/// </summary>
		public void Save( Hashtable cache )
		{
			try
			{
				using( FileStream output = new FileStream( HttpCacheManager.CacheFileName(), FileMode.Create ) )
				{
					XmlTextWriter wtr = new XmlTextWriter( output, null );
					wtr.Formatting = Formatting.Indented;
					wtr.WriteStartDocument();
					wtr.WriteStartElement( HttpCacheConsts.ROOT );
					foreach( string entry in cache.Keys )
					{
						wtr.WriteStartElement( HttpCacheConsts.ITEM );
						wtr.WriteElementString(HttpCacheConsts.URL, entry);
						HttpCacheInfo info = (HttpCacheInfo)cache[entry];
						if( info != null )
						{
							wtr.WriteElementString( HttpCacheConsts.ETAG, info.ETag );
							wtr.WriteElementString( HttpCacheConsts.LASTMOD, info.LastModified );
						}
						wtr.WriteEndElement();
					}
					wtr.WriteEndDocument();
					wtr.Flush();
					wtr.Close();
				}
			}
			catch(Exception)
			{
			}

		}
	}

	public class HttpCacheInfoReader
	{
		/// <summary>
		/// Expects the root element, then items holding url followed by optional etag and
		/// lastModified in that order. The loop continues while the reader sits on another item
		/// after each end tag. An empty root or missing file throws and is swallowed, and items
		/// read before an error stay added.
		/// </summary>
		public void Load( HttpCacheManager mgr )
		{
			try
			{
				using( FileStream fs = new FileStream( HttpCacheManager.CacheFileName(), FileMode.Open ) )
				{
					XmlTextReader rdr = new XmlTextReader( fs );
					rdr.XmlResolver = null;
					rdr.WhitespaceHandling = WhitespaceHandling.Significant;
					rdr.ReadStartElement( HttpCacheConsts.ROOT );
					do
					{
						rdr.ReadStartElement( HttpCacheConsts.ITEM );
						string url = rdr.ReadElementString( HttpCacheConsts.URL );
						string tag = readElementStringIfExists(rdr, HttpCacheConsts.ETAG, "");
						string date = readElementStringIfExists(rdr, HttpCacheConsts.LASTMOD, "" );
				
						mgr.Add( url,new HttpCacheInfo(tag,date) );

						rdr.ReadEndElement();
					} while( rdr.LocalName == HttpCacheConsts.ITEM );
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Returns the default without consuming anything when the current element has a different
		/// name, so an absent optional element does not break the read order.
		/// </summary>
		private string readElementStringIfExists( XmlTextReader rdr, string elemName, string defValue)
		{
			if( rdr.LocalName == elemName )
				return rdr.ReadElementString( elemName );
			else
				return defValue;
		}
	}

	public class HttpCacheInfo
	{
		public HttpCacheInfo() 
		{
			etag_ = "";
			lastModified_ = "";
			cookies_ = null;
		}
		
		public HttpCacheInfo( string etag, string lastModified )
		{
			// Null becomes empty so the Length checks in UpdateRequest never see null.
			etag_ = etag == null ? string.Empty : etag;
			lastModified_ = lastModified == null ? string.Empty : lastModified;
			cookies_ = null;
		}

		private string etag_;
		public string ETag
		{
			get { return etag_; }
			set { etag_ = value; }
		}

		private string lastModified_;
		public string LastModified
		{
			get { return lastModified_; }
			set { lastModified_ = value; }
		}
		
		private Cookie[] cookies_;
		public Cookie[] Cookies
		{
			get { return cookies_; }
			set { cookies_ = value; }
		}

	}
}
