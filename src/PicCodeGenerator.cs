/*
 * Generates C text for PIC timer setup and the high-priority interrupt handler from the Timers
 * array and files shared in PicLibrary. CompileInitTimers copies the timer sketch into init output
 * and adds prescaler, preload and enable lines for each enabled timer. RunTimer appends to
 * MainCode an ISR branch that counts overflows and reloads the counter register, with TimerReset
 * choosing the reload statement. InitControllerArrays sizes the UART and timer arrays. PicLibrary
 * drives the order: arrays are sized in its static constructor, CompileInitTimers runs first in
 * Run, and PrepareToHigh_isr comes before the RunTimer calls.
 */
using System;


namespace PicCodeGenerator
{
    [PicCodeGenerator]
    public class PicCodeGenerator
    {
        /// <summary>
        /// Even indices are treated as 8-bit and odd as 16-bit, so preloads 0 and 0xff00 both leave
        /// 256 ticks to overflow (65536 − 65280 = 256). With ProgramScale 0 the tail is written as
        /// a literal, e.g. Tail 100 gives "TMR0 = 156;" or "TMR1 = 65436;". ForceTail instead
        /// assigns the generated Timer{i}_tail variable.
        /// </summary>
        public static string TimerReset(int i, bool ForceTail)
        {
            string Result = "";
            int q = default(int);
            if (PicLibrary.PicLibrary.Timers[i].ProgramScale > 0 && ForceTail== false)
                if (i % 2 == 0) Result = "TMR" + PABCSystem.PABCSystem.IntToStr(i) + " = 0;";
                else Result = "TMR" + PABCSystem.PABCSystem.IntToStr(i) + " = 0xff00;"; //Для таймеров разной длины
            else
            {
                if (i % 2 == 0) q = 256 - PicLibrary.PicLibrary.Timers[i].Tail;
                else q = 65536 - PicLibrary.PicLibrary.Timers[i].Tail;
                if (ForceTail == true) Result = "TMR" + PABCSystem.PABCSystem.IntToStr(i) + " = " + "Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_tail" + ";";
                else
                    Result = "TMR" + PABCSystem.PABCSystem.IntToStr(i) + " = " + PABCSystem.PABCSystem.IntToStr(q) + ";";
            }
            return Result;
        }

        public static void CompileInitTimers()
        {
            string s = "";
            switch (PicLibrary.PicLibrary.Cpu)
            {
                case PicLibrary.PicLibrary.PIC18F4520:
                    PABCSystem.PABCSystem.Assign(PicLibrary.PicLibrary.FSketch, "../Sketch/PIC18F4520_timers.txt");
                    break;
            }
            // Copying appends to FInit, which InitCPU opens and fills first.
            PABCSystem.PABCSystem.Reset(PicLibrary.PicLibrary.FSketch);
            while (!PABCSystem.PABCSystem.Eof(PicLibrary.PicLibrary.FSketch))
            {
                PABCSystem.PABCSystem.Readln(PicLibrary.PicLibrary.FSketch, ref s);
                PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, s);
            }
            PABCSystem.PABCSystem.Close(PicLibrary.PicLibrary.FSketch);

            // Only timers with a positive Delay, set by SetTimer, get a prescaler line (the PS
            // field for timer 0, CKPS for the others), a preload from TimerReset and their enable
            // bit.
            for (var i = 0; i <= PABCSystem.PABCSystem.High(PicLibrary.PicLibrary.Timers); i++)
            {
                if ( PicLibrary.PicLibrary.Timers[i].Delay > 0)
                {
                    //Считали все описания таймеров из Sketch и заменили значения, где надо

                    if (i==0)
                        PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, 'T', i, "CONbits.T", i, "PS = ", PicLibrary.PicLibrary.Timers[i].PrescaleCode, ';');
                    else
                        PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, 'T', i, "CONbits.T", i, "CKPS = ", PicLibrary.PicLibrary.Timers[i].PrescaleCode, ';');

                    PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, TimerReset(i, false));

