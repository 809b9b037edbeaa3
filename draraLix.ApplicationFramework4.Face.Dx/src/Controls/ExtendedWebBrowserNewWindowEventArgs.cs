namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// Arguments for a request to open a new window; setting Cancel lets a handler stop the window
    /// from opening.
    /// </summary>
    public class ExtendedWebBrowserNewWindowEventArgs : CancelEventArgs
    {
        public string ParentUrl { get; private set; }

        public string Url { get; private set; }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="parentUrl">URL that the ExtendedWebBrowser was on before trying to navigate to a new window.</param>
        /// <param name="url">URL that the new window should initially navigate to.</param>
        public ExtendedWebBrowserNewWindowEventArgs(string parentUrl, string url)
        {
            ParentUrl = parentUrl;
            Url = url;
        }
    }
}
