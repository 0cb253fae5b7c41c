/*
 * Stand-in for the maker's utility library, which no registry serves: XML serialization and
 * flattening of an XML document into a dictionary.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Telbeto.Utility.Xml;

/// <summary>
/// Serializes objects to XML.
/// </summary>
public static class XmlSerialize
{
    /// <summary>
    /// XML of <paramref name="obj"/>, serialized as its runtime type.
    /// </summary>
    public static string Serialize(object obj)
    {
        using var writer = new StringWriter();
        new XmlSerializer(obj.GetType()).Serialize(writer, obj);
        return writer.ToString();
    }
}

/// <summary>
/// Flattens XML into a dictionary.
/// </summary>
public static class Xml2Dictionary
{
    /// <summary>
    /// Text of each leaf element, keyed by its path below the root joined with '.'.
    /// </summary>
    public static Dictionary<string, string> Convert(string xml)
    {
        var root = XDocument.Parse(xml).Root!;
        var result = new Dictionary<string, string>();
        foreach (var leaf in root.Descendants().Where(e => !e.HasElements))
        {
            var path = leaf.AncestorsAndSelf().TakeWhile(e => e != root).Reverse().Select(e => e.Name.LocalName);
            result[string.Join('.', path)] = leaf.Value;
        }
        return result;
    }
}
