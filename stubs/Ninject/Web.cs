// Replacement for Ninject.Web.Common and WebActivatorEx (not served here): not those libraries themselves.
// The host runs WebActivatorEx's ActivationManager before the application starts (System.Web's own
// PreApplicationStartMethod); it calls the PreApplicationStartMethods that the site's assemblies name, and
// their ApplicationShutdownMethods when the application's domain unloads.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using Ninject;
using Ninject.Web.Common;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace Ninject.Web.Common
{
    /// <summary>Holds the application's one kernel.</summary>
    public class Bootstrapper
    {
        private static IKernel kernel;

        public IKernel Kernel => kernel;

        public void Initialize(Func<IKernel> createKernel)
        {
            kernel = createKernel();
        }

        public void ShutDown()
        {
            kernel?.Dispose();
            kernel = null;
        }
    }

    /// <summary>Initialises, for each application instance, the IHttpModules bound in the kernel.</summary>
    public class NinjectHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            foreach (IHttpModule module in new Bootstrapper().Kernel.GetAll<IHttpModule>())
                module.Init(application);
        }

        public void Dispose() { }
    }

    /// <summary>Request-scoped objects are not kept by this kernel, so there is nothing to release.</summary>
    public class OnePerRequestHttpModule : IHttpModule
    {
        public void Init(HttpApplication application) { }
        public void Dispose() { }
    }

    public class HttpApplicationInitializationHttpModule : IHttpModule
    {
        public void Init(HttpApplication application) { }
        public void Dispose() { }
    }
}

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }
        public string MethodName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ApplicationShutdownMethodAttribute : PreApplicationStartMethodAttribute
    {
        public ApplicationShutdownMethodAttribute(Type type, string methodName) : base(type, methodName) { }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
            foreach (var start in assemblies.SelectMany(a => a.GetCustomAttributes<PreApplicationStartMethodAttribute>()))
                if (!(start is ApplicationShutdownMethodAttribute))
                    Invoke(start);
            AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
            {
                foreach (var stop in assemblies.SelectMany(a => a.GetCustomAttributes<ApplicationShutdownMethodAttribute>()))
                    Invoke(stop);
            };
        }

        private static void Invoke(PreApplicationStartMethodAttribute attribute)
        {
            attribute.Type.GetMethod(attribute.MethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }
    }
}
