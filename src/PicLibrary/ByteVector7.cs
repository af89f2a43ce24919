/*
 * Holds exactly seven bytes in a public array that callers can read and write directly or through
 * the internal indexer. Clone and the equality operators each walk all seven positions.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
#endregion
namespace PicLibrary
{
public sealed partial class ByteVector7 : IEnumerable<byte>
{
    public byte[] NullBasedArray;
    public ByteVector7() => NullBasedArray = new byte[7];
    public ByteVector7 Clone()
    {
        var bset=new ByteVector7();
        // The copy goes into the new instance's own array, so later writes to either instance
        // leave the other unchanged.
        Array.Copy(NullBasedArray, bset.NullBasedArray, 7);
        return bset;
    }
    [System.Runtime.CompilerServices.IndexerName("index")]
    internal byte this[int param]
    {
        get => NullBasedArray[param];
        set => NullBasedArray[param]=value;
    }
    public System.Collections.IEnumerator GetEnumerator() => NullBasedArray.GetEnumerator(); 
    IEnumerator<byte> IEnumerable<byte>.GetEnumerator() => ((IEnumerable<byte>) NullBasedArray).GetEnumerator(); 

    /// <summary>
    /// Compares byte by byte, not by reference. A null operand, or an array shorter than seven
    /// bytes, throws.
    /// </summary>
    public static bool operator==(ByteVector7 a, ByteVector7 b)
    {
        for (int i = 0; i < 7; i++)
            if (a.NullBasedArray[i] != b.NullBasedArray[i])
                return false;
        return true;
    }
    public static bool operator !=(ByteVector7 a, ByteVector7 b)
    {
        for (int i = 0; i < 7; i++)
            if (a.NullBasedArray[i] != b.NullBasedArray[i])
                return true;
        return false;
    }
}
}
