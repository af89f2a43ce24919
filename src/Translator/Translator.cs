using System;

namespace Translator
{
    //Перевод модуля usercode.pas в код на C для XC8
    //Номера Operators (operators.txt): 0 const, 1 =, 2 +, 3 var, 4 :, 5 ;, 6 :=, 7 xor, 8 SetBit,
    //9 procedure, 10 begin, 11 end, 12 implementation, 13 (, 14 ",", 15 ), 16 byte, 17 integer, 18 word
    public class Translator
    {
        public static string[] Code;
        public static string[] Operators;

        //Типы C для byte, integer и word
        static string[] CTypes = { "unsigned char", "int", "unsigned int" };

        public static void AddTText(ref string[] T, string S)
        {
            Array.Resize(ref T, (T == null ? 0 : T.Length) + 1);
            T[T.Length - 1] = S;
        }

        public static void FileToText(string name, ref string[] lines)
        {
            var f = new PABCSystem.Text();
            string s = "";
            lines = new string[0];
            PABCSystem.PABCSystem.Assign(f, name);
            PABCSystem.PABCSystem.Reset(f);
            while (!PABCSystem.PABCSystem.Eof(f))
            {
                PABCSystem.PABCSystem.Readln(f, ref s);
                AddTText(ref lines, s);
            }
            PABCSystem.PABCSystem.Close(f);
        }

        //Позиция (с 1) Operators[N] в S начиная с pos или -1; слова ищутся целиком, без учёта регистра
        public static int FindOperator(string S, int N, int pos)
        {
            string Op = Operators[N];
            // pos is 1-based, and pos - 1 may not exceed S.Length or IndexOf throws. Only
            // operators that begin with a letter need free neighbours, so "=" also matches inside
            // ":=".
            for (int p = S.IndexOf(Op, pos - 1, StringComparison.OrdinalIgnoreCase); p > -1; p = S.IndexOf(Op, p + 1, StringComparison.OrdinalIgnoreCase))
                if (!char.IsLetter(Op[0]) || !(IsWordChar(S, p - 1) || IsWordChar(S, p + Op.Length)))
                    return p + 1;
            return -1;
        }

        static bool IsWordChar(string S, int i) => i >= 0 && i < S.Length && (char.IsLetterOrDigit(S[i]) || S[i] == '_');

        static string Trimmed(int i) => TranslatorHelpers.TranslatorHelpers.DeleteSpaceBars(Code[i], 0);

        static bool StartsWith(int i, int N) => FindOperator(Trimmed(i), N, 1) == 1;

        //Номер первой строки начиная с From, которая начинается с Operators[N], или -1
        static int FindLine(int N, int From)
        {
            for (int i = From; i <= PABCSystem.PABCSystem.High(Code); i++)
                if (StartsWith(i, N)) return i;
            return -1;
        }

        //Строка i раздела описаний: пустая или с разделителем Operators[Sep], но не procedure
        static bool InSection(int i, int Sep) =>
            i <= PABCSystem.PABCSystem.High(Code) && (Trimmed(i) == "" || FindOperator(Code[i], Sep, 1) > -1 && !StartsWith(i, 9));

        //Текст S с позиции From до позиции To (не включая) без пробелов по краям
        static string Between(string S, int From, int To) =>
            TranslatorHelpers.TranslatorHelpers.DeleteSpaceBars(PABCSystem.PABCSystem.Copy(S, From, To - From), 0);

        //Текст между Operators[N] и следующей ';' в строке i
        static string After(int i, int N)
        {
            int p = FindOperator(Code[i], N, 1) + PABCSystem.PABCSystem.Length(Operators[N]);
            return Between(Code[i], p, FindOperator(Code[i], 5, p));
        }

        static string Before(int i, int N) => Between(Code[i], 1, FindOperator(Code[i], N, 1));

        //Константы: порт (RC + 1) как бит порта, число как есть
        public static void CompileConst(ref string[] OutCode)
        {
            // FindLine includes its start line, and the inner loop leaves i on the first line
            // outside the section, so a following const section is found too.
            for (int i = FindLine(0, 0); i > -1; i = FindLine(0, i))
                for (i++; InSection(i, 1); i++)
                    if (Trimmed(i) != "")
                    {
                        string S = "#define " + Before(i, 1) + " ";
                        string Value = After(i, 1);
                        // Any value beginning with R is a port: "LED = RC + 1;" becomes "#define
                        // LED PORTCbits.RC1". The 1-based position of '=' serves as a 0-based
                        // start, so the search begins after '=', and +1 points at the port letter.
                        if (Value.StartsWith("R"))
                            TranslatorHelpers.TranslatorHelpers.CodeToPort(i, Code[i].IndexOf('R', FindOperator(Code[i], 1, 1)) + 1, ref S);
                        else
                            S = S + Value;
                        AddTText(ref OutCode, S);
                    }
        }

        //Переменные "имя : тип;" как описания C
        public static void CompileVar(ref string[] OutCode)
        {
            for (int i = FindLine(3, 0); i > -1; i = FindLine(3, i))
                for (i++; InSection(i, 4); i++)
                    if (Trimmed(i) != "")
                    {
                        string Type = After(i, 4);
                        // Unknown types pass through unchanged. The name list is copied as
                        // written, so "b, c" stays.
                        for (int t = 0; t < CTypes.Length; t++)
                            if (string.Equals(Type, Operators[16 + t], StringComparison.OrdinalIgnoreCase))
                                Type = CTypes[t];
                        AddTText(ref OutCode, Type + " " + Before(i, 4) + ";");
                    }
        }

        //Операторы тела процедуры FindStr из раздела implementation, по строке C на каждый
        public static void CompileText(ref string[] OutCode, string FindStr)
        {
            int i = FindLine(12, 0);
            // The search starts at implementation, so interface lines are skipped. The name is all
            // the text between procedure and ';', so a procedure with parameters never matches.
            while (i > -1 && (i = FindLine(9, i + 1)) > -1 && !string.Equals(After(i, 9), FindStr, StringComparison.OrdinalIgnoreCase))
                ;
            if (i == -1) return;
            // The body ends at the first line starting with end, nested blocks included.
            for (i = FindLine(10, i) + 1; i <= PABCSystem.PABCSystem.High(Code) && !StartsWith(i, 11); i++)
            {
                string s = Trimmed(i);
                if (s == "") continue;
                int p = FindOperator(s, 8, 1);
                if (p > -1)
                {
                    int o = FindOperator(s, 13, p), c = FindOperator(s, 14, p);
                    // "SetBit(LED, X);" becomes "LED = X;", and the second argument runs to the
                    // last ')'.
                    s = Between(s, o + 1, c) + " = " + Between(s, c + 1, s.LastIndexOf(')') + 1) + ";";
                }
                // Replace changes one occurrence per call, hence the loops.
                while (FindOperator(s, 6, 1) > -1)
                    s = TranslatorHelpers.TranslatorHelpers.Replace(s, 6, "=");
                while (FindOperator(s, 7, 1) > -1)
                    s = TranslatorHelpers.TranslatorHelpers.Replace(s, 7, "^");
                AddTText(ref OutCode, "  " + s);
            }
        }
    }
}
