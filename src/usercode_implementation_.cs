using System;
using PicLibrary;

namespace usercode_implementation______
{
    [UserCodeStub]
    public class usercode_implementation______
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
