/*
 * Checks a web server for a newer update of one product and downloads it. CheckForUpdate fetches a
 * specification text from the base URL plus a file name, and parses and integrity-checks it
 * through UpdateInformation. It keeps both the parsed info and the result. DownloadUpdate depends
 * on that state: it proceeds only after a check that reported a new version, fetches the named
 * file, verifies its SHA-256 against the specification and writes it into a directory. After its
 * private worker returns, each public method reports the outcome through ProgressFinished.
 */
using System;
using System.IO;
using System.Net;
using QuaraTro.Utilities.Shared;

namespace QuaraTro.ProductUpdate
{
    public class UpdateManager
    {
        public enum UpdateCheckResult
        {
            Undefined,
            NoNewVersion,
            NewVersionAvailable,
            InvalidUpdateInfo,
            ServerUnreachable
        }

        public enum UpdateDownloadResult
        {
            Undefined,
            UpdateSuccessfullyDownloaded,
            UpdateDownloadFailed,
            CorruptUpdateFile,
            StoringDataFailed,
            ServerUnreachable,
            /// <summary>
            /// Returned when a download is requested without a preceding check that reported
            /// NewVersionAvailable.
            /// </summary>
            CheckRequired
        }

        /// <summary>
        /// Holds the specification parsed by the latest check. It is cleared at the start of each
        /// check, so a failed check leaves nothing to download.
        /// </summary>
        private UpdateInformation mUpdateInfo;

        /// <summary>
        /// DownloadUpdate proceeds only while this holds NewVersionAvailable.
        /// </summary>
        private UpdateCheckResult mCheckResult;

        private string mUpdateBaseURL;

        public UpdateManager(string productName)
        {
            this.ProductName = productName;
            this.mUpdateInfo = null;
            this.mCheckResult = UpdateCheckResult.Undefined;
            this.mUpdateBaseURL = string.Empty;
        }

        public string ProductName { get; private set; }

        public UpdateCheckResult CheckForUpdate(string updateBaseURL, string updateInfoFilename, Version currentVersion, out Version newVersion, IProgressReceiver pr)
        {
            UpdateCheckResult result = this.PCheckForUpdate(updateBaseURL, updateInfoFilename, currentVersion, out newVersion, pr);

            // The result is stored even on failure, so a failed recheck after a successful one
            // blocks a later download.
            this.mCheckResult = result;
            switch (result)
            {
                case UpdateCheckResult.NoNewVersion:
                case UpdateCheckResult.NewVersionAvailable:
                    // Finding no newer version also counts as a successful finish.
                    pr.ProgressFinished(true);
                    break;

                default:
                    pr.ProgressFinished(false);
                    break;
            }

            return result;
        }

        private UpdateCheckResult PCheckForUpdate(string updateBaseURL, string updateInfoFilename, Version currentVersion, out Version newVersion, IProgressReceiver pr)
        {
            this.mUpdateBaseURL = updateBaseURL;
            newVersion = currentVersion;
            pr.ProgressMessageLogged(Strings.ManagerCheckProgressChecking);
            // Plain concatenation, so the base URL must already end with a slash for the file name
            // to form a separate path segment.
            string infoURL = updateBaseURL + updateInfoFilename;
            this.mUpdateInfo = null;
            try
            {
                WebRequest infoRequest = WebRequest.Create(infoURL);

                using (WebResponse infoResponse = infoRequest.GetResponse())
                {
                    Stream infoStream = infoResponse.GetResponseStream();
                    using (StreamReader infoReader = new StreamReader(infoStream))
                    {
                        string infoData = infoReader.ReadToEnd();
                        try
                        {
                            // Any exception from parsing or from the integrity check is reported
                            // as InvalidUpdateInfo, not only ArgumentException.
                            this.mUpdateInfo = UpdateInformation.GenerateFromUpdateInfoString(infoData);
                        }
                        catch (Exception)
                        {
                            return UpdateCheckResult.InvalidUpdateInfo;
                        }
                    }
                }
            }
            catch (WebException)
            {
                // Network failures and HTTP error statuses surface as WebException from
                // GetResponse.
                return UpdateCheckResult.ServerUnreachable;
            }
            if (this.mUpdateInfo == null)
            {
                return UpdateCheckResult.ServerUnreachable;
            }
            // The comparison is exact and case-sensitive. A specification for another product
            // counts as invalid rather than as no update.
            if (this.mUpdateInfo.ProductName != this.ProductName)
            {
                return UpdateCheckResult.InvalidUpdateInfo;
            }
            if (this.mUpdateInfo.UpdateVersion <= currentVersion)
            {
                return UpdateCheckResult.NoNewVersion;
            }
            newVersion = this.mUpdateInfo.UpdateVersion;
            return UpdateCheckResult.NewVersionAvailable;
        }

