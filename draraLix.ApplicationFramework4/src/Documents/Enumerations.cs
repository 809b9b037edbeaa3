/*
 * Document type capabilities combine as flags, e.g. CanOpen | CanSave = 0x06; the title format
 * picks a file-name form.
 */
using System;

namespace draraLix.ApplicationFramework4.Documents
{
  [Flags]
  public enum DocumentTypeCapabilities
  {
    #region Public Constants

    None = 0x00,

    CanCreate = 0x01,

    CanOpen = 0x02,

    CanSave = 0x04

    #endregion
  }

  public enum DocumentTitleFormat
  {
    FileNameWithoutExtension,
    FileName
  }
}
