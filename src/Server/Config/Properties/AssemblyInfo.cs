using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Server.Config")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Server.Config.Tests")]
