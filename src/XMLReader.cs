using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct XMLAttribute
{
    /// <summary>
    /// Marker that starts a trailing comment in an attribute value; the value is cut where it
    /// begins.
    /// </summary>
    const string m_ConstCOMMENTS = "//*";

    public string name;
    public string value;

    /// <summary>
    /// value must not be null, because RemoveComments calls IndexOf on it.
    /// </summary>
    public XMLAttribute(string name, string value)
    {
        this.name = name;
        // A struct constructor must assign every field before it can call an instance method such
        // as RemoveComments.
        this.value = string.Empty;
        this.value = RemoveComments(value);
    }

    public XMLAttribute(string name)
    {
        this.name = name;
        this.value = string.Empty;
    }

    public override string ToString()
    {
        return this.value;
    }

    string RemoveComments(string InString)
    {
        int Index = InString.IndexOf(m_ConstCOMMENTS);
        if (Index > -1)
        {
            InString = InString.Remove(Index);
        }

        return InString;
    }
}

//XMLAttribute

[Serializable]
public class XMLText : IXMLNode
{
    protected string valueString;
    protected IXMLNode parentNode;

    public XMLText(string text, IXMLNode parent)
    {
        valueString = text;
        parentNode = parent;
        if (parent != null)
            parent.Children.Add(this);
    }
    #region IXMLNode Members

    public string value
    {
        get
        {
            return valueString;
        }
        set
        {
            valueString = value;
        }
    }

    public XMLNodeType type
    {
        get { return XMLNodeType.Text; }
    }

    public IXMLNode Parent
    {
        get { return parentNode; }
    }

    public List<IXMLNode> Children
    {
        // Returns a fresh empty list on each get and ignores sets, so a node created with an
        // XMLText as parent is not recorded under it.
        get { return new List<IXMLNode>(); }
        set { }
    }

    public List<XMLAttribute> Attributes
    {
        get { return new List<XMLAttribute>(); }
        set { }
    }

    #endregion

    public override string ToString()
    {
        return valueString;
    }
}

//XMLText

[Serializable]
public class XMLElement : IXMLNode
{
    protected string valueString;
    protected IXMLNode parentNode;
    protected List<IXMLNode> childList;
    protected List<XMLAttribute> attributeList;

    public XMLElement(string name, IXMLNode parent, List<IXMLNode> children, List<XMLAttribute> attributes)
    {
        valueString = name;
        parentNode = parent;
        // Stores the caller's list itself, not a copy, so changes made through either reference
        // affect this element's children.
        childList = children;
        attributeList = attributes;
        if (parent != null)
            parent.Children.Add(this);
    }

    public XMLElement(string name, IXMLNode parent, List<IXMLNode> children)
    {
        valueString = name;
        parentNode = parent;
        childList = children;
        attributeList = new List<XMLAttribute>();
        if (parent != null)
            parent.Children.Add(this);
    }

    public XMLElement(string name, IXMLNode parent)
    {
        valueString = name;
        parentNode = parent;
        childList = new List<IXMLNode>();
        attributeList = new List<XMLAttribute>();
        if (parent != null)
            parent.Children.Add(this);
    }

    #region IXMLNode Members

    public string value
    {
        get
        {
            return valueString;
        }
        set
        {
            valueString = value;
        }
    }

    public XMLNodeType type
    {
        get { return XMLNodeType.Element; }
    }

    public IXMLNode Parent
    {
        get { return parentNode; }
    }

    public List<IXMLNode> Children
    {
        get { return childList; }
        set { childList = value; }
    }

    public List<XMLAttribute> Attributes
    {
        get { return attributeList; }
        set { attributeList = value; }
    }

    #endregion
}
