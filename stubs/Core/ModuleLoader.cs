// Stands in for the host application's core library, which can't be had here.
using System;
using System.IO;
using System.Reflection;

namespace Intel.Unite.Windows.Core.Module.Common
{
    public class ModuleLoader
    {
        private readonly string _id;
        private readonly string _modulePath;

        public ModuleLoader(string id, string modulePath)
        {
            _id = id;
            _modulePath = modulePath;
        }

        /// <summary>
        /// Loads the module by its assembly name, so that the process's resolver finds it, and
        /// creates each of its public non-abstract classes.
        /// </summary>
        public void StartPluginLoader()
        {
            Assembly module = Assembly.Load(Path.GetFileNameWithoutExtension(_modulePath));
            foreach (Type type in module.GetExportedTypes())
            {
                if (type.IsClass && !type.IsAbstract)
                {
                    Activator.CreateInstance(type);
                    Console.WriteLine("Module {0}: created {1}", _id, type.FullName);
                }
            }
        }
    }
}
