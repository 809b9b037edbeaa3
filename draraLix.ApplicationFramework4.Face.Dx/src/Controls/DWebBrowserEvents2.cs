namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This is a dispatch interface, so events bind by DispId and not by method order. Changing a
    /// DispId stops that event from being delivered.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface DWebBrowserEvents2
    {
        //Summary:
        //WebBrowser asynchronously changes its status.
        //  [in] text  Text description of the new status.
        [DispId(102)] 
        void StatusTextChange([In] string text);

        // SUMMARY
        //
        // Fired when download progress is updated.
        //
        // PARAMETERS
        // [in] progress		Amount of total progress (-1 when finished)
        // [in] progressMax		Maximum progress value
        [DispId(108)]
        void ProgressChange([In] int progress, [In] int progressMax);

        // SUMMARY
        //
        // Fired when the enabled state of a command changes.
        //
        // PARAMETERS
        // [in] command		ID of command that changed
        // [in] enabled		TRUE if enabled; FALSE otherwise
        [DispId(105)]
        void CommandStateChange([In] long command, [In] bool enable);

        // SUMMARY
        //
        // Fired when control begins downloading a resource.
        [DispId(106)]
        void DownloadBegin();

        // SUMMARY
        //
        // Fired when control has finished downloading a resource.
        [DispId(104)]
        void DownloadComplete();

        // SUMMARY
        //
        // Fired when title at top of explorer window changes or is set initially
        //
        // PARAMETERS
        // [in] text		String containing title.
        [DispId(113)]
        void TitleChange([In] string text);

        // SUMMARY
        //
        // Fired when a property changes or is set initially
        //
        // PARAMETERS
        // [in] szProperty	description of the property that has changed.
        [DispId(112)]
        void PropertyChange([In] string szProperty);

        // SUMMARY
        //
        // A new navigation is occurring.
        //
        // PARAMETERS
        // [in] disp		OLE automation dispatch object
        // [in] URL			URL of destination window
        // [in] Flags		Zero or more of the following:
        //						navOpenInNewWindow, navNoHistory,
        //						navNoReadFromCache, or navNoWriteToCache
        // [in] TargetFrameName Name of target frame
        // [in] PostData	Data, if any, to POST to server
        // [in] Headers		Headers, if any, to POST server
        // [in,out] Cancel	VARIANT_TRUE to cancel the operation.
        [DispId(250)]
        void BeforeNavigate2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref Object URL, [In] ref Object flags,
            [In] ref Object targetFrameName, [In] ref Object postData,
            [In] ref Object headers, [In, Out] ref bool cancel);
        
        // SUMMARY
        //
        // The control is about to navigate to a new location in a new top
        // level window.
        //
        // PARAMETERS
        // [in,out] disp		OLE automation dispatch object.
        // [in,out]	Cancel		VARIANT_TRUE to cancel the operation.
        [DispId(251)]
        void NewWindow2([In, MarshalAs(UnmanagedType.IDispatch), Out] ref object pDisp, [In, Out] ref bool cancel);

        // SUMMARY
        //
        // The control has navigated to its current location.
        //
        // PARAMETERS
        // [in] disp		OLE automation dispatch object.
        // [in] URL			URL of new navigation destination.
        [DispId(252)]
        void NavigateComplete2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref Object URL);

        /// <summary>
        /// Fired when a document or frame finishes loading. pDisp identifies which frame, and this
        /// can fire more than once per page.
        /// </summary>
        [DispId(259)]
        void DocumentComplete([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref Object URL);

        // SUMMARY
        //
        // Control has quit SHDOCVW.DLL
        [DispId(253)]
        void OnQuit();

        // SUMMARY
        //
        // Fired when the control window is made visible or invisible.
        //
        // PARAMETERS
        // [in] visible			Requested visibility state (TRUE or FALSE)
        [DispId(254)]
        void OnVisible([In] bool visible);

        // [in] toolBar			Requested tool bar state (TRUE or FALSE)
        [DispId(255)]
        void OnToolBar([In] bool toolBar);

        // [in] menuBar			Requested menu bar state (TRUE or FALSE)
        [DispId(256)]
        void OnMenuBar([In] bool menuBar);

        // [in] statusBar		Requested status bar state (TRUE or FALSE)
        [DispId(257)]
        void OnStatusBar([In] bool statusBar);

        // [in] fullScreen		Requested full screen state (TRUE or FALSE)
        [DispId(258)]
        void OnFullScreen([In] bool fullScreen);

        // [in] theaterMode		Requested theater state (TRUE or FALSE)
        [DispId(260)]
        void OnTheaterMode([In] bool theaterMode);

        // [in] resizable		Requested resizable state (TRUE or FALSE)
        [DispId(262)]
        void WindowSetResizable([In] bool resizable);

        // [in] left			Requested left position in screen coordinates
        [DispId(264)]
        void WindowSetLeft([In] int left);

        // [in] top				Requested left position in screen coordinates
        [DispId(265)]
        void WindowSetTop([In] int top);

        // [in] width			Requested new width in screen coordinates
        [DispId(266)]
        void WindowSetWidth([In] int width);

        // [in] height			Requested new width in screen coordinates
        [DispId(267)]
        void WindowSetHeight([In] int height);

        // [in]			isChildWindow	TRUE if called for child window, FALSE if for window itself.
        // [in,out]		cancel			VARIANT_TRUE to cancel the close
        [DispId(263)]
        void WindowClosing([In] bool isChildWindow, [In, Out] ref bool cancel);

        // [in,out] cx					Width of client area
        // [in,out] cy					Height of client are
        [DispId(268)]
        void ClientToHostWindow([In, Out] ref long cx, [In, Out] ref long cy);

        // SUMMARY
        //
        // Fired to indicate the security level of the current web page contents.
        //
        // PARAMETERS
        // [out] pSecureLockIconLocation	Where the secure lock icon should be positioned.
        //										ZoneIcon_NeverShow = -1,
        //										ZoneIcon_RightSideOfStatusBar = 0,
        //										ZoneIcon_LeftSideOfStatusBar
        // [out] pSecureLockIcon			Type of lock icon to show depending on security level of page contents
        //										SecureLockIcon_Unsecure = 0,
        //										SecureLockIcon_Mixed,
        //										SecureLockIcon_Secure,
        //										SecureLockIcon_SecureUnknownBits,
        //										SecureLockIcon_SecureFortezza
        [DispId(269)]
        void SetSecureLockIcon([In] int secureLockIcon);

        // SUMMARY
        //
        // Fired to indicate the file download is about to occur.
        //
        // PARAMETERS
        // [in,out] Cancel	Set to VARIANT_TRUE to cancel the operation and cease the download.
        [DispId(270)]
        void FileDownload([In, Out] ref bool cancel);

        // SUMMARY
        //
        // A new navigation has failed.
        //
        // PARAMETERS
        // [in] pDisp               OLE automation dispatch object
        // [in] URL                 URL of destination of failed
        // [in] Frame               Frame in which the navigation was targeted
        // [in] StatusCode          Operating System error code resulting from the navigation error
        // [in,out] Cancel          VARIANT_TRUE to cancel the operation.
        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref Object URL, [In] ref Object frame,
            [In] ref Object statusCode, [In, Out] ref bool cancel);

        // SUMMARY
        //
        // Fired when a print template is instantiated.
        //
        // PARAMETERS
        // [in]	pDisp Pointer to the object before which to create the new template.
        [DispId(225)]
        void PrintTemplateInstantiation([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp);

        // SUMMARY
        //
        // Fired after the print template dialog box is closed, and
        // all OnPrintTemplateInstantiation calls have been made.  Used
        // to tell the primary browser to select the new Web page or
        // delete it, depending on whether the new template is required
        // for printing or not.
        //
        // PARAMETERS
        // [in]	pDisp Pointer to the object before which to create the new template.
        [DispId(226)]
        void PrintTemplateTeardown([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp);

        // SUMMARY
        // The page and/or total pages calculation is completed for
        // the current print job.
        //
        // PARAMETERS
        // [in]	pDisp			The browser object that represents the current printing template.
        // [in]	nPage			Current page number calculated based on the Web page layout.
        //							This is an estimate, and will not necessarily be the actual page
        //							number to be printed if the user chooses a page range.
        // [in]	fDone			Flag indicating if the calculated page number is a preliminary
        //							page count or is the final print job page count.
        [DispId(227)]
        void UpdatePageStatus([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref Object nPage, [In] ref Object fDone);


        // SUMMARY
        //
        // The Privacy Impacted state of the browser has changed.
        // Get the new state by accessing the BROWSER_PRIVACY_IMPACTED property.
        //
        // PARAMETERS
        // [in] bImpacted			True if the page is privacy impacted.
        [DispId(272)]
        void PrivacyImpactedStateChange([In] bool bImpacted);

        /// <summary>
        /// Like NewWindow2, but it also supplies the target URL, the referring URL and flags.
        /// Setting Cancel to true blocks the new window.
        /// </summary>
        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp,
                         [In, Out] ref bool Cancel,
                         [In] uint dwFlags,
                         [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext,
                         [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);

        // SUMMARY
        //
        // Fired to indicate the phishing filter status on the current web page contents.
        //
        // PARAMETERS
        // [in] PhishingFilterStatus	Specifies the filter status for the current document
        // 									PHISHINGFILTER_ON     - Site is being scanned for phishing
        // 									PHISHINGFILTER OFF    - Site is not being scanned for phishing
        [DispId(282)]
        void SetPhishingFilterStatus([In] int PhishingFilterStatus);

        // SUMMARY
        // Fired when trident's window state changes between normal, minimized, and maximized.
        //
        // PARAMETERS
        // [in] dwWindowStateFlags		Indicates the new window state
        // [in] dwValidFlagsMask		Specifies which bits in the accompanying dwWindowStateFlags value are valid
        //
        [DispId(283)]
        void WindowStateChanged([In] uint dwWindowStateFlags, [In] uint dwValidFlagsMask);

        // SUMMARY
        // Fired when a host should create a new window for processes (renderer and plugins) associated with Tabbed Browsing
        // PARAMETERS
        // [in] lCauseFlag	Specifies the reason why this process is created.
        // [in] pWB2		Address of the WebBrowser's IWebBrowser2 interface
        // [in]				IWebBrowser2 passed to NewProcess will always be inactive(ie the return value of get_Active on it will always be VARIENT_FALSE)
        //					The cause flag specifies what caused the new window and new process to be created.
        [DispId(284)]
        void NewProcess([In] int lCauseFlag, [In, MarshalAs(UnmanagedType.IDispatch)] object pWB2, [In, Out] ref bool Cancel);

        // SUMMARY
        //
        // Fired when a frame or plugin is created within the web page and the default third party channel has at any time an unsecured URL.
        // Fires up to once per URL in the frame and can fire multiple times per page (if the page has multiple iframes or plugins)
        //
        // PARAMETERS
        // [in] URL					URL of the document that violates the default third party channel policy
        // [in] dwCount				Keeps track of the number of times we have fired this event
        [DispId(285)]
        void ThirdPartyUrlBlocked([In, MarshalAs(UnmanagedType.Struct)] ref object URL, [In] uint dwCount);


        // SUMMARY
        //
        // Fired when a navigation is attempted within the context of XDomainRequest.
        //
        // PARAMETERS
        // [in] pDisp				Pointer to the object on which XDomainRequest was called.
        // [in] StartURL			The starting URL.
        // [in] RedirectURL			The redirected URL.
        // [in] frame				The frame in which to cancel the next request.
        // [in, out] statusCode		The error code that will be returned for the host request.
        [DispId(286)]
        void RedirectXDomainBlocked([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
              [In, MarshalAs(UnmanagedType.Struct)] ref object StartURL, [In, MarshalAs(UnmanagedType.Struct)] ref object RedirectURL,
              [In, MarshalAs(UnmanagedType.Struct)] ref object Frame, [In, MarshalAs(UnmanagedType.Struct)] ref object StatusCode);

        // SUMMARY
        //
        // Fired before any script on a page is executed.
        // This event provides an opportunity to register per-global hooks by calling
        // RegisterPerGlobalIndirectHook on the script site's IActiveScriptIndirect implementation.
        //
        // PARAMETERS
        // [in] pDispWindow			The IDispatch of the scriptable window object
        [DispId(290)]
        void BeforeScriptExecute([In, MarshalAs(UnmanagedType.IDispatch)] object pDispWindow);

        // SUMMARY
        //
        // Fired when a Web Worker is started by an IE Document.
        //
        // PARAMETERS
        // [in] dwWorkerId			A value that uniquely identifies the Worker using it's memory location
        // [in] bstrWorkerLabel		A string that provides a useful text description of the Worker 
        [DispId(288)]
        void WebWorkerStarted([In] uint dwUniqueID, [In, MarshalAs(UnmanagedType.BStr)] string bstrWorkerLabel);

        // SUMMARY
        //
        // Fired when a Web Worker is finished
        //
        // PARAMETERS
        // [in] dwWorkerId			A value that uniquely identifies the Worker using it's memory location
        [DispId(289)]
        void WebWorkerFinsihed([In] uint dwUniqueID);
    }
}
