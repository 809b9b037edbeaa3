using System.Collections.Generic;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Represents a dialog to select the documents (and - to implement Save As
  /// type capabilities - its new location) when multiple documents are about
  /// to be saved.
  /// </summary>
  public interface ISaveDocumentDialog
  {
    #region Methods

    /// <summary>
    /// The result tells whether the user confirmed or cancelled the save.
    /// </summary>
    DialogResult ShowSaveDocumentDialog(IList<Documents.SaveDocumentInfo> saveInfo, SaveDocumentDialogOptions options);

    #endregion
  }
}
