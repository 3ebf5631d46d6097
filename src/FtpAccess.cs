/*
 * Runs one FTP command against a single file and reduces the outcome to a boolean. Both public
 * methods pass their FTP method to ExecuteFileRequest, which builds the URI with BuildFileUri,
 * sends one request and treats any 2xx reply as success. Address, argument and network errors are
 * caught and returned as false, so a false result covers a missing file, a refused login and an
 * unreachable server alike.
 */
using System;
using System.Net;

namespace CyteTo
{
    /// <summary>
    /// Focused, best-effort FTP file operations.
    /// Every operation is bounded by a ten-second request/read/write timeout.
    /// </summary>
    public static class FtpAccess
    {
        private const int TimeoutMilliseconds = 10000;

        public static bool DeleteFile(string ftpServer, string user, string password, string fileName)
            => ExecuteFileRequest(ftpServer, user, password, fileName, WebRequestMethods.Ftp.DeleteFile);

        /// <summary>
        /// Existence is tested with an MDTM request: a file the server can date counts as present,
        /// and a refusal raises WebException, which yields false. (SIZE is sent without TYPE I,
        /// and many servers refuse it in ASCII mode.)
        /// </summary>
        public static bool FileExists(string ftpServer, string user, string password, string fileName)
            => ExecuteFileRequest(ftpServer, user, password, fileName, WebRequestMethods.Ftp.GetDateTimestamp);

        private static bool ExecuteFileRequest(string ftpServer, string user, string password,
            string fileName, string method)
        {
            try
            {
                Uri uri = BuildFileUri(ftpServer, fileName);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                request.Method = method;
                // Null credentials are replaced with empty strings before the request is sent.
                request.Credentials = new NetworkCredential(user ?? string.Empty,
                    password ?? string.Empty);
                request.UseBinary = true;
                request.UsePassive = true;
                // With KeepAlive false, the control connection closes after each request, so no
                // session carries over between calls.
                request.KeepAlive = false;
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    int statusCode = (int)response.StatusCode;
                    return statusCode >= 200 && statusCode < 300;
                }
            }
            catch (Exception ex) when (
                ex is ArgumentException ||
                ex is InvalidOperationException ||
                ex is NotSupportedException ||
                ex is UriFormatException ||
                ex is WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Build the destination without trusting the user's server text or file
        /// name: default to ftp://, require an absolute URI, preserve the
        /// configured directory path, and append one encoded file-name segment.
        /// </summary>
        private static Uri BuildFileUri(string ftpServer, string fileName)
        {
            if (string.IsNullOrWhiteSpace(ftpServer))
                throw new ArgumentException("An FTP server is required.", nameof(ftpServer));

            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("An FTP file name is required.", nameof(fileName));

            string location = ftpServer.Trim();
            if (location.IndexOf("://", StringComparison.Ordinal) < 0)
                location = Uri.UriSchemeFtp + "://" + location;

            if (!Uri.TryCreate(location, UriKind.Absolute, out Uri serverUri) ||
                !string.Equals(serverUri.Scheme, Uri.UriSchemeFtp,
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new UriFormatException("The FTP server address is invalid.");
            }

            // Backslashes become slashes and leading slashes are removed, so "\sub\a.bin" becomes
            // "sub/a.bin" and stays relative to the configured directory instead of replacing it.
            string trimmedFileName = fileName.Trim().Replace('\\', '/').TrimStart('/');
            if (trimmedFileName.Length == 0)
                throw new ArgumentException("An FTP file name is required.", nameof(fileName));

            UriBuilder builder = new UriBuilder(serverUri);
            builder.Path = serverUri.AbsolutePath.TrimEnd('/') + "/" + trimmedFileName;
            // Any query or fragment in the server text is dropped from the request URI.
            builder.Query = string.Empty;
            builder.Fragment = string.Empty;
            return builder.Uri;
        }
    }
}
