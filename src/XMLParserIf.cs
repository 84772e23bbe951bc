/*
 * Turns XML text into a node tree and answers attribute look-ups on it. Parse walks the regex
 * matches in order, adds the text between matches as text nodes under the current element, steps
 * into each start tag that isn't self-closing and climbs to the parent at each end tag.
 * GetAttributeSTRING and GetAttributeINT search the tree left by the last Parse.
 */
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// Reads XML text into a tree of XMLElement and XMLText nodes (XMLReader.cs) and answers attribute
/// queries on it. XMLAttribute cuts a "//*" comment off each attribute value.
/// </summary>
public class XMLParserIf
{
    /// <summary>
    /// Alternatives are tried in this order: comment, CDATA (content captured), a tag starting with
    /// &lt;? or &lt;! (skipped), end tag, then start tag with its name, attribute run and an
    /// optional trailing slash. Singleline lets comments and CDATA span lines.
    /// </summary>
    static readonly Regex regexNode = new Regex(@"<!--.*?-->|<!\[CDATA\[(?<cdata>.*?)\]\]>|<[?!][^>]*>|(?<end></)[^>]*>|<(?<name>[^\s/>]+)(?<attr>(?:\s+[^\s=/>]+\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+))*)\s*(?<empty>/?)>", RegexOptions.Singleline);
    /// <summary>
    /// A value may be double-quoted, single-quoted or bare up to whitespace or &gt;.
    /// </summary>
    static readonly Regex regexAttribute = new Regex(@"(?<name>[^\s=/>]+)\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s>]+))");

    /// <summary>
    /// Holds the top-level nodes of the text last parsed.
    /// </summary>
    protected XMLElement rootNode = new XMLElement(string.Empty, null);

    public void Parse(string inXML)
    {
        rootNode = new XMLElement(string.Empty, null);
        IXMLNode current = rootNode;
        int pos = 0;

        foreach (Match aMatch in regexNode.Matches(inXML))
        {
            AddText(inXML.Substring(pos, aMatch.Index - pos), current);
            pos = aMatch.Index + aMatch.Length;

            if (aMatch.Groups["cdata"].Success)
            {
                new XMLText(aMatch.Groups["cdata"].Value, current);
            }
            else if (aMatch.Groups["end"].Success)
            {
                // End-tag names are not checked, so any end tag closes the current element; at the
                // top level the root has no parent and stays current.
                current = current.Parent ?? rootNode;
            }
            else if (aMatch.Groups["name"].Success)
            {
                XMLElement element = new XMLElement(aMatch.Groups["name"].Value, current);
                // For example, <a x="1" y='&amp;'> gives attributes x=1 and y=&.
                foreach (Match aAttribute in regexAttribute.Matches(aMatch.Groups["attr"].Value))
                {
                    element.Attributes.Add(new XMLAttribute(aAttribute.Groups["name"].Value, WebUtility.HtmlDecode(aAttribute.Groups["value"].Value)));
                }
                // A self-closing tag such as <b/> takes no children, so current stays where it is.
                if (aMatch.Groups["empty"].Value.Length == 0)
                {
                    current = element;
                }
            }
        }

        AddText(inXML.Substring(pos), current);
    }

    /// <summary>
    /// The attribute of the first element of that name, trimmed; "" when either is missing.
    /// </summary>
    public string GetAttributeSTRING(string inElement, string inAttribute)
    {
        IXMLNode element = FindElement(rootNode, inElement);
        if (element != null)
        {
            foreach (XMLAttribute aAttribute in element.Attributes)
            {
                if (aAttribute.name == inAttribute)
                {
                    return aAttribute.value.Trim();
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// 0 when the attribute is missing or not a number.
    /// </summary>
    public int GetAttributeINT(string inElement, string inAttribute)
    {
        int ret;
        return int.TryParse(GetAttributeSTRING(inElement, inAttribute), out ret) ? ret : 0;
    }

    static IXMLNode FindElement(IXMLNode inNode, string inName)
    {
        foreach (IXMLNode aChild in inNode.Children)
        {
            if (aChild.type != XMLNodeType.Element)
            {
                continue;
            }

            // Depth-first: a matching child wins over its own descendants and over later siblings.
            IXMLNode found = aChild.value == inName ? aChild : FindElement(aChild, inName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    static void AddText(string inText, IXMLNode inParent)
    {
        // Whitespace-only runs between tags are dropped; other text is trimmed, then
        // entity-decoded.
        if (inText.Trim().Length > 0)
        {
            new XMLText(WebUtility.HtmlDecode(inText.Trim()), inParent);
        }
    }
}
