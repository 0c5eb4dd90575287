/*
 * Sets up and runs a module host process. The static constructor hooks assembly resolution before
 * Main runs. Main records the directory of the second argument. PluginRunner prints the arguments,
 * starts a ModuleLoader with the first two, then keeps the process alive. The resolver loads two
 * named assemblies from the folder above the executable and all others from the recorded module
 * directory.
 */
using System;
using System.IO;
using System.Reflection;

namespace Intel.Unite.Module.Process
{
    internal class PluginRunner
    {
        private static Windows.Core.Module.Common.ModuleLoader _loader;
        public void Run(string[] args)
        {
            foreach (var a in args)
            {
                Console.WriteLine(a);
            }
            // Needs at least two arguments; with fewer, indexing throws IndexOutOfRangeException.
            _loader = new Windows.Core.Module.Common.ModuleLoader(args[0], args[1]);
            _loader.StartPluginLoader();
            // Spins forever so the process stays alive after the loader starts; Run never returns.
            while (true)
            {
            }
        }
    }

    internal static class Program
    {
        private const string WindowsCoreAssembly = "Intel.Unite.Windows.Core";
        private const string CommonAssembly = "Intel.Unite.Common";
        private static string _modulePath;
        private static PluginRunner _runner;

        /// <summary>
        /// Runs before Main, so the resolver is registered before Run first needs ModuleLoader's
        /// assembly.
        /// </summary>
        static Program()
        {
            Initialize();
        }

        [STAThread]
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        private static void Main(string[] args)
        {
            _runner = new PluginRunner();
            if (args.Length > 1)
            {
                // With one or no argument _modulePath stays null, and the fallback path in
                // OnAssemblyResolve becomes "\Name.dll".
                _modulePath = Path.GetDirectoryName(args[1]);
            }

            _runner.Run(args);
        }

        private static void Initialize()
        {
            Console.WriteLine("Initialize...");
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName name = new AssemblyName(args.Name);

            Console.WriteLine("OnAssemblyResolve name: {0}", name.Name);

            string fileName = string.Empty;

            string appDomainPath =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Console.WriteLine("OnAssemblyResolve assembly dir: {0}", appDomainPath);

            if (string.CompareOrdinal(name.Name, WindowsCoreAssembly) == 0)
            {
                Console.WriteLine("Windows core");
                // If the executable sits in folder X, this yields
                // X\..\Intel.Unite.Windows.Core.dll, which is the parent folder.
                fileName = $"{appDomainPath}\\..\\{WindowsCoreAssembly}.dll";
            }
            else if (string.CompareOrdinal(name.Name, CommonAssembly) == 0)
            {
                fileName = $"{appDomainPath}\\..\\{CommonAssembly}.dll";
            }

            if (string.IsNullOrEmpty(fileName))
            {
                fileName = $"{_modulePath}\\{name.Name}.dll";
            }

            if (!File.Exists(fileName))
            {
                // Returning null lets the runtime report its usual load failure.
                return null;
            }

            Console.WriteLine("File name to load: {0}", fileName);

            return Assembly.LoadFile(fileName);
        }
    }
}
