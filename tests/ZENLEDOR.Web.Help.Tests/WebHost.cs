using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace ZENLEDOR.Web.Help.Tests
{
    /// <summary>
    /// Marks the test run as a hosted ASP.NET application rooted at the test folder, as Mono's
    /// host does, so that the web.config beside the tests is the site's configuration and "~/"
    /// paths resolve.
    /// </summary>
    static class WebHost
    {
        [ModuleInitializer]
        internal static void Init()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        }
    }
}
