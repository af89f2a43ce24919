/*
 * Tests of the Pascal-to-C translator, both through a full PicLibrary run with YesCompile and
 * through each compile step on small Pascal fragments. Operators come from the repository's
 * user/operators.txt because the translator looks keywords up by index.
 */
using System;
using System.IO;
using Xunit;
using P = PicLibrary.PicLibrary;
using T = Translator.Translator;

public class TranslatorTests
{
    /// <summary>
    /// Walks up from the test binary folder to the first folder that holds a Sketch folder and
    /// treats it as the repository root.
    /// </summary>
    static string Repo(string path)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "Sketch"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, path);
    }

    delegate void Compiler(ref string[] OutCode);

    static string[] Compile(Compiler compile, params string[] code)
    {
        T.FileToText(Repo("user/operators.txt"), ref T.Operators);
        T.Code = code;
        var OutCode = new string[0];
        compile(ref OutCode);
        return OutCode;
    }

    [Fact]
    public void RunWithYesCompileWritesMainAndInit()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        foreach (var name in new[] { "PIC18F4520_main.txt", "PIC18F4520_init.txt", "PIC18F4520_timers.txt" })
            File.Copy(Repo("Sketch/" + name), Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Sketch")).FullName, name));
        // The working directory is user, so usercode.pas and operators.txt sit beside the run and
        // the templates are reached at ../Sketch; main.c and init.c land here.
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(dir, "user")).FullName);
        File.Copy(Repo("user/operators.txt"), "operators.txt");
        File.WriteAllLines("usercode.pas", new[] { "unit usercode;", "interface", "const", "  LED = RC + 2;", "var", "  S : byte;",
            "procedure Start;", "procedure OnTimer1;", "implementation", "procedure Start;", "begin", "  S := 1;", "end;",
            "procedure OnTimer1;", "begin", "  SetBit(LED, S);", "  S := S xor 1;", "end;", "end." });

        PicLibraryTests.Fresh();
        P.YesCompile = true;
        P.SetAsIn(P.RB + 0);
        P.InitCPU();
        P.SetTimer(1, 500 * P.Millisecond, PicLibraryTests.StopAll);
        P.Run(() => { });

        string main = File.ReadAllText("main.c"), init = File.ReadAllText("init.c");
        Assert.StartsWith(File.ReadAllText("../Sketch/PIC18F4520_main.txt"), main);
        // RC + 2 becomes a port bit define, byte maps to unsigned char, and the Timer1 counts
        // match 500 ms at prescale 8.
        Assert.Contains(string.Join(Environment.NewLine, "#pragma config OSC = HSPLL", "#define LED PORTCbits.RC2", "unsigned char S;",
            "int Timer1_maxcount = 2441;", "int Timer1_tail = 104;"), main);
        // Start's body goes after Init and before the endless loop; OnTimer1's body follows the
        // User code marker.
        Assert.Contains(string.Join(Environment.NewLine, "  Init();", "  S = 1;", "  while (1) {}"), main);
        Assert.Contains(string.Join(Environment.NewLine, "//User code", "  LED = S;", "  S = S ^ 1;", "}", "}", "}"), main);
        Assert.StartsWith(File.ReadAllText("../Sketch/PIC18F4520_init.txt"), init);
        Assert.Contains("  TRISB = 1;", init);
        Assert.Contains(File.ReadAllText("../Sketch/PIC18F4520_timers.txt") + "T1CONbits.T1CKPS = 3;", init);
    }

    [Fact]
    public void ConstantsBecomeDefines()
    {
        // RB with no offset maps to bit 0, blank lines and trailing spaces are skipped, and var
        // ends the section because it has no '='.
        Assert.Equal(new[] { "#define RELAY PORTBbits.RB0", "#define LED PORTCbits.RC1", "#define MAXCOUNT 100" },
            Compile(T.CompileConst, "const", "  RELAY = RB;", "  LED = RC + 1 ;  ", "", "  MAXCOUNT = 100;", "var", "  X : byte;"));
    }

    [Fact]
    public void VariablesBecomeDeclarations()
    {
        // Type names match in any case, a name list is kept as written, and a procedure line ends
        // the section even though it holds ':'.
        Assert.Equal(new[] { "unsigned char a;", "int b, c;", "unsigned int w;" },
            Compile(T.CompileVar, "var", "  a : byte;", "  b, c : Integer;", "  w : word;", "procedure P(x : byte);"));
    }

    [Fact]
    public void StatementsOfTheNamedProcedureBecomeC()
    {
        // Only Start's body is taken despite the trailing space after its header; SetBit(a, b)
        // becomes a = b and xor becomes ^.
        string[] code = { "interface", "procedure Start;", "implementation", "procedure Other;", "begin", "  X := 1;", "end;",
            "procedure Start; ", "begin", "  Sender := Sender xor Mask;", "  SetBit(LED, Sender xor 1);", "end;" };
        Assert.Equal(new[] { "  Sender = Sender ^ Mask;", "  LED = Sender ^ 1;" }, Compile((ref string[] o) => T.CompileText(ref o, "Start"), code));
        // An unknown procedure name gives no output.
        Assert.Empty(Compile((ref string[] o) => T.CompileText(ref o, "OnTimer3"), code));
    }
}
