// Stand-in for Microsoft.Web.Administration (IIS management), which no package registry here
// serves. It holds only the members this product calls. The sites, their state and bindings live
// in an XML file laid out like IIS's applicationHost.config; the environment variable
// IIS_CONFIG_FILE names it (default: applicationHost.xml in the working directory).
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
        }

        internal static string ConfigFile
        {
            get { return Environment.GetEnvironmentVariable("IIS_CONFIG_FILE") ?? "applicationHost.xml"; }
        }

        public SiteCollection Sites { get; private set; }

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
        readonly Func<XElement, T> wrap;

        internal ElementCollection(XElement parent, string tag, Func<XElement, T> wrap)
        {
            Parent = parent;
            this.tag = tag;
            this.wrap = wrap;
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
        internal SiteCollection(XElement sites) : base(sites, "site", e => new Site(e))
        {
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
            get { return (ObjectState)Enum.Parse(typeof(ObjectState), (string)Element.Attribute("state") ?? "Started"); }
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(ServerManager.Child(Element, "bindings")); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public sealed class BindingCollection : ElementCollection<Binding>
    {
        internal BindingCollection(XElement bindings) : base(bindings, "binding", e => new Binding(e))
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
}
