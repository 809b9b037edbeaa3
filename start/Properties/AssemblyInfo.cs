using System.Reflection;

// The framework names the application (title, settings folders) after the product, and its
// version after the major version number.
[assembly: AssemblyTitle("BioWes Project Manager")]
[assembly: AssemblyProduct("BioWes Project Manager")]
[assembly: AssemblyVersion("1.0.0.0")]
