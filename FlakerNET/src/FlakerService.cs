/*
 * Wraps a remote JSON web API over HTTP. Each public method builds a slash-separated path such as
 * "/type:user/login:x/limit:5", appends it to a fixed base address and sends it through one of the
 * private request helpers. Reads go through RequestGet or RequestPost<T>, which read the whole
 * body and deserialize it into a container type; the public method then returns that container's
 * single array or object. Writes go through the void RequestPost, or through RequestUpload for
 * multipart posts with a photo. Every request is built by CreateRequest, which sets the user agent
 * from ApplicationName and, when both credentials are present, a Basic Authorization header.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Globalization;

using Newtonsoft.Json;

using FlakerNET.Containers;

namespace FlakerNET
{
    /// <summary>
    /// Holds only the credentials, fixed at construction, and the application name, so calls share
    /// no other state and need no setup order.
    /// </summary>
    public class FlakerService
    {
        /// <summary>
        /// Base address to which CreateRequest appends the query text with no separator, so every
        /// query path passed in must start with a slash.
        /// </summary>
        private const string ApiUri = "https://api.flaker.pl/api";
        /// <summary>
        /// Sent as the User-Agent header of every request until ApplicationName is set to something
        /// else.
        /// </summary>
        private const string DefaultApplicationName = "FlakerNETCF";

        /// <summary>
        /// Values for the source parameter of the listing overloads; each is inserted into the path
        /// after "/source:".
        /// </summary>
        public const string SourceFavorites = "favorites";
        public const string SourceCommented = "commented";
        public const string SourcePhotos = "photos";
        public const string SourceVideos = "videos";
        public const string SourceLinks = "links";

        /// <summary>
        /// Value for the tag parameter of the listing overloads, inserted into the path as
        /// "/tag:all".
        /// </summary>
        public const string TagAll = "all";

        /// <summary>
        /// Both this and password must be non-empty for CreateRequest to add the Authorization
        /// header.
        /// </summary>
        private readonly string login;
        private readonly string password;
        private string applicationName = DefaultApplicationName;

        /// <summary>
        /// Leaves login and password null, so every request from this instance goes out without an
        /// Authorization header.
        /// </summary>
        public FlakerService()
        {
        }

        /// <summary>
        /// Stores the credentials as given; nothing is checked or sent until the first request is
        /// made.
        /// </summary>
        public FlakerService(string login, string password)
            : this()
        {
            this.login = login;
            this.password = password;
        }

        /// <summary>
        /// Read by CreateRequest each time a request is built, so a change affects only requests
        /// created after it; the value is not checked.
        /// </summary>
        public string ApplicationName {
            get { return applicationName; }
            set { applicationName = value; }
        }

        #region Util functions

        /// <summary>
        /// Reads the whole JSON text into T. JSON members that T does not declare are skipped
        /// instead of raising an error, so extra fields in a response do not break parsing.
        /// </summary>
        private static T Deserialize<T> (string s) where T : class {
            using (StringReader stringReader = new StringReader(s)) {
                JsonSerializer jsonSerializer = new JsonSerializer();
                jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                return (T)jsonSerializer.Deserialize(stringReader, typeof(T));
            }
        }

        /// <summary>
        /// Reads the entire body as text, then closes the response, so callers must not use the
        /// response object afterwards.
        /// </summary>
        private static string ReadResponse (HttpWebResponse response)
        {
            string result = string.Empty;
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream())) {
                result = streamReader.ReadToEnd();
            }
            response.Close();
            return result;
        }

        #endregion

        #region API requests

        /// <summary>
        /// A non-success HTTP status makes GetResponse throw a WebException, so callers get either
        /// a parsed body or an exception, never an error body.
        /// </summary>
        private T RequestGet<T> (string query) where T : class {
            HttpWebRequest request = CreateRequest(query, "GET");

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string jsonString = ReadResponse(response);

            return Deserialize<T>(jsonString);
        }

        /// <summary>
        /// Sends a form-encoded POST and discards the response body. data holds name/value pairs in
        /// sequence, so its length must be even; an odd count reads past the end and throws
        /// IndexOutOfRangeException. Names are written as they are, values are escaped with
        /// Uri.EscapeDataString, and a null value becomes empty. For example ("text", "a b",
        /// "link", null) yields "text=a%20b&amp;link=".
        /// </summary>
        private void RequestPost (string query, params string[] data) {
            // Empty before the first pair and "&" before every later one, so the body has no
            // leading or trailing separator.
            string separator = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i += 2) {
                stringBuilder.Append(separator);
                stringBuilder.Append(data[i]);
                stringBuilder.Append("=");
                stringBuilder.Append(Uri.EscapeDataString(data[i + 1] ?? string.Empty));
                separator = "&";
            }

            // ContentLength must be the byte count of the UTF-8 text, not its character count,
            // because non-ASCII characters take more than one byte.
            byte[] byteData = Encoding.UTF8.GetBytes(stringBuilder.ToString());

            HttpWebRequest request = CreateRequest(query, "POST");
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = byteData.Length;

            // The body has to be written and the stream closed before GetResponse is called.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(byteData, 0, byteData.Length);
            requestStream.Close();

            // The response is closed at once because its body is not needed; an error status still
            // throws a WebException here.
            request.GetResponse().Close();
        }

        /// <summary>
        /// Builds and sends the body exactly as the void overload does, with the same even-length
        /// rule for data, but reads the response and deserializes it into T.
        /// </summary>
        private T RequestPost<T> (string query, params string[] data) where T : class {
            string separator = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i += 2) {
                stringBuilder.Append(separator);
                stringBuilder.Append(data[i]);
                stringBuilder.Append("=");
                stringBuilder.Append(Uri.EscapeDataString(data[i + 1] ?? string.Empty));
                separator = "&";
            }

            byte[] byteData = Encoding.UTF8.GetBytes(stringBuilder.ToString());

            HttpWebRequest request = CreateRequest(query, "POST");
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = byteData.Length;

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(byteData, 0, byteData.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string jsonString = ReadResponse(response);

            return Deserialize<T>(jsonString);
        }

        /// <summary>
        /// Posts a multipart/form-data body with text parts from data and one file part read from
        /// stream. For data ("text", "hi") the body is "--B", CRLF, the disposition line for name
        /// "text", a blank line, "hi", CRLF, then "--B" and CRLF, then the file part header, the
        /// file bytes, and finally CRLF and "--B--". The whole body is built in memory first so its
        /// exact length can be set as ContentLength before anything is written. The given stream is
        /// read to its end and always closed here, even on failure, so the caller hands over
        /// ownership of it.
        /// </summary>
        private void RequestUpload (string query, string name, string fileName, Stream stream, UploadProgress progress, params string[] data) {
            // Counts every byte written to memoryStream, so it ends equal to the buffered body
            // length and serves both as ContentLength and as the total reported to progress.
            long size = 0;

            MemoryStream memoryStream = new MemoryStream();
            // The boundary is 21 dashes followed by the first 12 hex digits of the current tick
            // count, so it changes from one call to the next.
            string boundary = "---------------------" + DateTime.Now.Ticks.ToString("x", CultureInfo.InvariantCulture).Substring(0, 12);
            // Despite its name, this first value ("--" + boundary + CRLF) opens the file part that
            // follows the text parts; the closing delimiter is assigned later.
            byte[] endBoundaryBytes = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");

            // Unlike RequestPost, a null data array is accepted and just adds no text parts; an
            // odd count still throws.
            if (data != null) {
                for (int i = 0; i < data.Length; i += 2) {
                    // Here the name and value are written raw rather than escaped, with a null
                    // value written as empty.
                    byte[] itemBytes = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + data[i] + "\"\r\n\r\n" + (data[i + 1] ?? string.Empty) + "\r\n");
                    memoryStream.Write(itemBytes, 0, itemBytes.Length);
                    size += itemBytes.Length;
                }
            }

            memoryStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            size += endBoundaryBytes.Length;

            // The file part always declares image/jpeg, whatever fileName is.
            string itemHeader = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\nContent-Type: image/jpeg\r\n\r\n";
            byte[] itemHeaderBytes = Encoding.UTF8.GetBytes(itemHeader);
            memoryStream.Write(itemHeaderBytes, 0, itemHeaderBytes.Length);
            size += itemHeaderBytes.Length;

            byte[] buffer = new byte[4096];
            int length;
            // Copies the source stream into the buffer in 4096-byte chunks until Read returns 0,
            // adding each chunk's length to size.
            while ((length = stream.Read(buffer, 0, buffer.Length)) > 0) {
                memoryStream.Write(buffer, 0, length);
                size += length;
            }

            // The leading CRLF ends the file data and the trailing "--" marks this as the closing
            // delimiter of the whole body.
            endBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
            memoryStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            size += endBoundaryBytes.Length;

            HttpWebRequest request = CreateRequest(query, "POST");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // Overrides the KeepAlive = false set by CreateRequest, for this request only.
            request.KeepAlive = true;
            request.ContentLength = size;

            Stream requestStream = null;
            try {
                requestStream = request.GetRequestStream();
                int sizeProgress = 0;
                // The buffer was just written, so it must be rewound before it can be read back
                // out.
                memoryStream.Seek(0, SeekOrigin.Begin);
                // After each chunk written to the request, progress gets the total and the bytes
                // sent so far; for a 10000-byte body that is (10000, 4096), (10000, 8192), (10000,
                // 10000). A null progress simply skips the reports.
                while ((length = memoryStream.Read(buffer, 0, buffer.Length)) > 0) {
                    requestStream.Write(buffer, 0, length);
                    if (progress != null) {
                        sizeProgress += length;
                        progress((int)size, sizeProgress);
                    }
                }
            } finally {
                // Runs whether or not writing succeeded, closing the caller's stream, the buffer
                // and the request stream if it was opened.
                stream.Close();
                memoryStream.Close();
                if (requestStream != null) {
                    requestStream.Close();
                }
            }

            // The response is discarded; an error status throws a WebException here, after all
            // streams have already been closed.
            request.GetResponse().Close();
        }

        #endregion

        #region Creates a new HTTP request

        /// <summary>
        /// Joins ApiUri and query into the request address. Every path value used by the public
        /// methods is formatted in without escaping, so a value containing '/' adds extra path
        /// segments.
        /// </summary>
        private HttpWebRequest CreateRequest (string query, string method) {
            HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(ApiUri  + query);
            httpRequest.Method = method;
            httpRequest.UserAgent = applicationName;

            // The header is added only when both credentials are non-empty; if either is missing
            // the request is anonymous. The pair is joined as "login:password", turned into ASCII
            // bytes and Base64-encoded, so login "a" and password "b" give "Basic YTpi".
            // Encoding.ASCII turns any character outside ASCII into '?' before encoding.
            if (!(string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))) {
                httpRequest.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "Basic {0}", Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0}:{1}", login, password)))));
            }

            // Each request normally gets its own connection; RequestUpload sets KeepAlive back to
            // true for its own request. Write buffering keeps the written body in memory until it
            // is sent.
            httpRequest.KeepAlive = false;
            httpRequest.AllowWriteStreamBuffering = true;

            return httpRequest;
        }

        #endregion
        
        #region Add new entry

        /// <summary>
        /// Posts a text-only entry as the form field "text"; the response body is ignored, so
        /// success means only that no exception was thrown.
        /// </summary>
        public void AddEntry (string text) {
            RequestPost(
                "/type:submit",
                "text", text
            );
        }

        /// <summary>
        /// Adds a "link" form field; a null link is sent as an empty value, not left out.
        /// </summary>
        public void AddEntry (string text, string link) {
            RequestPost(
                "/type:submit",
                "text", text,
                "link", link
            );
        }

        #endregion

        /// <summary>
        /// Sends the photo as the multipart field "photo" with the file name "photo.jpg", plus text
        /// and link as text parts. RequestUpload reads the photo stream to its end and closes it,
        /// so the caller must not reuse it; progress may be null.
        /// </summary>
        public void AddEntry (string text, string link, Stream photo, UploadProgress progress) {
            RequestUpload(
                "/type:submit",
                "photo", "photo.jpg", photo, progress,
                "text", text,
                "link", link
            );
        }

        #region Tracker

        /// <summary>
        /// Inserts url.AbsoluteUri into the path after "/url:" without escaping, so the slashes and
        /// colons of that address become part of the request path. The type segment is spelled
        /// "traker" as written.
        /// </summary>
        public Tracker GetTracker (Uri url) {
            return RequestGet<Tracker>(
                string.Format(CultureInfo.InvariantCulture, "/type:traker/url:{0}", url.AbsoluteUri)
            );
        }

        /// <summary>
        /// The avatars segment is the AvatarsSize member name lowercased with the invariant
        /// culture.
        /// </summary>
        public Tracker GetTracker (Uri url, AvatarsSize avatarsSize) {
            return RequestGet<Tracker>(
                string.Format(CultureInfo.InvariantCulture, "/type:traker/url:{0}/avatars:{1}", url.AbsoluteUri, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );
        }

        /// <summary>
        /// limit is written as a plain decimal number after the avatars segment.
        /// </summary>
        public Tracker GetTracker (Uri url, AvatarsSize avatarsSize, int limit) {
            return RequestGet<Tracker>(
                string.Format(CultureInfo.InvariantCulture, "/type:traker/url:{0}/avatars:{1}/limit:{2}", url.AbsoluteUri, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), limit)
            );
        }

        #endregion

        #region Check authorization

        /// <summary>
        /// Queries "/type:auth" using the stored credentials and returns the status the server
        /// reports; a non-success HTTP status surfaces as a WebException rather than as a Status.
        /// </summary>
        public Status CheckAuthorization () {
            StatusContainer statusContainer = RequestGet<StatusContainer>("/type:auth");
            return statusContainer.Status;
        }

        #endregion

        #region Search query

        /// <summary>
        /// Unlike the other reads, the search text travels as the form-encoded POST body, so it is
        /// escaped, while path values elsewhere are not.
        /// </summary>
        public Entry[] Search (string query) {
            EntriesContainer entriesContainer = RequestPost<EntriesContainer>(
                "/type:search",
                "query", query
            );

            return entriesContainer.Entries;
        }

        #endregion

        #region Stories

        /// <summary>
        /// storyId is formatted with the invariant culture, so the number always has plain digits
        /// and no group separators.
        /// </summary>
        public Entry[] GetStory (int storyId) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}", storyId)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Each longer overload adds one more segment in the fixed order source, tag, avatars,
        /// comments, limit, start; to set a later segment the caller must supply all earlier ones.
        /// </summary>
        public Entry[] GetStory (int storyId, string source) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}", storyId, source)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetStory (int storyId, string source, string tag) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}/tag:{2}", storyId, source, tag)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetStory (int storyId, string source, string tag, AvatarsSize avatarsSize) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}/tag:{2}/avatars:{3}", storyId, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", which is lowercased, so the path carries
        /// "comments:true" or "comments:false".
        /// </summary>
        public Entry[] GetStory (int storyId, string source, string tag, AvatarsSize avatarsSize, bool comments) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}", storyId, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetStory (int storyId, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}", storyId, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// start is the last segment and comes after limit.
        /// </summary>
        public Entry[] GetStory (int storyId, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit, int start) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:story/story:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}/start:{6}", storyId, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit, start)
            );

            return entriesContainer.Entries;
        }
        #endregion

        #region Show entry

        /// <summary>
        /// Takes the first entry of the response, or returns null when the response holds no
        /// entries or Entries is null.
        /// </summary>
        public Entry GetEntry (int entryId) {
            Entry[] entries = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:show/entry_id:{0}", entryId)
            ).Entries;
            return (entries == null || entries.Length == 0) ? null : entries[0];
        }

        /// <summary>
        /// Same lookup with an avatars segment, still returning null when no entry comes back.
        /// </summary>
        public Entry GetEntry (int entryId, AvatarsSize avatarsSize) {
            Entry[] entries = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:show/entry_id:{0}/avatars:{1}", entryId, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            ).Entries;
            return (entries == null || entries.Length == 0) ? null : entries[0];
        }

        /// <summary>
        /// Adds the comments flag as "true" or "false" after the avatars segment; null when no
        /// entry comes back.
        /// </summary>
        public Entry GetEntry (int entryId, AvatarsSize avatarsSize, bool comments) {
            Entry[] entries = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:show/entry_id:{0}/avatars:{1}/comments:{2}", entryId, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            ).Entries;
            return (entries == null || entries.Length == 0) ? null : entries[0];
        }

        #endregion

        #region Following and tags

        /// <summary>
        /// The login parameter hides the field of the same name, so the path uses the argument,
        /// while the Authorization header still uses the stored credentials.
        /// </summary>
        public string[] GetFollowing (string login) {
            FollowingContainer followingContainer = RequestGet<FollowingContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:list/source:following/login:{0}", login)
            );

            return followingContainer.Following;
        }

        /// <summary>
        /// Same request shape as GetFollowing with source "followedby", read into a different
        /// container type.
        /// </summary>
        public string[] GetFollowedby (string login) {
            FollowedByContainer followedByContainer = RequestGet<FollowedByContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:list/source:followedby/login:{0}", login)
            );

            return followedByContainer.FollowedBy;
        }

        /// <summary>
        /// Lists tags through "/type:list" with source "tags" for the given login.
        /// </summary>
        public string[] GetTags (string login) {
            TagsContainer tagsContainer = RequestGet<TagsContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:list/source:tags/login:{0}", login)
            );

            return tagsContainer.Tags;
        }

        /// <summary>
        /// Returns the bookmark list as integers, as FollowingContainer returns strings.
        /// </summary>
        public int[] GetBookmarks (string login) {
            BookmarksContainer bookmarksContainer = RequestGet<BookmarksContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:list/source:bookmarks/login:{0}", login)
            );

            return bookmarksContainer.Bookmarks;
        }

        #endregion

        #region User

        /// <summary>
        /// Passes limit 0 in the path and returns only the User member of the response.
        /// </summary>
        public User GetUser (string login) {
            UserContainer userContainer = RequestGet<UserContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/limit:0", login)
            );

            return userContainer.User;
        }

        /// <summary>
        /// Entries for the login, with the same overload chain as GetStory: source, tag, avatars,
        /// comments, limit, start.
        /// </summary>
        public Entry[] GetUserEntries (string login) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}", login)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds the source segment, for instance one of the Source constants.
        /// </summary>
        public Entry[] GetUserEntries (string login, string source) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}", login, source)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetUserEntries (string login, string source, string tag) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}/tag:{2}", login, source, tag)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Avatars segment is the lowercased enum name, placed after tag.
        /// </summary>
        public Entry[] GetUserEntries (string login, string source, string tag, AvatarsSize avatarsSize) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}/tag:{2}/avatars:{3}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetUserEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetUserEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Longest form: every optional segment is present, ending with start.
        /// </summary>
        public Entry[] GetUserEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit, int start) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:user/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}/start:{6}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit, start)
            );

            return entriesContainer.Entries;
        }

        #endregion

        #region Tags

        /// <summary>
        /// Uses the "/type:tags" endpoint with the same optional segment chain as GetUserEntries.
        /// </summary>
        public Entry[] GetTagsEntries (string login) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}", login)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds the source segment after the login.
        /// </summary>
        public Entry[] GetTagsEntries (string login, string source) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}", login, source)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetTagsEntries (string login, string source, string tag) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}/tag:{2}", login, source, tag)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetTagsEntries (string login, string source, string tag, AvatarsSize avatarsSize) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}/tag:{2}/avatars:{3}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// comments is sent as "true" or "false" after the avatars segment.
        /// </summary>
        public Entry[] GetTagsEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetTagsEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Longest form, ending with limit and start.
        /// </summary>
        public Entry[] GetTagsEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit, int start) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:tags/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}/start:{6}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit, start)
            );

            return entriesContainer.Entries;
        }

        #endregion

        #region Following entries

        /// <summary>
        /// The path type is "friends", with the same optional segment chain as the other entry
        /// listings.
        /// </summary>
        public Entry[] GetFollowingEntries (string login) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}", login)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds the source segment after the login.
        /// </summary>
        public Entry[] GetFollowingEntries (string login, string source) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}", login, source)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetFollowingEntries (string login, string source, string tag) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}/tag:{2}", login, source, tag)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetFollowingEntries (string login, string source, string tag, AvatarsSize avatarsSize) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}/tag:{2}/avatars:{3}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds comments as "true" or "false" after avatars.
        /// </summary>
        public Entry[] GetFollowingEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetFollowingEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Longest form, ending with limit and start.
        /// </summary>
        public Entry[] GetFollowingEntries (string login, string source, string tag, AvatarsSize avatarsSize, bool comments, int limit, int start) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:friends/login:{0}/source:{1}/tag:{2}/avatars:{3}/comments:{4}/limit:{5}/start:{6}", login, source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit, start)
            );

            return entriesContainer.Entries;
        }

        #endregion

        /// <summary>
        /// Sets the bookmark with a GET carrying "action:set" and returns the status the server
        /// reports.
        /// </summary>
        public Status AddBookmark (int entryId) {
            StatusContainer statusContainer = RequestGet<StatusContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:bookmark/entry_id:{0}/action:set", entryId)
            );

            return statusContainer.Status;
        }

        /// <summary>
        /// Same request as AddBookmark with "action:unset".
        /// </summary>
        public Status DeleteBookmark (int entryId) {
            StatusContainer statusContainer = RequestGet<StatusContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:bookmark/entry_id:{0}/action:unset", entryId)
            );

            return statusContainer.Status;
        }

        #region Flakosphere

        /// <summary>
        /// Uses "/type:flakosfera" with no login, so its segment chain starts with source rather
        /// than login.
        /// </summary>
        public Entry[] GetFlakosphere () {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                "/type:flakosfera"
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds the source segment, for instance one of the Source constants.
        /// </summary>
        public Entry[] GetFlakosphere (string source) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}", source)
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetFlakosphere (string source, string tag) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}/tag:{1}", source, tag)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds the lowercased avatars segment after tag.
        /// </summary>
        public Entry[] GetFlakosphere (string source, string tag, AvatarsSize avatarsSize) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}/tag:{1}/avatars:{2}", source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        public Entry[] GetFlakosphere (string source, string tag, AvatarsSize avatarsSize, bool comments) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}/tag:{1}/avatars:{2}/comments:{3}", source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture))
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Adds limit after the comments flag.
        /// </summary>
        public Entry[] GetFlakosphere (string source, string tag, AvatarsSize avatarsSize, bool comments, int limit) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}/tag:{1}/avatars:{2}/comments:{3}/limit:{4}", source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit)
            );

            return entriesContainer.Entries;
        }

        /// <summary>
        /// Longest form, ending with limit and start.
        /// </summary>
        public Entry[] GetFlakosphere (string source, string tag, AvatarsSize avatarsSize, bool comments, int limit, int start) {
            EntriesContainer entriesContainer = RequestGet<EntriesContainer>(
                string.Format(CultureInfo.InvariantCulture, "/type:flakosfera/source:{0}/tag:{1}/avatars:{2}/comments:{3}/limit:{4}/start:{5}", source, tag, avatarsSize.ToString().ToLower(CultureInfo.InvariantCulture), comments.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture), limit, start)
            );

            return entriesContainer.Entries;
        }

        #endregion
    }
}