                    PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, 'T', i, "CONbits.TMR", i, "ON = 1;");
                    PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, "");
                }
            }

            // Nothing in this method opens a brace, so this one closes a function begun in the
            // copied sketch; an empty InitUART follows.
            PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, '}');
            PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, "void InitUART(void)");
            PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, "");
            PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, '{');
            PABCSystem.PABCSystem.Writeln(PicLibrary.PicLibrary.FInit, '}');
            PABCSystem.PABCSystem.Flush(PicLibrary.PicLibrary.FInit);
        }

        //------------------------------
        //|--Обработка внутренних таймеров
        //-------------------------------
        public static void PrepareToHigh_isr()
        {
            // Opens the handler in MainCode; Run appends its closing brace after every timer
            // branch.
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "void __interrupt() high_isr(void)");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "{");
        }

        /// <summary>
        /// Emits the same header and brace as PrepareToHigh_isr.
        /// </summary>
        public static void PrepareTimer()
        {
            //Текст, выполняемый перед каждым прерыванием
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "void __interrupt() high_isr(void)");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "{");
        }

        public static void RunTimer( int i)
        {
            // Indices 0 to 3 test and clear their own interrupt flag. The brace opened here and
            // the one after the final else stay open for Run to close after the OnTimer body, so
            // user code runs only in that else block.
            switch (i)
            {
                case 0:
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "if ((INTCONbits.TMR0IF) && ( INTCONbits.TMR0IE)) {");
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "INTCONbits.TMR0IF = 0;");
                    break;

                case 1:
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "if ((PIE1bits.TMR1IE) && (PIR1bits.TMR1IF)) {");
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "PIR1bits.TMR1IF = 0;");
                    break;

                case 2:
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "if ((PIE1bits.TMR2IE) && (PIR1bits.TMR2IF)) {");
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "PIR1bits.TMR2IF = 0;");
                    break;

                case 3:
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "if ((PIE2bits.TMR3IE ) && (PIR2bits.TMR3IF)) {");
                    Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "PIR2bits.TMR3IF = 0;");
                    break;
            }

            // With maxcount 2, interrupt 1 reloads a full 256-tick period and interrupt 2 loads
            // the tail. Interrupt 3 exceeds maxcount, zeroes the counter, reloads and reaches user
            // code. With maxcount 0 every interrupt reaches it.
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_counter++;");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "if (Timer" + PABCSystem.PABCSystem.IntToStr(i) +
              "_counter <= Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_maxcount)");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "  if (Timer" + PABCSystem.PABCSystem.IntToStr(i) +
              "_counter == Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_maxcount) " + TimerReset(i, true));
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "  else " + TimerReset(i, false));
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "else ");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "{");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_counter = 0;");
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, TimerReset(i, false));
            Translator.Translator.AddTText(ref PicLibrary.PicLibrary.MainCode, "//User code");
        }
        //Инициализация служебных переменных
        //----------------------------------
        public static void InitControllerArrays()
        {
            // Only slots from the old length up to the target count get Init, so existing entries
            // keep their state. A null array starts at 0 and a shrink skips the loop. Timers below
            // are handled the same way.
            int i = PicLibrary.PicLibrary.UARTs==null ? 0 : PicLibrary.PicLibrary.UARTs.Length;
            Array.Resize(ref PicLibrary.PicLibrary.UARTs, PicLibrary.PicLibrary.PICControllers.Uarts);
            while (i < PicLibrary.PicLibrary.PICControllers.Uarts)
            {
                PicLibrary.PicLibrary.UARTs[i].Init();
                i++;
            }

            i = PicLibrary.PicLibrary.Timers==null ? 0 : PicLibrary.PicLibrary.Timers.Length;
            Array.Resize(ref PicLibrary.PicLibrary.Timers, PicLibrary.PicLibrary.PICControllers.Timers);
            while (i < PicLibrary.PicLibrary.PICControllers.Timers)
            {
                PicLibrary.PicLibrary.Timers[i].Init();
                i++;
            }
        }
    }

    public class PicCodeGeneratorAttribute : Attribute
    {
        public PicCodeGeneratorAttribute()
        {
        }
    }
}
