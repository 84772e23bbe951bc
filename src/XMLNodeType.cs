/// <summary>
/// Kind of an XML node: plain text or an element.
/// </summary>
public enum XMLNodeType
{
    Text,
    Element
}
