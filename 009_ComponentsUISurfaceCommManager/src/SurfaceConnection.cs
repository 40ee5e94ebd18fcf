using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using FrameWork.Versions.Base.CLR;
using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace Components.UI.SurfaceCommManager
{
    /// <summary>
    /// Unknown is the result when the reported surface ID matches no case in
    /// UpdateFirmwareIfNecessary; no FirmwareList entry carries it, so no update is offered.
    /// </summary>
    public enum FirmwareType
    {
        Gemini,
        GeminiJr,
        Tc1,
        Unknown
    }

    public class SurfaceConnection
    {
        #region Fields

        /// <summary>
        /// Used for both port connections opened by OpenConnection.
        /// </summary>
        protected IPAddress _ipAddress;

        #region Firmware Stuff
        /// <summary>
        /// Version holds tenths: 35 is shown as 3.5 but is compared as the integer 35 against the
        /// three digits a surface reports. Each Path is a WPF pack URI to a resource in this
        /// assembly, loaded with Application.GetResourceStream.
        /// </summary>
        public List<Firmware> FirmwareList =
            new List<Firmware>()
            {
                new Firmware(){ FirmwareType = FirmwareType.Gemini, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/FirmwareUpdate.txt", Version=35 },
                new Firmware(){ FirmwareType = FirmwareType.GeminiJr, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/JrFirmwareUpdate.txt", Version=30 },
                new Firmware(){ FirmwareType = FirmwareType.Tc1, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/Tc1FirmwareUpdate.txt", Version=15 }
            };
        #endregion Firmware Stuff

        #region Connection members
        /// <summary>
        /// _SurfStreams holds the stream of the client with the same port key; any code that
        /// indexes either dictionary by 23 or 26 expects OpenConnection to have run.
        /// </summary>
        protected Dictionary<int, TcpClient> _TcpClients = new Dictionary<int, TcpClient>();
        protected Dictionary<int, NetworkStream> _SurfStreams = new Dictionary<int, NetworkStream>();
        #endregion Connection members

        /// <summary>
        /// Fixture ID shown on the LCD and named in the update prompts.
        /// </summary>
        protected string _IdStr = null;
        /// <summary>
        /// Raw text of the heartbeat read by ProcessHeartbeat; stays null until then, and every
        /// parser calls ProcessHeartbeat first when it is null, so later calls reuse this same
        /// text.
        /// </summary>
        protected string _HeartBeat = null;
        /// <summary>
        /// Stays -1 until a heartbeat containing "CH" followed by two digits is parsed during a
        /// firmware check.
        /// </summary>
        protected int _hwChannel = -1;

        #endregion Fields

        /// <summary>
        ///  Setup the connection information for the given surface.
        /// </summary>
        /// <param name="ip">
        ///  The surface's IP address. 
        /// </param>
        /// <param name="idStr">
        /// The ID of the fixture that USES this surface.
        /// </param>
        public SurfaceConnection(IPAddress ip, string idStr)
        {
            _IdStr = idStr;
            _ipAddress = ip;

            bool pathsValid = this.FirmwareList.TrueForAll(firm => IsPackPathValid(firm));
            // Opening is synchronous, so constructing the object blocks until both ports accept or
            // Connect throws.
            this.OpenConnection();
        }

        /// <summary>
        /// Creates the connection to the Surface.
        /// </summary>
        public void OpenConnection()
        {
            // Open the heartbeat port
            this._TcpClients[23] = new TcpClient();
            // If the surface is unreachable this throws, and port 26 is never attempted.
            this._TcpClients[23].Connect(this._ipAddress, 23);
            this._SurfStreams[23] = this._TcpClients[23].GetStream();

            // Open the data stream port
            this._TcpClients[26] = new TcpClient();
            this._TcpClients[26].Connect(this._ipAddress, 26);
            this._SurfStreams[26] = this._TcpClients[26].GetStream();
        }

        /// <summary>
        ///  Updates the lcds on the back of the surface with the ID of the tunnel it is assigned to.
        /// </summary>
        public void UpdateLcdId()
        {
            // The ID goes out on the heartbeat port, 23.
            SendLcdId(this._SurfStreams[23], this._IdStr);
        }

        /// <summary>
        /// Ensures the networks streams are all closed.
        /// </summary>
        public void CloseConnections()
        {
            foreach(NetworkStream ns in this._SurfStreams.Values)
            {
                ns.Close();
            }
        }

        #region Firmware/Update stuff
        /// <summary>
        ///  Update the firmware of the surface if it is necessary.
        /// </summary>
        public void UpdateFirmwareIfNecessary()
        {
            string sid;
            // Passing true lets the surface be asked directly when the heartbeat carries no ID; a
            // false result means the surface type is not known, and no check is made.
            bool valid = TryGetSurfaceId(true, out sid);

            if (!valid) return;

            // Unknown stays when sid matches none of the cases, so FirstOrDefault below returns
            // null and both the version loop and the prompt are skipped.
            FirmwareType firmware = FirmwareType.Unknown;
            switch (sid)
            {
                case "VMC1_JR": firmware = FirmwareType.GeminiJr; break;
                case "TC1_L": firmware = FirmwareType.Tc1; break;
                case "VMC1_4S": firmware = FirmwareType.Gemini; break;
                // The 4-stripe and 2-stripe variants share the Gemini firmware.
                case "VMC1_2S": firmware = FirmwareType.Gemini; break;
            }

            Firmware requiredFirmware = this.FirmwareList.Where(f => f.FirmwareType == firmware).FirstOrDefault();

            // Parallel lists: index i of each describes the same out-of-date stream.
            List<NetworkStream> updateList = new List<NetworkStream>();
            List<double> installedVersions = new List<double>();
            List<double> availableVersions = new List<double>();

            if (requiredFirmware != null)
            {
                // For Version 35 this gives 3.5 for display, while versionInt keeps 35 for the
                // comparison.
                double versionNumber = (double)requiredFirmware.Version / 10;
                int versionInt = requiredFirmware.Version;
                // Both open streams are queried and may be updated independently.
                foreach (NetworkStream surfaceStream in this._SurfStreams.Values)
                {
                    // VERSION COMMAND -> Ask surface for version number.
                    string verMsg = "V" + "\r"; // V<CR>
                    SendMsg(surfaceStream, verMsg);
                    // ReadFromSurface returns only bytes that have already arrived, so this pause
                    // gives the reply time to come in.
                    Thread.Sleep(20);

                    // Read the response from the surface.
                    String surface_response = ReadFromSurface(surfaceStream);

                    // Get the version response from the surface and compare it to the version in the file.
                    int indexOfVersionResponse = surface_response.IndexOf(((char)0x7E));
                    // Requires three characters after the '~' so the Substring below stays in
                    // range; a reply without '~' leaves that stream out of the update.
                    if (indexOfVersionResponse >= 0 && surface_response.Length > (indexOfVersionResponse + 3))
                    {
                        string verStr = surface_response.Substring(indexOfVersionResponse + 1, 3); // <0x7E>010<00>007A1C F2050001 01F201
                        int versionNum = int.MaxValue;
                        // A non-numeric field becomes int.MaxValue, which is never below the
                        // required version, so that stream is left alone.
                        if (!int.TryParse(verStr, out versionNum)) versionNum = int.MaxValue;
                        double versionDbl = versionNum / 10d;

                        // A reply starting "~034" gives 34; since 34 < 35 the stream is queued,
                        // with installed 3.4 and available 3.5.
                        if (versionNum < versionInt)
                        {
                            updateList.Add(surfaceStream);
                            installedVersions.Add(versionDbl);
                            availableVersions.Add(versionNumber);
                        }
                    }

                    // Surface heartbeat
                    if(this._HeartBeat == null) this.ProcessHeartbeat();

                    // Grab hw channel info
                    int richIndex = _HeartBeat.IndexOf("CH");
                    // Needs two characters after "CH". A heartbeat containing "CH07" gives chStr
                    // "07" and _hwChannel 7, while an unparsable pair keeps the previous value.
                    if (richIndex >= 0 && _HeartBeat.Length > (richIndex + 3))
                    {
                        string chStr = _HeartBeat.Substring(richIndex + 2, 2);
                        int hwChannel = -1;
                        if( int.TryParse(chStr, out hwChannel))
                        {
                            this._hwChannel = hwChannel;
                        }
                    }
                }
            }

            if (updateList.Count > 0 && requiredFirmware != null)
            {
                MessageBoxButton buttons = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Exclamation;

                // Shows the lowest installed and lowest available versions among the queued
                // streams, each with one decimal.
                MessageBoxResult result = MessageBox.Show(String.Format("Surface " + this._IdStr + " is out of date.\nUpdating takes about 45 seconds. \n\nInstalled: {0:0.0}\nAvailable: {1:0.0}", installedVersions.Min(), availableVersions.Min()), "Update Firmware?", buttons, icon);
                if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                {
                    bool shouldRetry = true;
                    // Each pass reloads the resource and writes it to every queued stream. The
                    // loop ends on success, on a declined retry, or when the resource can't be
                    // loaded.
                    while (shouldRetry)
                    {
                        Uri uri = new Uri(requiredFirmware.Path, UriKind.RelativeOrAbsolute);
                        StreamResourceInfo info = Application.GetResourceStream(uri);
                        // A missing resource ends the loop without any message to the user.
                        if (info == null || info.Stream == null)
                        {
                            shouldRetry = false; // no point retrying if the file isn't around!
                            break;
                        }
                        byte[] content = new byte[info.Stream.Length];
                        info.Stream.Read(content, 0, content.Length);

                        // Strip line feeds.
                        byte[] onlyReturn = content.Where(b => b != 0x0A).ToArray();
                        // Any stream whose reply lacks "SUCCESS" clears this, so the whole pass
                        // counts as failed and a retry rewrites the file to every queued stream.
                        bool success = true;
                        foreach (NetworkStream surfaceStream in updateList)
                        {
                            // Show the message
                            WaitingPanel waitingPanel = null;
                            // The panel is created and later closed through the application
                            // dispatcher, so this also works off the UI thread; Invoke waits until
                            // the delegate has run.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                waitingPanel = new WaitingPanel() { WaitingMessage = "Updating Firmware..." };
                                waitingPanel.Show();
                            });

                            // The whole file, with line feeds stripped so that lines end in CR
                            // alone, goes out in one write. The 20-second sleep then gives the
                            // surface time to apply it before the buffered reply is read.
                            surfaceStream.Write(onlyReturn, 0, onlyReturn.Length);
                            Thread.Sleep(20000);
                            surfaceStream.ReadTimeout = 1000;

                            int readByte = 0;
                            List<byte> response = new List<byte>();
                            // Uses the same polling as ReadFromSurface: a reply not yet buffered
                            // when this loop runs is not seen, and that stream then counts as
                            // failed.
                            while (readByte != -1 && surfaceStream.DataAvailable)
                            {
                                readByte = surfaceStream.ReadByte();
                                if (readByte != -1)
                                    response.Add((byte)readByte);
                            }
                            string completeResponse = Encoding.ASCII.GetString(response.ToArray());
                            if (!completeResponse.Contains("SUCCESS")) success = false;

                            // Close the message
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                waitingPanel.Close();
                            });
                        }
                        if (success)
                        {
                            shouldRetry = false;
                            // Reports the lowest available version, as in the first prompt.
                            MessageBox.Show("Surface " + this._IdStr + " updated to " + availableVersions.Min().ToString("0.0") + ".");
                        }
                        else
                        {
                            MessageBoxButton buttons2 = MessageBoxButton.YesNo;
                            MessageBoxImage icon2 = MessageBoxImage.Exclamation;

                            MessageBoxResult result2 = MessageBox.Show("The surface " + this._IdStr + " failed to update. Retry?", "Update Failed", buttons2, icon2);
                            // Yes starts another pass; No leaves the surface on its installed
                            // firmware.
                            shouldRetry = result2 == MessageBoxResult.Yes || result2 == MessageBoxResult.OK;
                        }
                    }
                }
            }
        }
        #endregion Firmware/Update stuff

        /// <summary>
        ///  Send the I command and receive the surface ID.
        /// </summary>
        /// <returns>
        ///  The surface ID as reported by the surface (~010 for 4S)
        /// </returns>
        public string AskSurfaceForIdResp(int port)
        {
            // Stays empty when the reply has no '~' or fewer than three characters after it, and
            // TryGetSurfaceId treats that as no answer.
            string idStr = string.Empty;

            // ID COMMAND -> Ask surface for surface id.
            string msg = "I" + "\r";
            SendMsg(this._SurfStreams[port], msg);
            // Waits longer than the version query does before reading the buffered reply.
            Thread.Sleep(250);
            // Read the response.
            string data = ReadFromSurface(this._SurfStreams[port]);

            // Set the Surface ID string.
            int indexOfSurfaceID = data.IndexOf(((char)0x7E));
            if (indexOfSurfaceID >= 0 && data.Length > (indexOfSurfaceID + 3))
            {
                // Takes the '~' plus the three characters after it, e.g. "~010", the form
                // TryGetSurfaceId compares against.
                idStr = data.Substring(indexOfSurfaceID, 4);
            }

            return idStr;
        }

        /// <summary>
        ///   Gets the ID of the surface.
        /// </summary>
        /// <returns>
        ///  True if the surface ID is known. Otherwise, false.
        /// </returns>
        public bool TryGetSurfaceId(bool forceCommand, out string surfaceId)
        {
            string sidStr = null;
            string stdStr = null;

            // Once cached, the heartbeat is not reread, so repeated calls parse the same text.
            if(_HeartBeat == null) this.ProcessHeartbeat();
            // Try to use the heartbeat
            int indexOfSurfaceID = _HeartBeat.IndexOf((char)0x7C);
            // The heartbeat marks the ID with '|' rather than '~'; the replacement gives the same
            // form as an I-command reply, so "|011" becomes "~011".
            if (indexOfSurfaceID >= 0 && _HeartBeat.Length > (indexOfSurfaceID + 3))
            {
                sidStr = _HeartBeat.Substring(indexOfSurfaceID, 4).Replace((char)0x7c, (char)0x7e);
            }
            else if (forceCommand)
            {
                // Otherwise, send a command, if necessary.
                sidStr = this.AskSurfaceForIdResp(23);
            }

            // If there is a surface ID available, determine the string it corresponds to.
            if (sidStr == "~011") { stdStr = "VMC1_JR"; }
            else if (sidStr == "~012") { stdStr = "TC1_L"; }
            else if (sidStr == "~010")
            {
                // Look for the LCD port. If there's 4 LCD, then it's a 4S. Otherwise, it's a 2S.
                string addl = this.AskSurfaceForIdResp(26);
                // Any reply on port 26 is taken as a 4S; an empty one, including a reply still
                // pending after the 250 ms wait, gives 2S.
                if (addl.Length > 0) { stdStr = "VMC1_4S"; }
                else { stdStr = "VMC1_2S"; }
            }

            // Any other ID, or none at all, arrives here with stdStr still null.
            if(stdStr != null)
            {
                surfaceId = stdStr;
                return true;
            }
            else
            {
                // The out value is never null, so callers must use the return value to tell
                // success apart.
                surfaceId = "Unknown Surface";
                return false;
            }
        }

        /// <summary>
        /// Last channel parsed by UpdateFirmwareIfNecessary, or -1 if none has been parsed.
        /// </summary>
        public int HwChannel
        {
            get
            {
                return this._hwChannel;
            }
        }

        /// <summary>
        /// Returns null when the heartbeat has no '?' or fewer than twelve characters after it.
        /// Returns true when those twelve characters are all zeros, or equal, ignoring case, to the
        /// registration hardware ID formatted as twelve uppercase hex digits; otherwise false.
        /// </summary>
        public bool? GetIsAvailable()
        {
            if (this._HeartBeat == null) this.ProcessHeartbeat();
            int hwIndex = _HeartBeat.IndexOf('?');
            if (hwIndex >= 0)
            {
                // Length > hwIndex + 12 guarantees twelve characters after the '?' for the
                // Substring.
                if (_HeartBeat.Length > (hwIndex + 12))
                {
                    string hwStr = _HeartBeat.Substring(hwIndex + 1, 12);
                    if (hwStr == "000000000000") { return true; }
                    else
                    {
                        string realHW = Registration.GetRegistrationObject().HardwareIdDword().ToString("X12");

                        if (string.Equals(realHW, hwStr, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

            }

            return null;
        }

        /// <summary>
        ///  Update the heartbeat.
        /// </summary>
        public void ProcessHeartbeat()
        {
            // just wait for the next one..
            Thread.Sleep(1000);
            // Whatever is buffered on port 23 after the pause becomes the cached text, which may
            // be empty.
            _HeartBeat = this.ReadFromSurface(_SurfStreams[23]);
        }

        #region Communication with Surface.
        /// <summary>
        ///  Send a string message down the stream.
        /// </summary>
        /// <param name="stream">
        ///  The stream to send the message along.
        /// </param>
        /// <param name="msg">
        ///  The message to send.
        /// </param>
        protected void SendMsg(NetworkStream stream, string msg)
        {
            // Encoding.ASCII turns each non-ASCII character into '?'; the commands here are plain
            // ASCII ending in CR.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(msg.ToCharArray(), 0, msg.Length);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The loop stops as soon as DataAvailable is false, so this returns an empty string when
        /// nothing has arrived yet; that is why callers sleep first. The one-second ReadTimeout
        /// bounds each ReadByte.
        /// </summary>
        protected string ReadFromSurface(NetworkStream stream)
        {
            stream.ReadTimeout = 1000;
            int readByte = 0;
            List<byte> response = new List<byte>();
            while (readByte != -1 && stream.DataAvailable)
            {
                readByte = stream.ReadByte();
                if (readByte != -1)
                    response.Add((byte)readByte);
            }
            string completeResponse = Encoding.ASCII.GetString(response.ToArray());
            return completeResponse;
        }

        private void SendLcdId(NetworkStream stream, string id)
        {
            // Update the ID text, pad to the right to clear before sending.
            id = ("ID: " + id).PadRight(80);

            // L10080<80 bytes of data>
            string idCmd = "L10080" + id + "\r";

            // For id "A1" the message is "L10080", then "ID: A1" followed by 74 spaces, then a CR.
            this.SendMsg(stream, idCmd);

            Thread.Sleep(20);
        }
        #endregion Communication with Surface.

        /// <summary>
        /// Returns true when the resource at the entry's pack path opens and reads as non-empty
        /// text; a null entry or an IOException gives false.
        /// </summary>
        private bool IsPackPathValid(Firmware foundFirmware)
        {
            bool result = false;
            if (foundFirmware != null)
            {
                Uri uri = new Uri(foundFirmware.Path, UriKind.RelativeOrAbsolute);
                try
                {
                    StreamResourceInfo fs = System.Windows.Application.GetResourceStream(uri);
                    using (StreamReader sr = new StreamReader(fs.Stream))
                    {
                        result = !String.IsNullOrEmpty(sr.ReadToEnd());
                    }
                }
                catch (IOException ie)
                {
                    Trace.WriteLine(ie.Message);
                }
            }
            return result;
        }
    }
}
