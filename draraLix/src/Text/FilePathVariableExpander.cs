using System;
using System.IO;

namespace draraLix.Text
{
  public class FilePathVariableExpander : BaseVariableExpander
  {
    /// <summary>
    /// Returns path with expanded variables.
    /// </summary>
    /// <returns>Path with expanded variables.</returns>
    public string Expand()
    {
      return ExpandCore();
    }

    protected override string ExpandVariableCore(VariableChars chars, string name)
    {
      // "${folder.X}" maps X to Environment.SpecialFolder, ignoring case; e.g.
      // ${folder.ApplicationData}.
      if (name.StartsWith("folder.", StringComparison.Ordinal))
      {
        Environment.SpecialFolder specialFolder;
        // 7 is the length of "folder.".
        string folderName = name.Substring(7);
        // DoNotVerify returns the path even when the folder does not exist. An unknown folder name
        // falls back to an environment variable with the full name.
        if (Enum.TryParse(folderName, true, out specialFolder))
          return Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
      }
      return base.ExpandVariableCore(chars, name);
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="FilePathVariableExpander"/> class.
    /// </summary>
    /// <param name="s">The string containing file path with variables.</param>
    public FilePathVariableExpander(string s) : base(s) { }

  }
}
