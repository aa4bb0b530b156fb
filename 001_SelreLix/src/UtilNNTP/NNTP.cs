namespace SelreLix.UtilNNTP
{
    using System;
    using System.Collections;
    using System.Net.Sockets;
    using System.IO;
    using System.Text;
    using Elnovik.Mime;

    public class NNTP:GlobalizedObject
    {
        /// <summary>
        /// The receive buffer size in bytes, which also caps the longest line RetrieveMessageBinary
        /// can parse.
        /// </summary>
        readonly int maxCommandSize = 4192;
        int timeout;
        TcpClient connection;
        string currentGroup;
        int firstMessage;
        int lastMessage;
        int estimatedMessageCount;
        bool connected;

        public delegate void GroupProgressDelegate(int numGroups);
        private GroupProgressDelegate progressHandler;
        public event GroupProgressDelegate OnProgress
        {
            add { progressHandler += value; }
            remove { progressHandler -= value; }
        }
        /// <summary>
        /// -1 marks the range and count as unknown, and the empty group name blocks article
        /// retrieval.
        /// </summary>
        protected void ResetGroup()
        {
            firstMessage = -1;
            lastMessage = -1;
            estimatedMessageCount = -1;
            currentGroup = "";
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public NNTP()
        {
            timeout = 30000;
            ResetGroup();
        }

        /// <summary>
        /// Connects to the specified NNTP server using Port 119
        /// </summary>
        /// <param name="address">IP address or domain address of the NNTP server to connect to</param>
        public void Connect(string address)
        {
            Connect(address, 119);
        }

        /// <summary>
        /// Connects to the specified NNTP server on the specified port
        /// </summary>
        /// <param name="address">IP address or domain address of the NNTP server to connect to</param>
        /// <param name="port">Port to attempt to connect to</param>
        public void Connect(string address, int port)
        {
            connection = new TcpClient(address, port);
            // Set before the greeting is read so a silent server cannot block Connect past the
            // timeout in milliseconds.
            connection.ReceiveTimeout = timeout;
            NetworkStream ns = connection.GetStream();
            StreamReader sr = new StreamReader(ns);
            string successCheck = sr.ReadLine();
            // Any 2xx greeting is accepted, whether the server allows posting or not.
            if (!successCheck.StartsWith("2"))
                throw new ApplicationException(_S("UnexpectedResponse")+ successCheck);
            connected = true;
        }

        /// <summary>
        /// Disconnect the client from the server
        /// </summary>
        public void Disconnect()
        {
            try
            {
                NetworkStream ns = connection.GetStream();
                StreamWriter sw = new StreamWriter(ns);
                sw.WriteLine("QUIT");
                sw.Flush();
                connection.Close();
                IDisposable disposableconnection = connection;
                if (disposableconnection != null)
                    disposableconnection.Dispose();
                connection = null;
            }
            catch (Exception)
            {
                try
                {
                    connection.Close();
                }
                catch (Exception)
                { }
            }
            // Cleared on every path, even when QUIT or Close fails, so the finalizer does not try
            // to disconnect again.
            connected = false;
        }

        /// <summary>
        /// Authenticates a user's access
        /// </summary>
        /// <param name="username">Username the user wishes to authenticate as</param>
        /// <param name="password">User-defined account password</param>
        public void AuthenticateUser(string username, string password)
        {
            NetworkStream ns = connection.GetStream();
            StreamReader sr = new StreamReader(ns);
            StreamWriter sw = new StreamWriter(ns);

            sw.AutoFlush = true;
            // The server must ask for the password with 381, and only 281 counts as success. Any
            // other reply at either step raises the exception carrying that reply.
            sw.WriteLine("AUTHINFO USER " + username);

            string authresponse = sr.ReadLine();
            if (authresponse.StartsWith("381"))
            {
                sw.WriteLine("AUTHINFO PASS " + password);
                authresponse = sr.ReadLine();
                if (authresponse.StartsWith("281"))
                    return;
            }
            throw new ApplicationException(_S("CantAuthenticate", authresponse));
        }

        /// <summary>
        /// Selects a specific newsgroup on the connected server
        /// </summary>
        /// <param name="group">Newsgroup to select</param>
        /// <param name="firstMessage">Lowest message number in newsgroup, output parameter</param>
        /// <param name="lastMessage">Highest message number in newsgroup, output parameter</param>
        /// <returns>Estimated number of messages in selected newsgroup</returns>
        public int SelectGroup(string group, out int firstMessage, out int lastMessage)
        {
            // The overload below fills the fields, and they are copied out only after it returns
            // without throwing.
            SelectGroup(group); // This sets firstMessage, lastMessage, and estimatedMessageCount
            firstMessage = this.firstMessage;
            lastMessage = this.lastMessage;
            return estimatedMessageCount;
        }

        /// <summary>
        /// Selects a specific newsgroup on the connected server
        /// </summary>
        /// <param name="group">Newsgroup to select</param>
        public void SelectGroup(string group)
        {
            NetworkStream ns = connection.GetStream();
            StreamReader sr = new StreamReader(ns);
            StreamWriter sw = new StreamWriter(ns);

            sw.AutoFlush = true;
            sw.WriteLine("GROUP " + group);

            string groupResponse = sr.ReadLine();
            if (groupResponse.StartsWith("211"))
            {
                string[] responses;
                try
                {
                    // A 211 reply has the form "211 count first last group", so fields 1 to 3 hold
                    // the estimated count and the lowest and highest article numbers.
                    responses = groupResponse.Split(' ');
                    estimatedMessageCount = Convert.ToInt32(responses[1]);
                    firstMessage = Convert.ToInt32(responses[2]);
                    lastMessage = Convert.ToInt32(responses[3]);
                    // Set last so the group counts as selected only once all three numbers have
                    // parsed.
                    currentGroup = group; // only set this if succeeded
                }
                catch (OverflowException ex)
                {
                    string msg = String.Format("Error retrieving group information; response: {0}", groupResponse);
                    throw new ApplicationException(msg, ex);
                }
            }
            else
            {
                // A failed selection clears the previous group, so retrieval is blocked until a
                // new group is selected.
                ResetGroup();
                if (groupResponse.StartsWith("411"))
                    throw new ApplicationException("No such group found on NNTP server");
                throw new ApplicationException("Unexpected response from NNTP server. Expected: 211, Received: " + groupResponse);
            }
        }

        /// <summary>
        /// Gets a list of available newsgroups on the connected NNTP server
        /// </summary>
        /// <returns>An ArrayList containing all newsgroup names</returns>
        public ArrayList GetNewsgroups()
        {
            // Cleared at the start so an abort from an earlier listing does not cancel this one.
            abortDownloadGroups = false;
            ArrayList newsGroups = new ArrayList();
            NetworkStream ns = connection.GetStream();

            StreamReader sr = new StreamReader(ns);
            StreamWriter sw = new StreamWriter(ns);
            sw.AutoFlush = true;
            sw.WriteLine("LIST");

            string res = sr.ReadLine();
            int groupcounter = 0;

            if (res.StartsWith("215"))
            {
                bool notreached = true;
                while (notreached)
                {
                    // Checked before each line, so a cancel takes effect between lines and the
                    // method returns null rather than a partial list.
                    if (abortDownloadGroups)
                    {
                        // The rest of the listing is read and discarded so the next command gets
                        // its own reply.
                        while ((res = sr.ReadLine()) != null && res.Trim() != ".")
                        {
                        }
                        return null;
                    }
                    res = sr.ReadLine();
                    // Blank lines are skipped and do not count as groups.
                    if (res.Trim().Length == 0)
                        continue;
                    if (res.StartsWith(".") && res.Trim().Length == 1)
                        notreached = false;
                    else
                    {
                        groupcounter++;
                        // Each LIST line begins with the group name followed by a space. Only the
                        // name is kept.
                        string groupname = res.Substring(0, res.IndexOf(' '));
                        newsGroups.Add(groupname);
                        // Progress is reported only at every 100th group and only if a handler is
                        // attached, so lists shorter than 100 groups give no report.
                        if (groupcounter % 100 == 0 && progressHandler != null)
                            progressHandler(groupcounter);
                    }
                }
                return newsGroups;
            }
            else
            {
                throw new ApplicationException("Unexpected response from NNTP server. Expected 215, received: " + res);
            }
        }

        /// <summary>
        /// Downloads the specified item as a string response
        /// </summary>
        /// <param name="articleID">Message ID or Message number of the article to get</param>
        /// <returns>A string containing the message headers and text</returns>
        public string DownloadArticle(string articleID)
        {
            return RetrieveMessage("ARTICLE " + articleID, "220");
        }

        /// <summary>
        /// Downloads the specified item as a byte-based response
        /// </summary>
        /// <param name="articleID">Message ID or Message Number of the article to retrieve</param>
        /// <returns>A byte array containig the message headers and text</returns>
        public byte[] DownloadArticleBinary(string articleID)
        {
            return RetrieveMessageBinary("ARTICLE " + articleID, "220");
        }

        /// <summary>
        /// Retrieves a message for a specified article
        /// </summary>
        /// <param name="retrieveCommand">NNTP command and identifier (including leading space)</param>
        /// <param name="expectedResponse">Expected response code</param>
        /// <returns>String containing the message headers and text</returns>
        protected string RetrieveMessage(string retrieveCommand, string expectedResponse)
        {
            // An empty group name means no successful GROUP since construction or the last failed
            // selection, so article retrieval is refused until SelectGroup succeeds.
            if (currentGroup.Length == 0) throw new ApplicationException("No group has been selected!");

            NetworkStream ns = connection.GetStream();
            // ISO-8859-1 maps every byte to exactly one char, so article bytes survive as text
            // without decoding errors whatever charset the article uses.
            StreamReader sr = new StreamReader(ns, System.Text.Encoding.GetEncoding("iso-8859-1"));
            StreamWriter sw = new StreamWriter(ns);

            sw.AutoFlush = true;
            sw.WriteLine(retrieveCommand);

            string res = sr.ReadLine();
            if (res.StartsWith(expectedResponse))
            {
                bool complete = false;
                StringBuilder sb = new StringBuilder();
                do
                {
                    string s = sr.ReadLine();
                    // A line holding only "." ends the article body. Dot-stuffed lines start with
                    // "..", and one dot is dropped, so "..x" becomes ".x".
                    if (s == ".")
                        complete = true;
                    else
                    {
                        if (s.StartsWith(".."))
                            s = s.Remove(0, 1);
                        sb.Append(s);
                        sb.Append("\r\n");
                    }
                } while (!complete);

                return sb.ToString();
            }
            throw new ApplicationException("Unexpected response: " + res);
        }

        /// <summary>
        /// Looks for the next CRLF from pos up to len. On success it returns the line without CRLF,
        /// sets lineEnd to the index of the LF and moves pos past the pair. For "AB\r\n" at pos 0
        /// it returns "AB" with lineStart 0, lineEnd 3 and pos 4. It returns null if no complete
        /// CRLF lies before len, and a CR in the last byte is not counted.
        /// </summary>
        private string GetTextLineFromBuf(byte[] buf, ref int pos, int len, out int lineStart, out int lineEnd)
        {
            lineStart = pos;
            lineEnd = -1;

            bool foundCrLf = false;

            // We start at position pos while looking
            // for the trailing CRLF.

            int crIndex = 0;
            crIndex = pos;
            for (; crIndex < len; crIndex++)
            {
                byte b = buf[crIndex];

                // Found the CR in the CRLF combination.

                if ((b == 13) && ((crIndex + 1) < len))
                {
                    // Only consume the CRLF if there is a CRLF
                    // present in the buffer.

                    if (buf[crIndex + 1] == 10)
                    {
                        foundCrLf = true;
                        break;
                    }
                }
            }

            if (foundCrLf)
            {
                string s = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(buf, pos, crIndex - pos);
                // Out params

                lineEnd = crIndex + 1;
                pos = crIndex + 2;
                return s;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Returns one CRLF-terminated line, reading more from the stream as needed into the same
        /// buffer. bufPos is the count of valid bytes and parsePos the start of unparsed data.
        /// lineStart and lineEnd index the compacted buffer and stay valid only until the next
        /// call. It returns null when the stream ends before a CRLF. Once bufPos reaches len with
        /// no CRLF, Read is asked for zero bytes, returns 0, and null is returned.
        /// </summary>
        protected string ReadLineFromStream(System.IO.Stream s,
            byte[] buf, ref int bufPos, int len, ref int parsePos,
            out int lineStart, out int lineEnd)
        {
            lineStart = -1;
            lineEnd = -1;

            string line;

            while (true)
            {
                // Moves the unparsed tail to the front so the buffer refills at the end. With
                // bufPos 10 and parsePos 4, six bytes move to index 0 and bufPos becomes 6.
                if (parsePos > 0)
                {
                    System.Array.Copy(buf, parsePos, buf, 0,
                        bufPos - parsePos);
                    bufPos = bufPos - parsePos;
                    parsePos = 0;
                }

                line = GetTextLineFromBuf(buf, ref parsePos, bufPos,
                    out lineStart, out lineEnd);

                if (line != null)
                {
                    break;
                }

                int iread = s.Read(buf, bufPos, len - bufPos);

                if (iread <= 0)
                {
                    line = null;
                    break;
                }

                bufPos += iread;
            }

            return line;
        }

        /// <summary>
        /// Retrieves a binary message for a specified article
        /// </summary>
        /// <param name="retrieveCommand">NNTP command and identifier (including leading space)</param>
        /// <param name="expectedResponse">Expected response code</param>
        /// <returns>Byte array containing the article</returns>
        protected byte[] RetrieveMessageBinary(string retrieveCommand, string expectedResponse)
        {

            if (currentGroup.Length == 0) throw new ApplicationException("No group has been selected!");

            NetworkStream ns = connection.GetStream();
            StreamWriter sw = new StreamWriter(ns);

            sw.AutoFlush = true;
            sw.WriteLine(retrieveCommand);

            // The status line and the body are read through one buffer so bytes that came in with
            // the status line are not lost.
            ByteStringBuilder sb = new ByteStringBuilder();


            byte[] receiveBuffer = new byte[maxCommandSize];
            int iBytesReceived = 0;
            int iParsePos = 0;
            int ls;
            int le;
            string res = ReadLineFromStream(ns, receiveBuffer,
                ref iBytesReceived, maxCommandSize, ref iParsePos,
                out ls, out le);
            if (res.StartsWith(expectedResponse))
            {
                bool complete = false;
                do
                {
                    string s;

                    int lineStart;
                    int lineEnd;

                    s = ReadLineFromStream(ns, receiveBuffer,
                        ref iBytesReceived, maxCommandSize, ref iParsePos,
                        out lineStart, out lineEnd);

                    if (s == ".")
                        complete = true;
                    else
                    {
                        if (s.StartsWith(".."))
                        {
                            // ".." Shows that the single leading "." was meant to be
                            // a leading "..", so remove the extra "." that the mail
                            // server doubled to get through the message relay.

                            sb.Append(receiveBuffer, lineStart + 1,
                                lineEnd - lineStart);
                        }
                        else
                        {
                            // The length of lineEnd - lineStart + 1 keeps the CRLF, so the result
                            // keeps the article's original line breaks.
                            sb.Append(receiveBuffer, lineStart,
                                lineEnd - lineStart + 1);
                        }
                    }
                } while (!complete);

                return sb.ToByteString().ToByteArray();
            }
            throw new ApplicationException("Unexpected response: " + res);
        }

        /// <summary>
        /// Volatile because AbortDownloadGroups is meant to be called from another thread while
        /// GetNewsgroups loops on this flag.
        /// </summary>
        volatile bool abortDownloadGroups = false;
        public void AbortDownloadGroups()
        {
            abortDownloadGroups = true;
        }

        /// <summary>
        /// Sends QUIT only if Connect succeeded and Disconnect has not already run.
        /// </summary>
        ~NNTP()
        {
            if (connected)
                Disconnect();
        }
    }
}
