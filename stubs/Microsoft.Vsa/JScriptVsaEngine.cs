// Stand-in for Microsoft.JScript.Vsa (the JScript .NET engine, which no longer exists and has no
// compiler on this platform): Compile reports that through the site and compiles nothing.
namespace Microsoft.JScript.Vsa
{
    using System.Reflection;
    using Microsoft.Vsa;

    public class VsaEngine : VsaEngineBase
    {
        protected override Assembly Build()
        {
            Site.OnCompilerError(new VsaError(0, 0, "", "JScript .NET has no compiler on this platform"));
            return null;
        }
    }
}
