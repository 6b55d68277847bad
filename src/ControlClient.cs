/*
 * Serves one loopback TCP connection that speaks either a plain line protocol or a minimal HTTP
 * GET. StartThread runs ThreadProc on its own thread. That thread reads lines, parses GET requests
 * into WebResource and Parameters, and forwards work to the owning LocalIPCServer through
 * Srv.Command. The server later drains that queue on Unity's main thread and calls
 * ProcessWebRequest or SendResponse back on this object, so these fields are shared by two
 * threads. A web reply closes the socket after one response, while a plain reply leaves it open.
 * DownloadBlob reads a length-prefixed binary payload on a background thread.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public class ControlClient
{
    /// <summary>
    /// Close sets this to null, and both ThreadProc and LocalIPCServer.Update treat null as
    /// disconnected.
    /// </summary>
    public TcpClient Socket;
    public string NameToken;

    public TextReader Rdr;
    public TextWriter Wrtr;

    public Thread ListeningThread;
    public LocalIPCServer Srv;

    /// <summary>
    /// Non-empty while an HTTP request is being handled; it switches SendResponse and
    /// SendErrorResponse to HTTP framing and makes them close the connection.
    /// </summary>
    public string WebResource = string.Empty;
    /// <summary>
    /// Set once ProcessWebRequest has run; the next line read then clears WebResource, so the
    /// connection falls back to plain mode.
    /// </summary>
    private bool Waiting = false;
    /// <summary>
    /// Holds the query-string pairs and the non-skipped header lines of the current web request; a
    /// new dictionary is made on each GET.
    /// </summary>
    private Dictionary<string, string> Parameters;

    /// <summary>
    /// Progress of one background binary read; Size, TotalRead and State are written by the
    /// download thread and can be polled by whoever holds the object.
    /// </summary>
    public class BlobDownload
    {
        public int Size, TotalRead;
        public byte[] BlobContent;
        public enum BDState
        {
            downloading,
            downloaded,
            failed
        }
        public BDState State;
        public Stream Socket;
        public Thread DLThread;
    }

    /// <summary>
    /// Thread body for DownloadBlob: fills BlobContent in chunks of at most 1024 bytes until
    /// TotalRead reaches Size. For Size 2500 the reads request 1024, 1024 and 452 bytes. A read
    /// returning zero or less, or any exception, marks the download failed and stops.
    /// </summary>
    public void DownloadBlobContent(System.Object o)
    {
        BlobDownload BD = (BlobDownload)o;
        while (BD.TotalRead < BD.Size)
        {
            try
            {
                int Read = BD.Socket.Read(BD.BlobContent, BD.TotalRead, Math.Min(1024, BD.Size - BD.TotalRead));
                if (Read <= 0)
                {
                    BD.State = BlobDownload.BDState.failed;
                    return;
                }
                BD.TotalRead += Read;
            }
            catch (Exception E)
            {
                UnityEngine.Debug.Log("Unable to complete background transfer - " + E.Message);
                BD.State = BlobDownload.BDState.failed;
                return;
            }
        }

        BD.State = BlobDownload.BDState.downloaded;
    }

    /// <summary>
    /// Reads a 4-byte length prefix synchronously, decoded by BitConverter in the machine's byte
    /// order, then hands the body to a new thread. Returns null for a negative length or one above
    /// 50,000,000 bytes, which bounds the allocation. Otherwise it returns at once with State still
    /// at its default, downloading.
    /// </summary>
    public BlobDownload DownloadBlob()
    {
        BlobDownload BD = new BlobDownload();
        byte[] SZ = new byte[4];

        Stream Str = Socket.GetStream();
        Str.ReadExactly(SZ, 0, 4);

        int Size = BitConverter.ToInt32(SZ, 0);

        BD.Size = Size;

        if (Size < 0) return null;
        if (Size > 50000000) return null;

        BD.BlobContent = new byte[Size];
        BD.Socket = Str;
        BD.DLThread = new Thread(DownloadBlobContent);
        BD.DLThread.Start(BD);

        return BD;
    }

    /// <summary>
    /// In web mode, writes an HTTP 200 text/plain header with a wildcard CORS origin and a
    /// Content-Length taken from the trimmed text, then the body, and then closes the connection.
    /// In plain mode, writes the trimmed text followed by a line break; an empty or whitespace-only
    /// reply sends no line break at all.
    /// </summary>
    public void SendResponse(string S)
    {
        UnityEngine.Debug.Log("Sending: " + S);

        if (WebResource != string.Empty)
        {
            Wrtr.Write("HTTP/1.1 200 OK\r\n");
            Wrtr.Write("Content-Type: text/plain\r\n");
            Wrtr.Write("Server: ARDIVE\r\n");
            Wrtr.Write("Connection: close\r\n");
            Wrtr.Write("Content-Length: " + S.Trim().Length + "\r\n");
            Wrtr.Write("Access-Control-Allow-Origin: *\r\n");
            Wrtr.Write("\r\n");
        }

        Wrtr.Write(S.Trim());
        Wrtr.Flush();

        if (WebResource == string.Empty)
        {
            if (S.Trim() != string.Empty)
            {
                Wrtr.WriteLine(string.Empty);
                Wrtr.Flush();
            }
        }
        else
        {
            UnityEngine.Debug.Log("IPC Web Socket Closed");
            Close();
        }
    }

    /// <summary>
    /// Ends ThreadProc's loop and lets LocalIPCServer.Update drop this client; errors while closing
    /// are ignored.
    /// </summary>
    public void Close()
    {
        try
        {
            Socket.Close();
        }
        catch { }
        Socket = null;
    }

    public void ForceClose()
    {
    }

    /// <summary>
    /// Per-connection read loop. A line starting with "GET " begins a web request: for "GET
    /// /show?id=5 HTTP/1.1" the resource becomes "show" and Parameters gets id=5. Header lines then
    /// add to Parameters until the blank line queues a 'W' command. Any other line's first
    /// character is the command type and the rest is its argument, so "Sabc" queues script "abc".
    /// Any exception, including the null line at end of stream, closes the connection.
    /// </summary>
    public void ThreadProc()
    {
        UnityEngine.Debug.Log("New Client Connected");

        while (Socket != null && Socket.Connected)
        {
            try
            {
                string Line = Rdr.ReadLine();

                UnityEngine.Debug.Log("IPC Command: " + Line);

                if (Waiting == true)
                {
                    Waiting = false;
                    WebResource = string.Empty;
                }

                if (Line.Length > 4 && Line.Substring(0, 4) == "GET ")
                {
                    // Substring(5) drops "GET /", and the protocol suffix is removed before
                    // URL-unescaping.
                    WebResource = Line.Substring(5).Replace(" HTTP/1.1", string.Empty);
                    WebResource = UnityEngine.WWW.UnEscapeURL(WebResource);
                    Parameters = new Dictionary<string, string>();

                    string[] WithParms = WebResource.Split('?');
                    if (WithParms.Length > 1)
                    {
                        WebResource = WithParms[0];

                        string[] Parms = WithParms[1].Split('&');
                        foreach (string P in Parms)
                        {
                            string[] KeyValue = P.Split('=');
                            // Pairs without '=' are ignored; a repeated key makes Add throw, which
                            // closes the connection.
                            if (KeyValue.Length > 1)
                                Parameters.Add(KeyValue[0], KeyValue[1]);
                        }
                    }
                }
                else if (WebResource != string.Empty)
                {
                    if (Line == string.Empty) // Request for this resource complete
                    {
                        // Handle Command
                        Srv.Command('W', string.Empty, this);
                    }
                    else
                    {
                        // Splits on the first colon only, so header values that contain colons
                        // stay intact.
                        string[] KeyValue = Line.Split(new char[] { ':' }, 2);
                        if (KeyValue.Length > 1)
                        {
                            // Don't Repeat Host, Connection, or Accept
                            switch (KeyValue[0])
                            {
                                case "Host":
                                case "Connection":
                                case "Accept":
                                case "User-Agent":
                                case "Referer":
                                case "Accept-Encoding":
                                case "Accept-Language":
                                    // continue resumes the outer while loop, so these headers
                                    // never reach Parameters.
                                    continue;
                                default:
                                    break;
                            }

                            Parameters.Add(KeyValue[0].Trim(), KeyValue[1].Trim());
                        }
                    }
                }
                else if (Line.EndsWith(" HTTP/1.1"))
                {
                    // Any other HTTP request comes from a browser: none of its lines is a command
                    Close();
                }
                else if (Line != string.Empty)
                {
                    Srv.Command(Line[0], Line.Substring(1), this);
                }
            }
            catch
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Runs on the main thread from LocalIPCServer.Update for a queued 'W' command and answers the
    /// named resource. A missing parameter or a rejected origin throws and becomes a 500 reply; an
    /// unknown resource gets no reply.
    /// </summary>
    public void ProcessWebRequest()
    {
        try
        {
            // A browser names the page that sends a request. Only the connected server's pages may
            // command the viewer, by a cors request; the user's own address bar and other programs
            // name no page.
            string Server = Srv.Srv.WebServerURL, Origin, Mode;
            // With port 80, browsers leave the port out of Origin, so "host:80" becomes "host"
            // before the comparison.
            if (Srv.Srv.WebPortNumber == 80) Server = Server.Replace(":80", string.Empty);
            bool FromPage = Parameters.ContainsKey("Origin") || (Parameters.ContainsKey("Sec-Fetch-Site") && Parameters["Sec-Fetch-Site"] != "none");
            bool FromServer = Parameters.TryGetValue("Origin", out Origin) && Origin == "http://" + Server && (!Parameters.TryGetValue("Sec-Fetch-Mode", out Mode) || Mode == "cors");
            if (FromPage && !FromServer)
                throw new UnauthorizedAccessException("Request from another site's page");

            if (WebResource == "show")
            {
                string AssetID = Parameters["id"];
                // The queued command runs only after this method returns, later in the same Update
                // pass, yet OK is sent now.
                Srv.Command('A', AssetID, this);
                SendResponse("OK");
            }

            if (WebResource == "server")
            {
                SendResponse(Server);
            }

            if (WebResource == "setserver")
            {
                try
                {
                    // Connects only when the requested server differs from the current one; a
                    // failed connect answers 500 instead of OK.
                    if (Server != Parameters["server"])
                        Srv.Srv.Connect(Parameters["server"]);
                    SendResponse("OK");
                }
                catch
                {
                    SendErrorResponse();
                }
            }

            if (WebResource == "scene")
            {
                string AssetID = Parameters["id"];
                Srv.Command('Z', AssetID, this);
                SendResponse("OK");
            }

            if (WebResource == "activate")
            {
                string AssetID = Parameters["id"];
                Srv.Command('X', AssetID, this);
                SendResponse("OK");
            }

            if (WebResource == "golookat")
            {
                string SceneID = Parameters["sceneid"];
                string AssetID = Parameters["assetid"];
                string Activate = "0";
                if (Parameters.ContainsKey("activate")) Activate = Parameters["activate"];
                // Packed as sceneid/assetid/activate for the golook branch of
                // LocalIPCServer.Update; activate defaults to 0.
                Srv.Command('V', SceneID + "/" + AssetID + "/" + Activate, this);
                SendResponse("OK");
            }

            if (WebResource == "route")
            {
                string FromScene = Parameters["scenefrom"];
                string ToScene = Parameters["sceneto"];
                Srv.Command('U', FromScene + "/" + ToScene, this);
                SendResponse("OK");
            }

            if (WebResource == "getasset")
            {

            }
        }
        catch
        {
            try
            {
                SendErrorResponse();
            }
            catch { }
        }

        // Makes ThreadProc reset WebResource on the next line it reads.
        Waiting = true; // Wait for completion on next reply
    }

    /// <summary>
    /// Only web requests get an error reply; errors on the plain protocol send nothing back.
    /// </summary>
    private void SendErrorResponse()
    {
        if (WebResource != string.Empty)
        {
            Wrtr.WriteLine("HTTP/1.1 500 Server Error");
            Wrtr.WriteLine(string.Empty);
            Wrtr.Flush();
            Close();
        }
    }

    /// <summary>
    /// Must run after Socket, Rdr, Wrtr and Srv are set, since ThreadProc uses them at once.
    /// </summary>
    public void StartThread()
    {
        ListeningThread = new Thread(ThreadProc);
        ListeningThread.Start();
    }
}
