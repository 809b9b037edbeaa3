/*
 * Declares a configuration page: it is activated and deactivated, may nest child pages, creates
 * its own window, and applies or cancels its edits, while ShouldDisplay says whether to show it.
 */
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Face;

namespace draraLix.ApplicationFramework4.Configuration
{
  #region IConfigurationPage Interface

  public interface IConfigurationPage
  {
    #region Operations
    
    void Activate();

    void Deactivate();

    #endregion

    #region Properties

    string Title { get; }

    IList<IConfigurationPage /*!*/ > Children { get; }

    bool HasChildren { get; }

    #endregion

        #region Public

        void Apply();
    void Cancel();
        IWindow/*!*/ CreateWindow();
    bool ShouldDisplay { get; }

    #endregion


  }
    #endregion
  }
