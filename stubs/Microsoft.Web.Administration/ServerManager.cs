// Stand-in for Microsoft.Web.Administration (IIS management), which no package registry here
// serves. It holds only the members this product calls. The sites, their state, bindings and
// applications, the application pools and the configuration sections live in an XML file laid out
// like IIS's applicationHost.config; the environment variable IIS_CONFIG_FILE names it (default:
// applicationHost.xml in the working directory). Changes reach the file on CommitChanges, except
// Site.Start, which acts at once as it does on a running IIS.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState { Started, Stopped }

    public sealed class ServerManager : IDisposable
    {
        readonly XDocument document;

        public ServerManager()
        {
            document = File.Exists(ConfigFile) ? XDocument.Load(ConfigFile) : new XDocument(new XElement("configuration"));
            Sites = new SiteCollection(Child(document.Root, "system.applicationHost/sites"));
            ApplicationPools = new ApplicationPoolCollection(Child(document.Root, "system.applicationHost/applicationPools"));
        }

        internal static string ConfigFile
        {
            get { return Environment.GetEnvironmentVariable("IIS_CONFIG_FILE") ?? "applicationHost.xml"; }
        }

        public SiteCollection Sites { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public void CommitChanges()
        {
            document.Save(ConfigFile);
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.Root);
        }

        public void Dispose()
        {
        }

        // Returns the element at the slash-separated path below parent, adding what is missing.
        internal static XElement Child(XElement parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                XElement child = parent.Element(name);
                if (child == null)
                    parent.Add(child = new XElement(name));
                parent = child;
            }
            return parent;
        }
    }

    public abstract class ConfigurationElement
    {
        internal readonly XElement Element;

        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }
    }

    public abstract class ElementCollection<T> : IEnumerable<T> where T : ConfigurationElement
    {
        internal readonly XElement Parent;
        readonly string tag;
        readonly string key;
        readonly Func<XElement, T> wrap;

        internal ElementCollection(XElement parent, string tag, string key, Func<XElement, T> wrap)
        {
            Parent = parent;
            this.tag = tag;
            this.key = key;
            this.wrap = wrap;
        }

        // The element whose key (a name or a path) is given, or null.
        public T this[string keyValue]
        {
            get { return this.FirstOrDefault(e => (string)e.Element.Attribute(key) == keyValue); }
        }

        public void Remove(T element)
        {
            element.Element.Remove();
        }

        internal T Add(XElement element)
        {
            Parent.Add(element);
            return wrap(element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Parent.Elements(tag).Select(wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class SiteCollection : ElementCollection<Site>
    {
        internal SiteCollection(XElement sites) : base(sites, "site", "name", e => new Site(e))
        {
        }

        // A site whose root application serves physicalPath, with one binding.
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            Site site = Add(new XElement("site", new XAttribute("name", name), new XAttribute("state", "Started"),
                new XElement("bindings", new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation)))));
            site.Applications.Add("/", physicalPath);
            return site;
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element)
        {
        }

        public string Name
        {
            get { return (string)Element.Attribute("name"); }
        }

        // A site without a stored state counts as started, as IIS starts its sites by default.
        public ObjectState State
        {
            // The library's Site.State reports the running server's state; here it only reads the
            // stored attribute.
            get { return (ObjectState)Enum.Parse(typeof(ObjectState), (string)Element.Attribute("state") ?? "Started"); }
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(ServerManager.Child(Element, "bindings")); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }

        // Starts the site at once: its state reaches the file without CommitChanges.
        public ObjectState Start()
        {
            // The library's Start asks the running IIS to start the site. Here it only sets the
            // state attribute, both in this document and in the file, through a second
            // ServerManager that reloads, changes and saves the file. Other edits still pending in
            // this document are not written by that save.
            Element.SetAttributeValue("state", ObjectState.Started);
            using (var serverManager = new ServerManager())
            {
                Site stored = serverManager.Sites[Name];
                if (stored != null)
                {
                    stored.Element.SetAttributeValue("state", ObjectState.Started);
                    serverManager.CommitChanges();
                }
            }
            return State;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public sealed class BindingCollection : ElementCollection<Binding>
    {
        internal BindingCollection(XElement bindings) : base(bindings, "binding", "bindingInformation", e => new Binding(e))
        {
        }
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XElement element) : base(element)
        {
        }

        public string Protocol
        {
            get { return (string)Element.Attribute("protocol"); }
        }

        // "address:port:host", e.g. "*:8080:" or "127.0.0.1:80:localhost".
        public string BindingInformation
        {
            get { return (string)Element.Attribute("bindingInformation"); }
        }

        // Null when the binding information is not of the "address:port:host" form.
        public IPEndPoint EndPoint
        {
            get
            {
                string information = BindingInformation ?? string.Empty;
                int hostColon = information.LastIndexOf(':');
                int portColon = hostColon > 0 ? information.LastIndexOf(':', hostColon - 1) : -1;
                int port;
                IPAddress address = IPAddress.Any;
                string addressText = portColon < 0 ? null : information.Substring(0, portColon).Trim('[', ']');
                if (addressText == null || !int.TryParse(information.Substring(portColon + 1, hostColon - portColon - 1), out port)
                    || (addressText != "*" && addressText != string.Empty && !IPAddress.TryParse(addressText, out address)))
                    return null;
                return new IPEndPoint(address, port);
            }
        }
    }

    public sealed class ApplicationCollection : ElementCollection<SiteApplication>
    {
        internal ApplicationCollection(XElement site) : base(site, "application", "path", e => new SiteApplication(e))
        {
        }

        // An application at path whose root virtual directory is physicalPath.
        public SiteApplication Add(string path, string physicalPath)
        {
            return Add(new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath))));
        }
    }

    // Not named Application, which would clash with Windows Forms' Application in IISConfigurationWindows.
    public sealed class SiteApplication : ConfigurationElement
    {
        internal SiteApplication(XElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            get { return (string)Element.Attribute("applicationPool"); }
            set { Element.SetAttributeValue("applicationPool", value); }
        }
    }

    public sealed class ApplicationPoolCollection : ElementCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement pools) : base(pools, "add", "name", e => new ApplicationPool(e))
        {
        }

        public ApplicationPool Add(string name)
        {
            return Add(new XElement("add", new XAttribute("name", name)));
        }
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        public string ManagedRuntimeVersion
        {
            get { return (string)Element.Attribute("managedRuntimeVersion"); }
            set { Element.SetAttributeValue("managedRuntimeVersion", value); }
        }
    }

    public sealed class Configuration
    {
        readonly XElement root;

        internal Configuration(XElement root)
        {
            this.root = root;
        }

        // The section at sectionPath (e.g. "system.webServer/directoryBrowse") inside
        // <location path="locationPath">, added when missing.
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XElement location = root.Elements("location").FirstOrDefault(e => (string)e.Attribute("path") == locationPath);
            if (location == null)
                root.Add(location = new XElement("location", new XAttribute("path", locationPath)));
            return new ConfigurationSection(ServerManager.Child(location, sectionPath));
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element) : base(element)
        {
        }

        public object this[string attributeName]
        {
            // The getter always gives the attribute's text, or null, unlike the library, which
            // gives a value of the attribute's schema type, such as a bool for "enabled".
            get { return (string)Element.Attribute(attributeName); }
            set { Element.SetAttributeValue(attributeName, value); }
        }
    }
}
