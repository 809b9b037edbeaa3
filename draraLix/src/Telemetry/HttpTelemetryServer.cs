using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using draraLix.Configuration;
using draraLix.IO;
using draraLix.Xml;
using log4net;
using Path = draraLix.IO.Path;

namespace draraLix.Telemetry {
	/// <summary>
	/// A HTTP telemetry server class.
	/// </summary>
	public class HttpTelemetryServer : TelemetryServer, IDictionaryConfigurable {

		/// <summary>
		/// Logger instance.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(HttpTelemetryServer));


		/// <summary>
		/// Default URL prefix.
		/// </summary>
		private const string DefaultUrlPrefix = "http://localhost:80/draralix/telemetry/";


		/// <summary>
		/// HTTP listener instance.
		/// </summary>
		private HttpListener _httpListener;

		/// <summary>
		/// Configured URI prefix.
		/// </summary>
		private string _urlPrefix;

		/// <summary>
		/// URL base path component.
		/// </summary>
		private string _urlBasePath;

		/// <summary>
		/// Assets base directory.
		/// </summary>
		private Path _assetsBaseDirectory;

		/// <summary>
		/// Indicates whether HTTP interface should send exception details.
		/// </summary>
		private bool _showErrors;


		/// <summary>
		/// Gets assets base directory.
		/// </summary>
		private Path AssetsBaseDirectory {
			get {
				if (_assetsBaseDirectory == null) {
					// A host without an entry assembly (a test runner, a plug-in host) gives its base directory.
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					Path exeDirectory = entryAssembly != null ? new Path(entryAssembly.Location).Directory : new Path(AppDomain.CurrentDomain.BaseDirectory);
					_assetsBaseDirectory = exeDirectory.Append("telemetry").Append("assets");
				}

				return _assetsBaseDirectory;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="HttpTelemetryServer"/> class.
		/// </summary>
		public HttpTelemetryServer(TelemetryManager manager)
			: base(manager) {
		}

		/// <summary>
		/// Handles telemetry server start.
		/// </summary>
		protected override void OnStart() {
			base.OnStart();

			if (!HttpListener.IsSupported) {
				throw new NotSupportedException(Resources.Messages.HttpTelemetryServer_NotSupported);
			}

			_httpListener = new HttpListener();

			string urlPrefix = null;
			try {
				// set url prefix
				if (_urlPrefix == null) {
					urlPrefix = DefaultUrlPrefix;
					if (Manager.ApplicationName != null) {
						urlPrefix += Manager.ApplicationName;
					}
				}
				else {
					urlPrefix = _urlPrefix;
				}

				// end-slash check
				if (string.IsNullOrEmpty(urlPrefix)) {
					throw new InvalidOperationException(Resources.Messages.HttpTelemetryServer_NoUrl);
				}
				if (urlPrefix[urlPrefix.Length - 1] != '/') {
					urlPrefix += '/';
				}

				Uri url = new Uri(urlPrefix);
				_urlBasePath = url.AbsolutePath;
				_httpListener.Prefixes.Add(urlPrefix);
				Log.DebugFormat(Resources.Messages.HttpTelemetryServer_ListeningOnUrl, urlPrefix);

				_httpListener.Start();
				_httpListener.BeginGetContext(new AsyncCallback(HttpListenerGetContextAsyncCallback), null);
			}
			catch (Exception e) {
				// on error free resources
				((IDisposable)_httpListener).Dispose();
				_httpListener = null;

				// check for specific error: try hint the user
				HttpListenerException httpListenerException = e as HttpListenerException;
				if (httpListenerException != null && httpListenerException.ErrorCode == 5) {		// 5 - Access Denied
					string command = Environment.OSVersion.Version >= new Version(6, 0) ? "NETSH HTTP ADD URLACL" : "HTTPCFG SET URLACL";
					string hint = string.Format(Resources.Messages.HttpTelemetryServer_AccessDeniedHint, command, urlPrefix);
					throw new UnauthorizedAccessException(hint, e);
				}
				// otherwise rethrow exception
				throw;
			}
		}

		/// <summary>
		/// Handles telemetry server stop.
		/// </summary>
		protected override void OnStop() {
			_httpListener.Close();
			((IDisposable)_httpListener).Dispose();
			_httpListener = null;

			base.OnStop();
		}

		/// <summary>
		/// Handles end of asynchronous BeginGet operation.
		/// </summary>
		/// <param name="asyncResult">Asynchronous operation information.</param>
		private void HttpListenerGetContextAsyncCallback(IAsyncResult asyncResult) {
			// get context from async object
			HttpListenerContext context = null;

			try {
				context = _httpListener.EndGetContext(asyncResult);
			}
			catch (Exception e) {
				Log.Error(Resources.Messages.HttpTelemetryServer_GetContextException, e);
			}

			// do not process request if context not available
			if (context != null) {
				try {
					try {
						ProcessRequest(context);
					}
					catch (Exception e) {
						// log error
						Log.Error(Resources.Messages.HttpTelemetryServer_ProcessRequestException, e);

						// and try to reply with an error
						try {
							context.Response.StatusCode = (int) HttpStatusCode.InternalServerError;
							StreamWriter writer = new StreamWriter(context.Response.OutputStream);
							writer.WriteLine("500 Internal Server Error");
							writer.WriteLine(e.Message);
							if (context.Request.IsLocal || _showErrors) {
								writer.WriteLine(e.ToString());
							}
							writer.Flush();
						}
						catch {
							// ignore secondary exceptions while trying to reply with error
						}
					}
				}
				finally {
					// close connection after response
					try {
						context.Response.Close();
					}
					catch {
						// ignore secondary exceptions
					}
				}
			}

			// begin new request while the server is still listening
			HttpListener listener = _httpListener;
			if (listener != null && listener.IsListening) {
				listener.BeginGetContext(new AsyncCallback(HttpListenerGetContextAsyncCallback), null);
			}
		}

		/// <summary>
		/// Processes the HTTP request.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		private void ProcessRequest(HttpListenerContext context) {
			HttpListenerRequest request = context.Request;

			// for GET requests
			if (request.HttpMethod == "GET") {
				// fetch path components
				// 1) remove base part of path and split with slash
				// 2) remove empty entries (should remove only the first and last empty record)
				string path = request.Url.AbsolutePath;
				string[] pathComponents;

				if (path.Length > _urlBasePath.Length) {
					pathComponents = path.Substring(_urlBasePath.Length).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				}
				else {
					pathComponents = new string[0];
				}

				// process url
				ProcessUrl(context, pathComponents);
			}
			else {
				// other methods are not supported

				context.Response.StatusCode = (int) HttpStatusCode.MethodNotAllowed;
			}
		}

		/// <summary>
		/// Processes the GET request.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		/// <param name="pathComponents">Path within application.</param>
		private void ProcessUrl(HttpListenerContext context, string[] pathComponents) {
			// handled flag
			bool handled = false;

			// handle requests...
			if (pathComponents.Length == 0) {
				// empty path: redirect to default HTML asset
				string redirectPath = context.Request.Url.ToString();
				if (!redirectPath.EndsWith("/")) {
					redirectPath += "/";
				}
				redirectPath += "assets/index.dhtml";
				context.Response.Redirect(redirectPath);
				handled = true;
			}
			else {
				// first component selects type of services
				string type = pathComponents[0];
				switch (type) {
					case "data":
						SendTelemetryData(context);
						handled = true;
						break;

					case "assets":
						if (pathComponents.Length > 1) {
							// forbid '.' or '..'
							bool forbidden = false;
							for (int i = 1; i < pathComponents.Length; i++) {
								if (pathComponents[i] == "." || pathComponents[i] == "..") {
									forbidden = true;
									break;
								}
							}

							// route request only on allowed
							if (!forbidden) {
								string assetFilePath = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), pathComponents, 1, pathComponents.Length - 1);

								handled = SendAsset(context, assetFilePath);
							}
						}
						break;
				}
			}

