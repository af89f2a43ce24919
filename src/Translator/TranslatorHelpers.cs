/*
 * Text helpers for the translator that work on 1-based PABCSystem positions. Two scans find word
 * edges, DeleteSpaceBars uses them to trim or pick words, and Replace and CodeToPort splice text
 * around matches from Translator.FindOperator.
 */
using System;

namespace TranslatorHelpers
{
    [TranslatorInfo]
    public class TranslatorHelpers
    {
        /// <summary>
        /// N = −1 returns the first non-blank position, or −1 if there is none. Otherwise it
        /// returns the last non-blank before the first blank from N, or Length. For "  ab cd", −1
        /// gives 3 and 3 gives 4.
        /// </summary>
        public static int ToCycle(ref string S, int N)
        {
            int Result = default(int);
            int i = default(int);
            int Fin = default(int);

            if (N == -1)
            {
                Result = -1;
                N = 1;
            }
            else Result = PABCSystem.PABCSystem.Length(S);

            Fin = PABCSystem.PABCSystem.Length(S);

            for (i = N; i <= Fin; i++)
                if (((S[i - 1] != ' ') & (S[i - 1] != '\t'))
                     ^ (Result > 0)
                   )
                {
                    Result = Result > 0 ? i - 1 : i;
                    break;
                }
            return Result;
        }

        /// <summary>
        /// Mirror of ToCycle: N &lt; 0 returns the last non-blank, or −1 if there is none.
        /// Otherwise it returns the position after the nearest blank at or below N, or 1. For "ab
        /// cd  ", −1 gives 5 and 5 gives 4.
        /// </summary>
        public static int DowntoCycle(ref string S, int N)
        {
            int Result =  -1;
            int i = default(int);
            int Fin = 0;

            if (N < 0) N = PABCSystem.PABCSystem.Length(S);
            else
                Result = 1;

            Fin = 1;

            for (i = N; i >= Fin; i--)
                if (((S[i - 1] != ' ') & (S[i - 1] != '\t'))
                     ^ (Result == 1)
                   )
                {
                    Result = Result == 1 ? i + 1 : i;
                    break;
                }
            return Result;
        }

        /// <summary>
        /// Mode 0 trims both ends, 1 keeps the first word and 2 the last, so "  ab cd " gives "ab
        /// cd", "ab" and "cd". All blanks give "".
        /// </summary>
        public static string DeleteSpaceBars
          (string S, int Mode)
        {
            int a = default(int), b = default(int);
            string Result = "";
            switch (Mode)
            {
                case 0:
                    a = ToCycle(ref S, -1);
                    b = DowntoCycle(ref S, -1);
                    break;

                case 1:
                    a = ToCycle(ref S, -1);
                    b = ToCycle(ref S, a);
                    break;

                case 2:
                    b = DowntoCycle(ref S, -1);
                    a = DowntoCycle(ref S, b);
                    break;
            }
            if ((a < 0 || b < 0) || a> b) Result = "";
            else
                Result = PABCSystem.PABCSystem.Copy(S, a, b - a + 1);
            return Result;
        }

        /// <summary>
        /// Removes Length(Operators[N]) characters at the match and inserts RepStr; with no match S
        /// is returned as is.
        /// </summary>
        public static string  Replace(string S, int N, string RepStr)
        {
            string Result = "";
            int p = Translator.Translator.FindOperator(S, N, 1);
            int len = PABCSystem.PABCSystem.Length(Translator.Translator.Operators[N]);
            if ( p>-1)
                Result = PABCSystem.PABCSystem.Copy(S, 1, p-1)+RepStr
                       + PABCSystem.PABCSystem.Copy(S, p+len, PABCSystem.PABCSystem.Length(S) - p-len+ 1);
            else
                Result = S;
            return Result;
        }

        /// <summary>
        /// The letter after PORT is read zero-based but Copy is one-based, so "RC" at Pos gives
        /// "PORTCbits.RC". Then "0" is appended without an operator-2 match, and otherwise the
        /// first word between that match and the operator-5 match.
        /// </summary>
        public static void CodeToPort (int NString, int Pos, ref string S)
        {
            S = S + "PORT"
              + Convert.ToString(Translator.Translator.Code[NString][Pos])
              + "bits." + PABCSystem.PABCSystem.Copy(Translator.Translator.Code[NString], Pos, 2);
            int p = Translator.Translator.FindOperator(Translator.Translator.Code[NString], 2, 1);
            if (p == -1) S = S + "0";
            else
            {
                int poz2 = Translator.Translator.FindOperator(Translator.Translator.Code[NString], 5, 1);
                S = S + DeleteSpaceBars(PABCSystem.PABCSystem.Copy(Translator.Translator.Code[NString], p+1, poz2-p-1), 1);
            }
        }

        public static void DoNothing()
        {
        }
    }

    public class TranslatorInfoAttribute : Attribute
    {
        public TranslatorInfoAttribute()
        {
        }
    }
}
