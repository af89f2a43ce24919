/*
 * Attribute storing a namespace name and an integer count, both set by its constructor.
 */
using System;

public class CountedNamespaceAttribute : Attribute
{
    public string Namespace;
    public int count;
    public CountedNamespaceAttribute(int count, string name)
        : base()
    {
        this.count = count;
        Namespace = name;
    }
}
