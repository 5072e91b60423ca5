// Stand-in for OrbCreation's SimpleXmlImporter and its Hashtable extensions, over System.Xml: an XML text
// becomes a Hashtable tree. An element whose child elements all repeat one tag becomes an ArrayList of them
// (the parent's attributes are dropped); other elements become tables keyed by child tag and attribute name;
// text-only elements and attributes become trimmed strings, and empty ones are left out.
using System.Collections;
using System.Linq;
using System.Xml;

namespace OrbCreationExtensions
{
    public static class SimpleXmlImporter
    {
        public static Hashtable Import(string xmlString, bool lowerCaseTags)
        {
            var document = new XmlDocument();
            document.LoadXml(xmlString);
            var root = new Hashtable();
            Add(root, document.DocumentElement, lowerCaseTags);
            return root;
        }

        static void Add(Hashtable table, XmlNode node, bool lowerCase)
        {
            object value = ToNode((XmlElement)node, lowerCase);
            if (value != null) table[lowerCase ? node.Name.ToLowerInvariant() : node.Name] = value;
        }

        static object ToNode(XmlElement element, bool lowerCase)
        {
            var children = element.ChildNodes.OfType<XmlElement>().ToList();
            if (children.Count == 0 && element.Attributes.Count == 0) return Clean(element.InnerText);
            if (children.Count > 1 && children.All(c => c.Name == children[0].Name))
            {
                var list = new ArrayList();
                foreach (var child in children)
                {
                    object value = ToNode(child, lowerCase);
                    if (value != null) list.Add(value);
                }
                return list;
            }
            var table = new Hashtable();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                string text = Clean(attribute.Value);
                if (text != null) table[lowerCase ? attribute.Name.ToLowerInvariant() : attribute.Name] = text;
            }
            foreach (var child in children) Add(table, child, lowerCase);
            return table;
        }

        static string Clean(string text)
        {
            text = text.Trim();
            return text.Length == 0 ? null : text;
        }
    }

    public static class HashtableExtensions
    {
        public static object GetNodeAtPath(this Hashtable table, string[] path)
        {
            object node = table;
            foreach (string key in path)
            {
                var current = node as Hashtable;
                if (current == null) return null;
                node = current[key];
            }
            return node;
        }

        public static object GetValue(this Hashtable table, object key)
        {
            return table[key];
        }
    }
}