			// send error if unhandled
			if (handled) {
				_log.DebugFormat(Resources.Messages.HttpTelemetryServer_RequestHandled, context.Request.Url);
			}
			else {
				context.Response.StatusCode = (int) HttpStatusCode.NotFound;
			}
		}

		/// <summary>
		/// Sends telemetry data in XML format.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		private void SendTelemetryData(HttpListenerContext context) {
			context.Response.ContentType = "text/xml";
			context.Response.Headers[HttpResponseHeader.CacheControl] = "no-cache";
			Manager.SaveToXml(context.Response.OutputStream);
		}

		/// <summary>
		/// Sends the asset.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		/// <param name="relativeFilePath">Relative path to asset file.</param>
		/// <returns>true when asset is found and sent; otherwise, false.</returns>
		private bool SendAsset(HttpListenerContext context, string relativeFilePath) {
			// if there is no file name, use default document
			if (relativeFilePath == null) {
				relativeFilePath = "index.dhtml";
			}

			// assemble full path to file
			Path fullFilePath = AssetsBaseDirectory.Append(relativeFilePath);

			// check that file exists
			if (!fullFilePath.FileExists) {
				_log.WarnFormat(Resources.Messages.HttpTelemetryServer_AssetNotFound, context.Request.Url, fullFilePath);
				return false;
			}

			// check extension
			string extension = fullFilePath.Extension;

			// DHTML is sent with substitutions
			if (extension.Equals(".dhtml", StringComparison.InvariantCultureIgnoreCase)) {
				return SendDhtmlAsset(context, fullFilePath);
			}

			// some raw formats are allowed
			if (extension.Equals(".html", StringComparison.InvariantCultureIgnoreCase) || extension.Equals(".htm", StringComparison.InvariantCultureIgnoreCase) ||
				extension.Equals(".js", StringComparison.InvariantCultureIgnoreCase) || extension.Equals(".css", StringComparison.InvariantCultureIgnoreCase) ||
				extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase) || extension.Equals(".gif", StringComparison.InvariantCultureIgnoreCase)) {
				return SendRawAsset(context, fullFilePath);
			}

			// fallback
			_log.WarnFormat(Resources.Messages.HttpTelemetryServer_AssetBlocked, context.Request.Url);
			return false;
		}

		/// <summary>
		/// Sends raw asset file.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		/// <param name="fullFilePath">Full path to asset file.</param>
		/// <returns>true when asset is sent; otherwise, false.</returns>
		private bool SendRawAsset(HttpListenerContext context, Path fullFilePath) {
			// get file information
			FileInfo fileInfo = null;

			try
			{
				fileInfo = new FileInfo(fullFilePath.ToString());

				// check caching; can be deceived by ASPX, but supports HTML corretly
				string ifModifiedSinceValue = context.Request.Headers["If-Modified-Since"];
				if (ifModifiedSinceValue != null) {
					// parse date
					DateTime ifModifiedSince;
					if (DateTime.TryParseExact(ifModifiedSinceValue, "r", 
						CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out ifModifiedSince)) {

						// compare dates
						if (fileInfo.LastWriteTimeUtc <= ifModifiedSince) {
							context.Response.StatusCode = (int) HttpStatusCode.NotModified;
							return true;
						}
					}
				}
			}
			// ignore caching exception; it is optional
			catch {
			}


			// open file and send it as it is
			using (FileStream input = new FileStream(fullFilePath.ToString(), FileMode.Open, FileAccess.Read)) {
				// set content parameters
				context.Response.ContentLength64 = input.Length;

				// some types have incorrect mime-type assigned by Windows
				string contentType = fullFilePath.GetMimeType();
				if (contentType.StartsWith("text/")) {
					contentType += "; charset=utf-8";
				}
				context.Response.ContentType = contentType;

				// use file attributes for caching and conditional requests
				if (fileInfo != null) {
					context.Response.Headers[HttpResponseHeader.LastModified] = fileInfo.LastWriteTimeUtc.ToString("r");
				}

				// and copy stream
				input.CopyTo(context.Response.OutputStream);
			}

			return true;
		}

		/// <summary>
		/// Sends HTML asset with substitution.
		/// </summary>
		/// <param name="context">HTTP listener context.</param>
		/// <param name="fullFilePath">Full path to asset file.</param>
		/// <returns>true when asset is sent; otherwise, false.</returns>
		private bool SendDhtmlAsset(HttpListenerContext context, Path fullFilePath) {
			// read file to the buffer
			using (FileStream input = new FileStream(fullFilePath.ToString(), FileMode.Open, FileAccess.Read)) {
				byte[] buffer = new byte[input.Length];
				if (input.Read(buffer, 0, buffer.Length) > 0) {
					StringBuilder builder = new StringBuilder(Encoding.UTF8.GetString(buffer));

					// substitute application name and title
					builder.Replace("<%ApplicationName%>", Manager.ApplicationName);
					builder.Replace("<%ApplicationTitle%>", Manager.ApplicationTitle);

					context.Response.ContentType = "text/html";
					byte[] outputBuffer = Encoding.UTF8.GetBytes(builder.ToString());
					context.Response.ContentLength64 = outputBuffer.Length;
					context.Response.OutputStream.Write(outputBuffer, 0, outputBuffer.Length);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Configures the server instance.
		/// </summary>
		/// <param name="parameters">Configuration parameters.</param>
		public void Configure(IDictionary<string, object> parameters) {
			_urlPrefix = ConfigurationHelper.GetStringParameter(parameters, "Url", (string)null);

			_showErrors = ConfigurationHelper.GetBooleanParameter(parameters, "ShowErrors", false);
		}
	}
}
