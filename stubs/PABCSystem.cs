// Stand-in for PascalABC.NET's runtime library (PABCSystem), which no package registry serves:
// only the members that this project calls, written from their callers.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace PABCSystem
{
    // A text file: Assign binds it to a name, Reset opens it for reading, Rewrite for writing
    public class Text
    {
        public string Name;
        public StreamReader Reader;
        public StreamWriter Writer;
    }

    public static class PABCSystem
    {
        public static void Assign(Text f, string name) => f.Name = name;

        public static void Reset(Text f)
        {
            Close(f);
            f.Reader = new StreamReader(f.Name);
        }

        public static void Rewrite(Text f)
        {
            Close(f);
            f.Writer = new StreamWriter(f.Name);
        }

        public static bool Eof(Text f) => f.Reader.EndOfStream;

        public static void Readln(Text f, ref string s) => s = f.Reader.ReadLine() ?? "";

        public static void Writeln(Text f, params object[] args) => f.Writer.WriteLine(Join(args));

        public static void Writeln(params object[] args) => Console.WriteLine(Join(args));

        public static void Flush(Text f) => f.Writer.Flush();

        public static void Close(Text f)
        {
            f.Reader?.Dispose();
            f.Writer?.Dispose();
            f.Reader = null;
            f.Writer = null;
        }

        static string Join(object[] args)
        {
            string Result = "";
            foreach (var a in args)
                Result += Convert.ToString(a, CultureInfo.InvariantCulture);
            return Result;
        }

        public static string IntToStr(int i) => i.ToString(CultureInfo.InvariantCulture);

        public static int Length(string s) => s.Length;

        // Copy from the 1-based index, clipped to the string as Pascal's
        public static string Copy(string s, int index, int count)
        {
            if (index < 1) index = 1;
            if (index > s.Length || count <= 0) return "";
            return s.Substring(index - 1, Math.Min(count, s.Length - index + 1));
        }

        public static int High(Array a) => a.Length - 1;

        public static int Round(double x) => (int)Math.Round(x, MidpointRounding.AwayFromZero);

        public static int Trunc(double x) => (int)x;

        public static char Chr(ushort code) => (char)code;

        public static char ChrUnicode(ushort code) => (char)code;

        public static void Sleep(int ms) => Thread.Sleep(ms);
    }
}
