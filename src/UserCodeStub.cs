/*
 * Holds an empty DoNothing method on a class tagged with a data-free marker attribute.
 */
using System;
using PicLibrary;

namespace UserCodeStub
{
    [UserCodeStub]
    public class UserCodeStub
    {
        public static void DoNothing()
        {
        }
    }

    public class UserCodeStubAttribute : Attribute
    {
        public UserCodeStubAttribute()
        {
        }
    }
}
