/*
 * Uploads a local file to a transfer web service in chunks. Several asynchronous calls run at
 * once, and enough state is kept in the current user's registry to resume after a pause, a failure
 * or a restart. InitialiseUpload gets an upload identifier and a chunk size from the server and
 * writes the resume key. RestartUpload reads that key back, starts one call per slot and hands the
 * pending calls to Process. Process waits on them, counts completed bytes, retries failures and
 * sends the next chunk into each freed slot. When no slot is left, Process calls CompleteUpload,
 * which may send a CRC and then removes the resume key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using JalviBex.MimeTro;
using System.Web.Services.Protocols;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Web.Services3;
using System.IO.Compression;

namespace JalviBex.Upload
{
    /// <summary>
    /// Dispose releases the open file, the registry handles and each slot's service proxy, but it
    /// does not delete the resume key, so a later RestartUpload can still pick the upload up.
    /// </summary>
    public class UploadClient : IDisposable
    {
        string _fileName;
        /// <summary>
        /// Chunk size in bytes, as returned by the server in StartUpload; it is stored in the
        /// registry so that a resumed upload reads chunks of the same size.
        /// </summary>
        int _chunkSize;
        /// <summary>
        /// Number of concurrent slots; each slot that holds a chunk in flight has a registry subkey
        /// named by its index, "0" to one less than this count.
        /// </summary>
        int _numOfThreads = 4;
        string _serverIdentifier;
        FileStream _file;
        /// <summary>
        /// File offset of the next byte not yet handed to any slot; it grows by the uncompressed
        /// number of bytes read, even when the data is sent compressed.
        /// </summary>
        long _currentPosition = 0;
        long _fileSize = 0;
        /// <summary>
        /// Number of chunks acknowledged by the server; SendChunk uses it to raise a PROCESSING
        /// event once every full round of slots.
        /// </summary>
        long _completedChunks;
        /// <summary>
        /// Sum of the uncompressed lengths of acknowledged chunks, persisted after each success so
        /// that progress survives a restart.
        /// </summary>
        long _completedBytes;
        int _maxNumOfRetries;
        /// <summary>
        /// Set when a negative retry count was given; the retry limit then only sets how many quick
        /// retries happen before a long wait, and it never stops the upload.
        /// </summary>
        bool _retryIndefinately = false;
        string _url;
        string _startTime;
        string _clientIdentifier;
       
        /// <summary>
        /// Open handle on this upload's key under the current user hive; the per-slot subkeys are
        /// created beneath it.
        /// </summary>
        RegistryKey _registryKey;

        /// <summary>
        /// Slots of the running upload, index-aligned with the wait-handle list that Process keeps,
        /// so a WaitAny index selects the matching slot.
        /// </summary>
        List<CallState> _states;
        bool _pause = false;

        /// <summary>
        /// Failure counter shared by all slots rather than kept per chunk; it only returns to zero
        /// when the limit is reached.
        /// </summary>
        int _currentNumOfRetries = 0;

        bool _doCRCCheck = false;

        /// <summary>
        /// Becomes true once a test chunk shrank under GZip; from then on every new chunk is
        /// compressed when that makes it smaller.
        /// </summary>
        bool _compressData;
        NetworkCredential _credentials = null;

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Starts a new upload on the server and records it for resuming; no chunk is sent here.
        /// The file stays open and locked with FileShare.None, and the server's chunk size and
        /// upload identifier are what SendChunk and CompleteUpload later depend on.
        /// </summary>
        public void InitialiseUpload(string identifier, string url, string filename, int numOfThreads, int numOfRetries, bool doCRCCheck, NetworkCredential credentials, DateTime startTime)
        {
            OnProgressChanged("INITIALISING");

            _clientIdentifier = identifier;
            _fileName = filename;
            _numOfThreads = numOfThreads;
            _maxNumOfRetries = numOfRetries;
            _doCRCCheck = doCRCCheck;
            _url = url.Trim();
            _credentials = credentials;
            _startTime = startTime.ToString();

            // A negative retry count means retry without end; the limit becomes twice the thread
            // count plus one, e.g. 4 threads give 9 quick retries before each long wait in
            // Process.
            if (_maxNumOfRetries < 0)
            {
                _maxNumOfRetries = _numOfThreads * 2 + 1;
                _retryIndefinately = true;
            }

            _file = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            _fileSize = _file.Length;

            try
            {
                using (TransferServiceWse request = this.GetUploader())
                {
                    string message;
                    // The server fills in the chunk size; a non-null message means it refused the
                    // upload, and that is raised as a ServerMessageException.
                    _serverIdentifier = request.StartUpload(filename, _fileSize, out _chunkSize, out message);
                    if (message != null)
                    {
                        throw new ServerMessageException(message);
                    }
                }
            }
            catch (WebException webex)
            {
                if (webex.Status == WebExceptionStatus.ConnectFailure)
                {
                    throw new ServerNotFoundException("Unable to connect to server", webex);
                }
                else if ((webex.Status == WebExceptionStatus.NameResolutionFailure) ||
                   (webex.Status == WebExceptionStatus.ProtocolError && webex.Message.IndexOf("404") >= 0))
                {
                    throw new ServerNotFoundException("Unable to locate server", webex);
                }
                else if (webex.Status == WebExceptionStatus.ProtocolError && webex.Message.IndexOf("401") >= 0)
                {
                    throw new BadAuthenticationException("Unable to authenticate user", webex);
                }
                else
                {
                    throw;
                }
            }
            catch (ResponseProcessingException resex)
            {
                // A SOAP fault whose message contains this code is reported as a clock mismatch
                // between client and server; other processing faults are rethrown unchanged.
                if (resex.Response.Fault.Message.IndexOf("WSE065") >= 0)
                {
                    throw new WSETimeSyncException("Server and client time are not in sync", resex);
                }
                else
                {
                    throw;
                }
            }
            catch (ApplicationException appex)
            {
                throw new ServerMessageException(appex.Message, appex);
            }
            // The registry key is written only after the server accepted the upload, so a failed
            // start leaves no resume information behind.
            this.SetupRegistry();
        }

        /// <summary>
        /// This will clear the entire registry of resume information and reset all the threads
        /// </summary>
        /// <param name="identifier"></param>
        public void ResetUpload(string identifier)
        {
            // ReadBackRegistry needs the identifier to find the key. The position and byte
            // counters are then zeroed, and each slot's saved range is removed, so the next
            // RestartUpload reads from the start of the file instead of resending anything.
            _clientIdentifier = identifier;

            this.ReadBackRegistry();

            this.SetCompletedBytesRegistry(0);
            this.SetCurrentPositionRegistry(0);

            for (int i = 0; i < _numOfThreads; i++)
            {
                CallState state = new CallState();
                state.ID = i.ToString();

                this.DeleteStateRegistry(state);
            }
        }
  
        /// <summary>
        /// Resumes, or starts sending, an upload whose key InitialiseUpload wrote. The file size
        /// must still match the recorded size. Each slot first resends any range saved for it, then
        /// reads new data from the saved position. Process then drives everything to the end and
        /// returns its result.
        /// </summary>
        public CompleteState RestartUpload(string identifier)
        {

            OnProgressChanged("INITIALISING");
            _clientIdentifier = identifier;
            
            this.ReadBackRegistry();

            _file = File.Open(_fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);

            if (_file.Length != _fileSize)
            {
                throw new ApplicationException("Error when attempting restart - File size does not equal original");
            }

            _states = new List<CallState>();
            List<WaitHandle> handles = new List<WaitHandle>();
            OnProgressChanged("STARTEXISTING");
            OnProgressChanged("PROCESSING", _completedBytes, _fileSize);

            // The lock keeps PauseUpload from walking _states while slots are still being added
            // and first calls started.
            lock (this)
            {
                // Only the first slot that actually sends a chunk tests whether the data
                // compresses; the flag is cleared after that.
                bool testForCompression = true;

                // Loop through to set off all up to max threads
                for (int i = 0; i < _numOfThreads; i++)
                {
                    CallState state = new CallState();
                    state.ID = i.ToString();
                    _states.Add(state);
                    if (this.ReadStateRegistry(state))
                    {
                        state.Resend = true;
                    }

                    state.Uploader = this.GetUploader();
                    // On a resend the saved Length is read again; on a new read the slot's Length
                    // is used as the chunk size, and SendChunk turns -1 into the server's chunk
                    // size.
                    if (this.SendChunk(state, testForCompression, state.Length))
                    {
                        // A thread with nothing to send gets no handle and leaves the list, so
                        // handles and states stay aligned; a later thread may still resend.
                        state.Uploader.Dispose();
                        _states.Remove(state);
                        continue;
                    }

                    testForCompression = false;
                    handles.Add(state.Result.AsyncWaitHandle);
                }
            } 

            return this.Process(_states, handles);
        }

        /// <summary>
        /// Sets the pause flag under the shared lock and aborts every call that has not finished.
        /// Process sees the flag after its next wake-up and stops with a PAUSED event. Because
        /// Process holds the same lock while it sleeps after an error, a pause waits until that
        /// sleep ends.
        /// </summary>
        public void PauseUpload()
        {
            lock (this)
            {
                _pause = true;
                // do the states exist? If no they are not so just return
                if (_states == null)
                {
                    return;
                }

                // We need to cancel all the current slices
                foreach (CallState state in _states)
                {
                    if (state.Result != null && !state.Result.IsCompleted)
                    {
                        state.Uploader.Abort();
                    }
                }
            }
        }


        /// <summary>
        /// Cancels the server side of the upload as a best effort; any error from the service is
        /// ignored, and the local resume key is deleted either way.
        /// </summary>
        public void CancelUpload(string identifier)
        {
            _clientIdentifier = identifier;

            this.ReadBackRegistry();

            try
            {
                using (TransferServiceWse request = this.GetUploader())
                {
                    request.CancelUpload(_serverIdentifier);
                }
            }
            catch { }

            this.DeleteRegistry();
        }

        /// <summary>
        /// Method for handling progress changes with a summary state
        /// </summary>
        /// <param name="state"></param>
        protected void OnProgressChanged(string state, long completedBytes, long totalBytes)
        {
            if (ProgressChanged != null)
            {
                NotificationState ns = new NotificationState(state);
                ns.CompletedBytes = completedBytes;
                ns.TotalBytes = totalBytes;
                ProgressChanged(this, new ProgressChangedEventArgs(0, ns));
            }
        }

        /// <summary>
        /// Method for handling progress changes with a default state
        /// </summary>
        /// <param name="state"></param>
        protected void OnProgressChanged(string state)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(0, new NotificationState(state)));
            }
        }

        #region private methods

        /// <summary>
        /// Main loop. It waits for any pending call and finishes it. On success it counts the
        /// bytes; on failure it retries or pauses. It then sends the next chunk into that slot. A
        /// slot with nothing left is dropped from both lists at the same index. The loop ends when
        /// no handles remain, or after a pause or too many errors; only the first case calls
        /// CompleteUpload.
        /// </summary>
        private CompleteState Process(List<CallState> states, List<WaitHandle> handles)
        {
            bool completed = false;
            bool maxErrors = false;

            while (!completed)
            {
                int i = 0;
                try
                {
                    // If WaitAny throws, i stays 0 and the first slot is examined.
                    i = WaitHandle.WaitAny(handles.ToArray());
                }
                catch (ArgumentException) 
                {
                    // Race condition with PauseUpload() where the list of handles changes while this method
                    // is iterating over it, so modification of the list can cause changes
                    // while the enumerator class is unaware, thus causing an intermittent exception
                }
    
                lock (this)
                {
                    if (_pause)
                    {
                        break;
                    }

                    // i indexes both lists, so every removal below must happen in both at the same
                    // position.
                    CallState state = states[i];

                    try
                    {
                        // A non-null return is a refusal from the server. It pauses the whole
                        // upload and leaves Process with the exception, and the slot's saved range
                        // remains in the registry.
                        string message = state.Uploader.EndUploadPart(state.Result);
                        if (message != null)
                        {
                            throw new ServerMessageException(message);
                        }
                        _completedBytes += state.Length;
                        _completedChunks++;
                        SetCompletedBytesRegistry(_completedBytes);

                    }
                    catch (ServerMessageException)
                    {
                        try
                        {
                            PauseUpload();
                        }
                        catch { }
                        throw;
                    }
                    catch
                    {
                        // Errors of any other kind count against the shared limit. Below it, the
                        // same chunk is marked for resend after a one-second wait. At the limit
                        // the counter resets: in endless mode there is a 20-second wait and the
                        // chunk is resent. Otherwise maxErrors stops sending and PauseUpload ends
                        // the loop on the next pass.
                        if (_currentNumOfRetries < _maxNumOfRetries)
                        {
                            _currentNumOfRetries++;
                            state.Resend = true;
                            OnProgressChanged("ERROR");
                            Thread.Sleep(1000); // wait 1 second hoping the temp issue will be resolved
                        }
                        else
                        {
                            _currentNumOfRetries = 0;
                            if (_retryIndefinately)
                            {
                                OnProgressChanged("ERRORPAUSE");
                                Thread.Sleep(20000); // wait 20 seconds hoping the temp issue will be resolved
                                OnProgressChanged("PROCESSING", _completedBytes, _fileSize);
                                state.Resend = true;
                            }
                            else
                            {
                                maxErrors = true;
                                PauseUpload();
                            }
                        }
                    }

                    // After a failure Resend is set, so this resends the same chunk instead of
                    // reading new data. Past the error limit nothing is sent, and the slot keeps
                    // the failed range for a restart.
                    if (!maxErrors && this.SendChunk(state))
                    {
                        // The slot reached the end of the file, so its proxy is released and its
                        // registry subkey removed; a null Result then drops it from the lists
                        // below.
                        if (state.Uploader != null)
                        {
                            state.Uploader.Dispose();
                            state.Uploader = null;
                        }

                        this.DeleteStateRegistry(state);
                        state.Result = null;
                    }

                    // After maxErrors the old, already-signalled handle is kept, so the next
                    // WaitAny returns at once and the _pause check ends the loop.
                    if (state.Result != null)
                    {
                        handles[i] = state.Result.AsyncWaitHandle;
                    }
                    else
                    {
                        try
                        {
                            handles.RemoveAt(i);
                            states.RemoveAt(i);
                        }
                        catch { }
                    }

                    if (handles.Count == 0)
                    {
                        completed = true;
                    }
                }
            }

            // Success is also returned after a pause or after too many errors; callers tell those
            // cases apart by the MAXERROR and PAUSED events.
            CompleteState retVal = CompleteState.Success;
            if (completed)
            {
                OnProgressChanged("COMPLETING", _fileSize, _fileSize);
                retVal = this.CompleteUpload();
                if (retVal == CompleteState.Success)
                {
                    OnProgressChanged("COMPLETED", _fileSize, _fileSize);
                }
            }
            else if (maxErrors)
            {
                OnProgressChanged("MAXERROR");
            }
            else if (_pause)
            {
                OnProgressChanged("PAUSED");
            }

            return retVal;
        }

        private bool SendChunk(CallState state)
        {
            return SendChunk(state, false, _chunkSize);
        }

        /// <summary>
        /// Starts one asynchronous upload call for a slot and returns false, or returns true when
        /// the slot has nothing left to send. A resend re-reads exactly the slot's saved range,
        /// with no compression. A new chunk is read at _currentPosition, and its range is written
        /// to the registry before the call starts.
        /// </summary>
        private bool SendChunk(CallState state, bool testForCompression, int chunkSize)
        {
            if (_file == null)
            {
                if (!state.Resend)
                {
                    return true;
                }
                // A chunk to resend after the end of the file was read opens the file again.
                _file = File.Open(_fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }

            if (chunkSize == -1)
            {
                chunkSize = _chunkSize;
            }

            // Example with 4 threads: the event fires when 4, 8, 12 and so on chunks are complete,
            // on a new read, and not at the very start of the file.
            if (!state.Resend &&
                _currentPosition != 0 && _completedChunks >= _numOfThreads && _completedChunks % _numOfThreads == 0)
            {
                // We just completed a cycle so send out a processing message for updates
                OnProgressChanged("PROCESSING", _completedBytes, _fileSize);
            }

            byte[] bytesToWrite;
            int read;

            if (state.Resend)
            {
                state.Resend = false;
                _file.Seek(state.StartPosition, SeekOrigin.Begin);
                bytesToWrite = new byte[state.Length];
                read = _file.Read(bytesToWrite, 0, state.Length);

                // A short read means the file changed since the range was saved, so the resend is
                // refused.
                if (read != state.Length)
                {
                    throw new ApplicationException("Error when attempting resend - Bytes read does equal original bytes");
                }

                state.Result = state.Uploader.BeginUploadPart(_serverIdentifier, bytesToWrite, state.StartPosition, read, false, null, state);

                return false;
            }


            _file.Seek(_currentPosition, SeekOrigin.Begin);
            byte[] bytes = new byte[chunkSize];
            read = _file.Read(bytes, 0, chunkSize);

            if (read > 0)
            {
                state.Length = read;
                state.StartPosition = _currentPosition;
                // The range is saved before the call starts, so a restart after a crash resends
                // this chunk even if it was never acknowledged.
                this.WriteStateRegistry(state);

                bool compressedData = false;
                // The chunk is compressed only when that makes it smaller. The offset and length
                // given to the server are always the uncompressed ones; the flag tells the server
                // which form the bytes are in.
                if (testForCompression || _compressData)
                {
                    using (MemoryStream compressedStream = new MemoryStream())
                    {
                        using (GZipStream compressor = new GZipStream(compressedStream, CompressionMode.Compress, true))
                        {
                            compressor.Write(bytes, 0, read);
                        }
                        if (compressedStream.Length < read)
                        {
                            bytes = compressedStream.ToArray();
                            compressedData = true;
                            if (testForCompression)
                            {
                                _compressData = true; // this means the next few iterations can assume the data is able to be compressed
                            }
                        }
                    }
                }

                state.Result = state.Uploader.BeginUploadPart(_serverIdentifier, bytes, _currentPosition, read, compressedData, null, state);

                // The position moves forward before the call finishes. A failed chunk is therefore
                // recovered through the slot's saved range rather than by moving back.
                _currentPosition += read;
                this.SetCurrentPositionRegistry(_currentPosition);

                return false;
            }

            // A read of zero means end of file. The file is closed and later calls return true
            // straight away, unless they resend.
            _file.Close();
            _file = null;

            return true;
        }

        private CompleteState CompleteUpload()
        {
            return this.CompleteUpload(false);
        }

        /// <summary>
        /// Completes the upload on the server. With IsNoCRCRetry false a CRC may be sent. If the
        /// server answers with a message, it is called once more with a CRC of 0. A second message
        /// is thrown as a ServerMessageException.
        /// </summary>
        private CompleteState CompleteUpload(bool IsNoCRCRetry)
        {
            uint crc = 0;

            // if we are doing the CRC check then we need to calculate the CRC on the client else 0 to indicate no check needed
            FileInfo fi = new FileInfo(_fileName);
            // The CRC is only computed for files under 1 GiB (1,073,741,824 bytes) and only when
            // checking was asked for; otherwise 0 tells the server to skip the check.
            if (fi.Length < 1024 * 1024 * 1024 && _doCRCCheck)
            {
                if (!IsNoCRCRetry)
                {
                    try
                    {
                        using (FileStream reader = new FileStream(_fileName, FileMode.Open))
                        {
                            using (CrcStream crcReader = new CrcStream(reader))
                            {
                                // we want to read all
                                byte[] data = new byte[1024 * 1024 * 3 / 2];
                                int read = crcReader.Read(data, 0, (1024 * 1024 * 3 / 2));
                                while (read > 0)
                                {
                                    read = crcReader.Read(data, 0, (1024 * 1024 * 3 / 2));
                                }

                                crc = crcReader.ReadCrc;
                            }
                        }
                    }
                    catch { crc = 0; }
                }
            }
 
            // this will throw an exception on issue dealt with in the parent method
            using (TransferServiceWse request = this.GetUploader())
            {
                string message;

                CompleteState complete = request.CompleteUpload(_serverIdentifier, (new FileInfo(_fileName)).Name, crc, out message);
                if (message != null)
                {
                    if (!IsNoCRCRetry)
                    {
                        return this.CompleteUpload(true);
                    }
                    else
                    {
                        throw new ServerMessageException(message);
                    }
                }

                // All good so delete the registry info
                if (complete != CompleteState.CRCFailure)
                {
                    DeleteRegistry();
                }

                return complete;
            }
        }

        /// <summary>
        /// Builds a new service proxy for each call site, with MTOM required and the stored
        /// credentials. A URL that does not end in .asmx gets the service page added. For example,
        /// a URL ending in /app becomes /app/TransferService.asmx, and one ending in /app/ gets no
        /// second slash.
        /// </summary>
        private TransferServiceWse GetUploader()
        {
            TransferServiceWse request = new TransferServiceWse();
            request.RequireMtom = true;
            String testUrl = _url;
            if (!testUrl.EndsWith(".asmx", StringComparison.CurrentCultureIgnoreCase))
            {
                if (testUrl[testUrl.Length - 1] == '\\' || testUrl[testUrl.Length - 1] == '/')
                {
                    testUrl += "TransferService.asmx";
                }
                else
                {
                    testUrl += "/TransferService.asmx";
                }
            }
            request.Url = testUrl;
            request.Credentials = _credentials;

            return request;
        }

        /// <summary>
        /// Writes everything RestartUpload needs under the upload's key. Integer values are stored
        /// as registry DWORDs, while long and bool values are stored as strings, which is why
        /// ReadBackRegistry casts some values and parses others. Credentials are joined with \x1
        /// separators and encrypted before they are stored.
        /// </summary>
        private void SetupRegistry()
        {
            _registryKey = Registry.CurrentUser.CreateSubKey("Software\\Blade\\TransferServices\\" + _clientIdentifier);
            _registryKey.SetValue("Filename", _fileName);
            _registryKey.SetValue("CurrentPosition", _currentPosition);
            _registryKey.SetValue("NumOfThreads", _numOfThreads);
            // Stored as the string "0", which matches the parse in ReadBackRegistry; later writes
            // pass a long, which is also stored as a string.
            _registryKey.SetValue("CompletedBytes", "0");

            if (_retryIndefinately)
            {
                // -1 is stored instead of the derived limit, so that ReadBackRegistry derives it
                // again and restores endless-retry mode.
                _registryKey.SetValue("NumOfRetries", -1);
            }
            else
            {
                _registryKey.SetValue("NumOfRetries", _maxNumOfRetries);
            }

            _registryKey.SetValue("CRCCheck", _doCRCCheck);
            _registryKey.SetValue("URL", _url);
            _registryKey.SetValue("Identifier",_serverIdentifier);
            _registryKey.SetValue("FileSize", _fileSize);
            _registryKey.SetValue("ChunkSize", _chunkSize);
            _registryKey.SetValue("StartTime", _startTime);
            
            if (_credentials != null)
            {
                _registryKey.SetValue("Credentials", Encryptor.Encrypt( _credentials.UserName + "\x1" + _credentials.Password + "\x1" + _credentials.Domain));
            }
        }

        private void SetCompletedBytesRegistry(long completedBytes)
        {
            _registryKey.SetValue("CompletedBytes", completedBytes);
        }

        private void SetCurrentPositionRegistry(long currentPosition)
        {
            _registryKey.SetValue("CurrentPosition", currentPosition);
        }
  
        /// <summary>
        /// Reloads all upload settings from the key. It is opened writable because progress and
        /// slot subkeys are written through this handle afterwards. The negative retry rule from
        /// InitialiseUpload is applied again here. Stored credentials are decrypted and split on
        /// \x1 into user name, password and domain, in that order.
        /// </summary>
        private void ReadBackRegistry()
        {
            _registryKey = Registry.CurrentUser.OpenSubKey("Software\\Blade\\TransferServices\\" + _clientIdentifier, true);
            _fileName = (string)_registryKey.GetValue("Filename");
            _chunkSize = (int)_registryKey.GetValue("ChunkSize");
            _currentPosition = Int64.Parse((string)_registryKey.GetValue("CurrentPosition"));
            _numOfThreads = (int)_registryKey.GetValue("NumOfThreads");
            _doCRCCheck = Boolean.Parse((string)_registryKey.GetValue("CRCCheck"));
            _fileSize = Int64.Parse((string)_registryKey.GetValue("FileSize"));
            _completedBytes = Int64.Parse((string)_registryKey.GetValue("CompletedBytes"));
            _maxNumOfRetries = (int)_registryKey.GetValue("NumOfRetries");
            _url = (string)_registryKey.GetValue("URL");
            _serverIdentifier = (string)_registryKey.GetValue("Identifier");
            _startTime = (string)_registryKey.GetValue("StartTime");
            if (_maxNumOfRetries < 0)
            {
                _maxNumOfRetries = _numOfThreads * 2 + 1;
                _retryIndefinately = true;
            }

            String creds = (string)_registryKey.GetValue("Credentials");
            if (!string.IsNullOrEmpty(creds))
            {
                string cstr = Encryptor.Decrypt(creds);
                String[] cparts = cstr.Split('\x1');

                _credentials = new NetworkCredential(cparts[0], cparts[1], cparts[2]);
            }
        }

        /// <summary>
        /// Creates the slot's subkey on first use and keeps its handle on the slot, so later chunks
        /// overwrite the same two values.
        /// </summary>
        private void WriteStateRegistry(CallState state)
        {
            if (state.RegistryKey == null)
            {
                state.RegistryKey = _registryKey.CreateSubKey(state.ID);
            }

            state.RegistryKey.SetValue("StartPosition", state.StartPosition);
            state.RegistryKey.SetValue("Length", state.Length);
        }

        /// <summary>
        /// Returns false when the slot has no subkey, meaning it had no unacknowledged chunk.
        /// StartPosition was stored as a string because it is a long, and Length as a DWORD because
        /// it is an int.
        /// </summary>
        private bool ReadStateRegistry(CallState state)
        {
            if (state.RegistryKey == null)
            {
                state.RegistryKey = _registryKey.OpenSubKey(state.ID, true);
            }

            if (state.RegistryKey == null)
            {
                return false;
            }

            state.StartPosition = Int64.Parse((string)state.RegistryKey.GetValue("StartPosition"));
            state.Length = (int)state.RegistryKey.GetValue("Length");

            return true;
        }

        /// <summary>
        /// The parent handle is closed before the whole tree, including any slot subkeys, is
        /// deleted.
        /// </summary>
        private void DeleteRegistry()
        {
            if (_registryKey != null)
            {
                _registryKey.Close();
                _registryKey = null;
            }
            Registry.CurrentUser.DeleteSubKeyTree("Software\\Blade\\TransferServices\\" + _clientIdentifier);
        }

        /// <summary>
        /// The slot's own handle is closed first. A failure to delete, such as a subkey that does
        /// not exist, is ignored, so ResetUpload can call this for every slot index.
        /// </summary>
        private void DeleteStateRegistry(CallState state)
        {
            if (state.RegistryKey != null)
            {
                state.RegistryKey.Close();
                state.RegistryKey = null;
            }

            try
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Blade\\TransferServices\\" + _clientIdentifier + "\\" + state.ID);
            }
            catch { }
        }

        /// <summary>
        /// Dispose the client
        /// </summary>
        public void Dispose()
        {
            // close the file if for some reason it is open
            if (_file != null)
            {
                _file.Close();
                _file = null;
            }

            // close the registry in case we created it but did not delete it
            if (_registryKey != null)
            {
                _registryKey.Close();
                _registryKey = null;
            }

            if (_states != null)
            {
                foreach (CallState state in _states)
                {
                    if (state.Uploader != null)
                    {
                        state.Uploader.Dispose();
                        state.Uploader = null;
                    }

                    if (state.RegistryKey != null)
                    {
                        state.RegistryKey.Close();
                        state.RegistryKey = null;
                    }
                }

                _states = null;
            }
        }
        #endregion
    }
}
