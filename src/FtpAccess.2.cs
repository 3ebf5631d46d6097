/*
 * Checks for a file on an FTP server or deletes it there, returning true or false instead of
 * throwing. Both public calls build one file address from a server string and a file name, send a
 * single passive, binary, non-keep-alive request, and treat any 2xx reply as success. Input errors
 * and network or server failures both come back as false.
 */
using System;
using System.Net;

namespace CyteTo
{
    public static class FtpAccess
    {
        /// <summary>
        /// Applied both to waiting for the response and to each read or write on the connection.
        /// </summary>
        private const int TimeoutMilliseconds = 10000;

        public static bool DeleteFile(string ftpServer, string user, string password, string fileName)
        {
            return ExecuteFileRequest(ftpServer, user, password, fileName, WebRequestMethods.Ftp.DeleteFile);
        }

        public static bool FileExists(string ftpServer, string user, string password, string fileName)
        {
            // Asking for the file's date is how existence is probed: a reply means the file is
            // there. (SIZE is sent without TYPE I, and many servers refuse it in ASCII mode.)
            return ExecuteFileRequest(ftpServer, user, password, fileName, WebRequestMethods.Ftp.GetDateTimestamp);
        }

        private static bool ExecuteFileRequest(string ftpServer, string user, string password, string fileName, string method)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(BuildFileUri(ftpServer, fileName));
                request.Method = method;
                // Null user or password is sent as an empty string instead.
                request.Credentials = new NetworkCredential(user ?? string.Empty, password ?? string.Empty);
                request.UseBinary = true;
                request.UsePassive = true;
                request.KeepAlive = false;
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;

                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    var statusCode = (int)response.StatusCode;
                    return statusCode >= 200 && statusCode < 300;
                }
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is UriFormatException ||
                                       ex is InvalidOperationException || ex is NotSupportedException)
            {
                // FtpWebRequest throws WebException for error replies, such as a file that is
                // absent, so those also end here as false, as do the address errors raised by
                // BuildFileUri.
                return false;
            }
        }

        private static Uri BuildFileUri(string ftpServer, string fileName)
        {
            if (string.IsNullOrWhiteSpace(ftpServer))
                throw new ArgumentException("An FTP server is required.", nameof(ftpServer));
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("An FTP file name is required.", nameof(fileName));

            var trimmedServer = ftpServer.Trim();
            // A bare host such as a name or IP gets the ftp scheme prefixed; any other scheme is
            // rejected just below.
            if (trimmedServer.IndexOf("://", StringComparison.Ordinal) < 0)
                trimmedServer = Uri.UriSchemeFtp + "://" + trimmedServer;

            if (!Uri.TryCreate(trimmedServer, UriKind.Absolute, out var serverUri) ||
                !string.Equals(serverUri.Scheme, Uri.UriSchemeFtp, StringComparison.OrdinalIgnoreCase))
                throw new UriFormatException("The FTP server address is invalid.");

            // Backslashes become slashes and leading slashes are dropped, so "\\dir\\a.txt"
            // becomes "dir/a.txt", relative to the server path.
            var normalizedFileName = fileName.Trim().Replace('\\', '/').TrimStart('/');
            if (normalizedFileName.Length == 0)
                throw new ArgumentException("An FTP file name is required.", nameof(fileName));

            // Joins the server path and file name with exactly one slash and clears any query or
            // fragment from the server string.
            var builder = new UriBuilder(serverUri)
            {
                Path = serverUri.AbsolutePath.TrimEnd('/') + "/" + normalizedFileName,
                Query = string.Empty,
                Fragment = string.Empty
            };

            return builder.Uri;
        }
    }
}
