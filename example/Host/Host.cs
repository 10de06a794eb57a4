/*
 * The example's web server, in EPiServer's place: it runs the site folder in-process through
 * ApplicationHost and HttpRuntime.ProcessRequest, behind an HttpListener on 127.0.0.1 with the
 * port that App.config sets.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Example
{
    /// <summary>
    /// The instance that Start returns lives in the site's own application domain, and Main's
    /// domain reaches it through a proxy. Deriving from MarshalByRefObject is what makes that
    /// possible, and only strings, ints and byte arrays cross between the domains.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public static void Main()
        {
            // The site folder is the parent of the folder that holds this assembly, so the
            // assembly is expected one level below the site, for example site\bin\Host.exe gives
            // site.
            var host = Start(Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location)));
            var listener = new HttpListener();
            var prefix = "http://127.0.0.1:" + ConfigurationManager.AppSettings["Port"] + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Edit page: " + prefix + "Edit.aspx");

            // Requests are served one at a time and the loop never ends: each one is read in full,
            // processed and closed before the next GetContext.
            while (true)
            {
                var context = listener.GetContext();
                var body = new MemoryStream();
                // The whole body is buffered because Request tells the runtime that the entire
                // body is already preloaded.
                context.Request.InputStream.CopyTo(body);
                int status;
                string contentType;
                // AbsolutePath carries no query string, and no request headers other than the
                // content type are passed on, so the site sees only the verb, path, content type
                // and body.
                var output = host.Process(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.ContentType, body.ToArray(), out status, out contentType);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.OutputStream.Write(output, 0, output.Length);
                context.Response.Close();
            }
        }

        /// <summary>Starts the site in its folder, which is also where its files are found from.</summary>
        public static Host Start(string site)
        {
            // Relative file paths in the site resolve against this folder, and the setting applies
            // to the whole process.
            Directory.SetCurrentDirectory(site);
            // CreateApplicationHost makes a new domain with "/" mapped to the site folder and
            // creates Host there. That domain must be able to load this assembly, from the site's
            // bin folder or the GAC.
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
        }

        /// <summary>
        /// This runs inside the site's domain and blocks until the runtime has finished the
        /// request. It hands back the buffered body, the last status sent and the content type.
        /// </summary>
        public byte[] Process(string verb, string path, string contentType, byte[] body, out int status, out string responseType)
        {
            // The runtime's page argument is relative, so the leading slash is dropped here and
            // Request puts it back for its paths, as in "/Edit.aspx" giving the page "Edit.aspx"
            // and the path "/Edit.aspx".
            var request = new Request(verb, path.TrimStart('/'), contentType, body);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest can return before the page has finished, so reading Output before
            // EndOfRequest sets Done could give a partial response.
            request.Done.WaitOne();
            status = request.Status;
            responseType = request.ResponseType;
            return request.Output.ToArray();
        }

        /// <summary>
        /// Captures one request's response in memory instead of writing it to a connection. Each
        /// override answers the runtime from the values Process forwarded.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string _path;
            private readonly string _verb;
            private readonly string _contentType;
            private readonly byte[] _body;
            public readonly MemoryStream Output = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            /// <summary>
            /// It stays 200 when the runtime never calls SendStatus.
            /// </summary>
            public int Status = 200;
            /// <summary>
            /// It stays null unless the runtime sends a Content-Type header.
            /// </summary>
            public string ResponseType;

            /// <summary>
            /// All output goes through the overrides below, so the base writer is TextWriter.Null,
            /// and the query string is empty.
            /// </summary>
            public Request(string verb, string page, string contentType, byte[] body) : base(page, "", TextWriter.Null)
            {
                _path = "/" + page;
                _verb = verb;
                _contentType = contentType;
                _body = body;
            }

            public override string GetHttpVerbName() => _verb;
            public override string GetUriPath() => _path;
            /// <summary>
            /// The file path equals the URI path and the path info is empty, so the runtime maps
            /// the whole path to a file.
            /// </summary>
            public override string GetFilePath() => _path;
            public override string GetPathInfo() => "";
            public override byte[] GetPreloadedEntityBody() => _body;
            /// <summary>
            /// The body is reported as fully preloaded, so the runtime takes it from
            /// GetPreloadedEntityBody.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            /// <summary>
            /// The status description is dropped; only the code is kept.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
            public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);
            public override void EndOfRequest() => Done.Set();

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                var data = File.ReadAllBytes(filename);
                // A negative length means up to the end of the file. For example, offset 10 with
                // length -1 on a 100-byte file writes bytes 10 to 99, which is 90 bytes.
                Output.Write(data, (int)offset, length < 0 ? data.Length - (int)offset : (int)length);
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Content-Length is the buffered body's byte count, so it is "0" for the empty GET
                // bodies that the tests send.
                return index == HeaderContentType ? _contentType : index == HeaderContentLength ? _body.Length.ToString() : base.GetKnownRequestHeader(index);
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Only the content type is kept; every other response header is discarded.
                if (index == HeaderContentType)
                {
                    ResponseType = value;
                }
            }
        }
    }
}
