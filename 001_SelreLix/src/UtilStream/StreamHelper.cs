/*
 * Reads a stream to its end into memory in 8192-byte chunks. Each chunk is read asynchronously and
 * waited on for up to 60 seconds. On a timeout the input is closed and an ApplicationException is
 * thrown. The second method also decodes each chunk into a string using the system default
 * encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Timers;
using Microsoft.Win32;

namespace SelreLix.UtilStream
{
	class StreamHelper
	{
	    static public Stream MemStreamFromStream(Stream input)
	    {
	        int size = 0;
	        byte[] data = new byte[8192];
	        MemoryStream memStream = new MemoryStream();
	        do 
	        {
	            IAsyncResult r = input.BeginRead(data,0, 8192, null, null);
	            // True means the read finished within 60000 ms; false is the timeout.
	            bool readCompleted = r.AsyncWaitHandle.WaitOne(60000, true);
	            if (readCompleted)
	                size = input.EndRead(r);
	            else
	            {
	                input.Close();
					throw new ApplicationException("Timed out reading data");
	            }
	        	// EndRead returning 0 marks end of stream and ends the loop. Any positive count is
	        	// copied and the loop continues.
	        	if (size > 0) 
					memStream.Write(data,0,size);
	           
	        } while (size > 0);

	        // Writing has left the position at the end, so callers must seek to 0 before reading.
	        return memStream;
	    }
	    static public void MemStreamAndStringFromStream(Stream input, out Stream outStream, out string outString)
	    {
	        int size = 0;
	        byte[] data = new byte[8192];
	        StringBuilder sb = new StringBuilder();
	        outString = "";
			MemoryStream memStream = new MemoryStream();
	        do 
	        {
				IAsyncResult r = input.BeginRead(data,0, 8192, null, null);
				bool readCompleted = r.AsyncWaitHandle.WaitOne(60000, true);
				if (readCompleted)
					size = input.EndRead(r);
				else
				{
					input.Close();
					throw new ApplicationException("Timed out reading data");
				}
	            if (size > 0)
				{
					memStream.Write(data,0,size);
	                 // Each chunk is decoded separately with Encoding.Default, and the pieces are
	                 // appended in read order.
	                 sb.Append(System.Text.Encoding.Default.GetString(data,0,size));
				}
	
	        } while (size > 0);
	        outStream = memStream;
	        outString = sb.ToString();
	        
	    }
	}
}
