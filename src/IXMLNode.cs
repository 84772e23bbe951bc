using System.Collections.Generic;

/// <summary>
/// A node of the tree XMLParserIf builds: an XMLElement (value is the tag name) or an XMLText.
/// </summary>
public interface IXMLNode
{
    string value { get; set; }
    XMLNodeType type { get; }
    IXMLNode Parent { get; }
    List<IXMLNode> Children { get; set; }
    List<XMLAttribute> Attributes { get; set; }
}
