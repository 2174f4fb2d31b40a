/*
 * Stand-in for Spring.NET's context registry, which no package registry serves for this use. It
 * holds only what ObjectUtil.GetObjectById calls. The context reads the object definitions
 * <object id="..." type="Namespace.Type, Assembly"/> inside an <objects> element of the
 * application's config file, creates each object the first time it is asked for and returns that
 * same instance after. An id with no definition throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private static readonly object locker = new object();
        private static ObjectContext context;

        public static ObjectContext GetContext()
        {
            lock (locker)
            {
                if (context == null)
                {
                    context = new ObjectContext(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                }
                return context;
            }
        }
    }

    public class ObjectContext
    {
        private readonly Dictionary<string, string> definitions = new Dictionary<string, string>();
        private readonly Dictionary<string, object> instances = new Dictionary<string, object>();

        internal ObjectContext(string configFile)
        {
            if (string.IsNullOrEmpty(configFile) || !File.Exists(configFile))
            {
                return;
            }
            var objects = XDocument.Load(configFile).Descendants().Where(o => o.Name.LocalName == "objects");
            foreach (var definition in objects.Elements().Where(o => o.Name.LocalName == "object"))
            {
                var id = (string)definition.Attribute("id");
                if (id != null)
                {
                    definitions[id] = (string)definition.Attribute("type");
                }
            }
        }

        public object GetObject(string name)
        {
            lock (instances)
            {
                object instance;
                if (instances.TryGetValue(name, out instance))
                {
                    return instance;
                }
                string typeName;
                if (name == null || !definitions.TryGetValue(name, out typeName))
                {
                    throw new ArgumentException(string.Format("No object named '{0}' is defined.", name));
                }
                instance = Activator.CreateInstance(Type.GetType(typeName, true));
                instances[name] = instance;
                return instance;
            }
        }
    }
}
