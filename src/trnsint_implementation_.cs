using System;

public class CountedNamespaceAttribute : Attribute
{
    public string Namespace;
    public int count;
    public CountedNamespaceAttribute(int com, string filename)
        : base()
    {
        count = com;
        Namespace = filename;
    }
}
