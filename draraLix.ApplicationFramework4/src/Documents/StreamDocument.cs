using System;
using System.IO;

namespace draraLix.ApplicationFramework4.Documents
{
  public class StreamDocument :
    Document,
    IDisposable
  {
    /// <summary>
    /// Gets the stream being saved or loaded
    /// </summary>
    public Stream Stream { get; private set; }

    /// <summary>
    /// Gets whether the document owns the stream
    /// </summary>
    public bool Owner { get; private set; }

    public StreamDocument(Stream stream, bool owner = true)
    {
      Stream = stream;
      Owner = owner;
    }

    /// <summary>
    /// Disposes the stream only when this document owns it; clearing Stream makes repeated calls
    /// harmless.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing && Owner && Stream != null)
      {
        Stream.Dispose();
        Stream = null;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