        public UpdateDownloadResult DownloadUpdate(string updateBaseURL, string updateDataStorageDirectory, out string updateDataFilename, IProgressReceiver pr)
        {
            UpdateDownloadResult result = this.PDownloadUpdate(updateBaseURL, updateDataStorageDirectory, out updateDataFilename, pr);

            switch (result)
            {
                case UpdateDownloadResult.UpdateSuccessfullyDownloaded:
                    // Only a completed, verified and stored download finishes with true.
                    pr.ProgressFinished(true);
                    break;

                default:
                    pr.ProgressFinished(false);
                    break;
            }

            return result;
        }

        private UpdateDownloadResult PDownloadUpdate(string updateBaseURL, string updateDataStorageDirectory, out string updateDataFilename, IProgressReceiver pr)
        {
            updateDataFilename = string.Empty;
            if (this.mCheckResult != UpdateCheckResult.NewVersionAvailable || this.mUpdateInfo == null)
            {
                return UpdateDownloadResult.CheckRequired;
            }
            pr.ProgressMessageLogged(String.Format(Strings.ManagerCheckProgressDownloadingFormat, this.mUpdateInfo.UpdateVersion.ToString()));
            // The Filename value from the parsed text is appended unchanged to the base URL.
            string url = updateBaseURL + this.mUpdateInfo.UpdateFilename;
            var request = WebRequest.Create(url);
            MemoryStream ms = null;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    long cl = response.ContentLength;
                    // ContentLength is -1 when the server sends no length. Such responses, and
                    // bodies over 100 MiB (104,857,600 bytes), are refused. This also keeps the
                    // cast to int in range.
                    if (cl < 0 || cl > 100 * 1024 * 1024)
                    {
                        return UpdateDownloadResult.UpdateDownloadFailed;
                    }
                    int clz = (int)cl;
                    Stream responseStream = response.GetResponseStream();
                    try
                    {
                        pr.ProgressInit(0, clz);
                        var buffer = new byte[256];
                        // The buffer is preallocated to the announced size. The loop stops once
                        // that many bytes have arrived or the stream ends early. A short body
                        // therefore leaves ms shorter, and the checksum comparison then fails.
                        ms = new MemoryStream(clz);
                        while (ms.Length < clz)
                        {
                            int read = responseStream.Read(buffer, 0, 256);
                            if (read <= 0)
                            {
                                break;
                            }
                            ms.Write(buffer, 0, read);
                            // Progress is reported as the total number of bytes received so far,
                            // on the byte range set by ProgressInit.
                            pr.ProgressChanged((int)ms.Length);
                        }
                    }
                    finally
                    {
                        if (responseStream != null)
                        {
                            responseStream.Dispose();
                        }
                    }
                }
            }
            catch (WebException)
            {
                if (ms != null)
                {
                    ms.Close();
                }
                return UpdateDownloadResult.UpdateDownloadFailed;
            }
            if (ms == null)
            {
                return UpdateDownloadResult.UpdateDownloadFailed;
            }
            // Writing left the position at the end. Rewinding lets VerifyUpdateFile hash the whole
            // download.
            ms.Position = 0L;
            bool updateFileIsValid = this.mUpdateInfo.VerifyUpdateFile(ms);
            if (!updateFileIsValid)
            {
                ms.Close();
                return UpdateDownloadResult.CorruptUpdateFile;
            }
            pr.ProgressMessageLogged(Strings.ManagerCheckProgressSavingToDisk);
            // Plain concatenation, so the directory must end with a separator. Only the last path
            // segment of the specification's file name is used, so "sub/x.bin" is saved as
            // "x.bin". The out parameter is set before writing, so it holds this path even when
            // storing fails.
            updateDataFilename = updateDataStorageDirectory + Path.GetFileName(this.mUpdateInfo.UpdateFilename);
            try
            {
                if (!Directory.Exists(updateDataStorageDirectory))
                {
                    Directory.CreateDirectory(updateDataStorageDirectory);
                }
                using (var fs = new FileStream(updateDataFilename, FileMode.Create))
                {
                    // Rewound again because hashing left the position at the end.
                    ms.Position = 0L;
                    // FileMode.Create replaces any existing file of the same name.
                    ms.CopyTo(fs, 1024);
                }
            }
            catch (Exception)
            {
                // Any directory or file error is mapped to StoringDataFailed.
                return UpdateDownloadResult.StoringDataFailed;
            }
            ms.Close();
            return UpdateDownloadResult.UpdateSuccessfullyDownloaded;
        }
    }
}
