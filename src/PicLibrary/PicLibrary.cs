/*
 * Simulates a PIC18F4520 program on the host and, when YesCompile is set, also writes matching
 * main.c and init.c. Static state holds the CPU settings, output text files, the timer and UART
 * arrays, the TRIS direction bytes and the generated lines in MainCode. The expected order is
 * SetAsIn, then InitCPU, which chooses the clock, copies sketches and writes TRIS, then SetTimer,
 * then Run. Run generates main and the interrupt handler and then replays timer events in
 * simulated microseconds. InitCPUF and RunF make some out-of-order calls print a message and
 * return.
 */
using System;

namespace PicLibrary
{
    [PicLibraryAttribute]
    public partial class PicLibrary
    {
        public const int PIC18F4520 = 0;
        /// <summary>
        /// Pins are numbered bank × RB + bit, so 21 is bit 1 of port C; SetAsIn and SetBit divide
        /// by RB to recover the bank.
        /// </summary>
        public const int RA = 0;
        public const int RB = 10;
        public const int RC = 20;
        public const int RD = 30;
        public const int RE = 40;
        public const int RF = 50;

        public const int INTERAL    = 10000;
        public const int Millisecond = 1000;
        
        public static int  Cpu;
        /// <summary>
        /// Quartz is the caller's input frequency and Clock the CPU frequency InitCPU derives from
        /// it, both in MHz as the console messages state.
        /// </summary>
        public static int  Quartz;
        public static int  Clock;

        public static bool YesCompile;
        public static bool RealTime;

        public static PABCSystem.Text FMain, FInit, FSketch;
        public static bool InitCPUF;

        public static bool RunF;
        
        public static string[] MainCode;

        public static TPICCOntroller PICControllers;
        public static TUART[] UARTs;
        public static TTimer[] Timers;
        public static Action InitProc;
        /// <summary>
        /// Holds one direction byte per port, indexed by Port / RB; SetAsIn sets bits and InitCPU
        /// writes entries 0 to 4.
        /// </summary>
        public static ByteVector7 TRIS;

        static PicLibrary()
        {
            // Clock 40 here is the limit InitCPU compares Quartz against; the arrays are sized now
            // so they exist before any user call.
            PICControllers = new TPICCOntroller { Clock = 40, Timers = 4, Uarts = 1 }; //PIC18F4520
            FMain = new PABCSystem.Text();
            FInit = new PABCSystem.Text();
            FSketch = new PABCSystem.Text();
            TRIS = new ByteVector7();
            PicCodeGenerator.PicCodeGenerator.InitControllerArrays();
        }

        //Выполняется перед запуском главного цикла
        //-----------------------------------------
        public static void PrepareToMain()
        {
            // Declares maxcount, tail and counter globals for each enabled timer, which the ISR
            // text from RunTimer refers to, then opens main; Run closes it.
            for (var i = 0; i <= PABCSystem.PABCSystem.High(Timers); i++)
            {
                if (Timers[i].Delay > 0)
                {
                    Translator.Translator.AddTText(ref MainCode, "int Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_maxcount = " + PABCSystem.PABCSystem.IntToStr
                      (Timers[i].ProgramScale) + @";");
                    Translator.Translator.AddTText(ref MainCode, "int Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_tail = " + PABCSystem.PABCSystem.IntToStr
                      (Timers[i].Tail) + @";");
                    Translator.Translator.AddTText(ref MainCode, "int Timer" + PABCSystem.PABCSystem.IntToStr(i) + "_counter = " + "0;");
                }
            }

            Translator.Translator.AddTText(ref MainCode, "int main(int argc, char** argv);");
            Translator.Translator.AddTText(ref MainCode, "void __interrupt() high_isr(void);");
            Translator.Translator.AddTText(ref MainCode, "int main(int argc, char** argv)");
            Translator.Translator.AddTText(ref MainCode, "{");
            Translator.Translator.AddTText(ref MainCode, "  Init();");
        }

        public static void Run(Action P)
        {
            // Timer init is generated from SetTimer's values before RunF is set; from then on
            // SetTimer is refused, even from Start or callbacks.
            if (YesCompile==true) PicCodeGenerator.PicCodeGenerator.CompileInitTimers();
            RunF = true;
            int t = default(int), t2 = default(int);
            long Min = default(long);
            if (YesCompile == true)
            {
                Translator.Translator.FileToText("operators.txt", ref Translator.Translator.Operators);
                Translator.Translator.AddTText(ref Translator.Translator.Operators, " ");
                Translator.Translator.FileToText("usercode.pas", ref Translator.Translator.Code);

                // MainCode is rebuilt from empty: constants and variables first, then timer
                // globals and main with the Start body.
                Array.Resize(ref MainCode, 0);

                Translator.Translator.CompileConst(ref MainCode);
                Translator.Translator.CompileVar(ref MainCode);

                PrepareToMain();
                Translator.Translator.CompileText(ref MainCode, "Start");
                Translator.Translator.AddTText(ref MainCode, "  while (1) {}");
                Translator.Translator.AddTText(ref MainCode, "  return (EXIT_SUCCESS);");
                Translator.Translator.AddTText(ref MainCode, "}");
                //Обработчик прерывания
                PicCodeGenerator.PicCodeGenerator.PrepareToHigh_isr();
                // Each enabled timer gets a branch. The two braces after its OnTimer body close
                // the else block and flag test that RunTimer leaves open, and the brace after the
                // loop closes the handler.
                for (t = 0; t <= PABCSystem.PABCSystem.High(Timers); t++)
                {
                    if (Timers[t].Delay > 0)
                    {
                        PicCodeGenerator.PicCodeGenerator.RunTimer(t);

                        Translator.Translator.CompileText(ref MainCode, "OnTimer" + PABCSystem.PABCSystem.IntToStr(t));
                        Translator.Translator.AddTText(ref MainCode, "}");
                        Translator.Translator.AddTText(ref MainCode, "}");
                    }
                }

                Translator.Translator.AddTText(ref MainCode, "}");
                for (t = 0; t <= PABCSystem.PABCSystem.High(MainCode); t++)
                {
                    PABCSystem.PABCSystem.Writeln(FMain, MainCode[t]);
                }
                PABCSystem.PABCSystem.Flush(FMain);
            }
            
            // Simulation runs in both modes: Start is called once, then the loop acts as an event
            // scheduler.
            InitProc = P;

            PABCSystem.PABCSystem.Writeln("Запущена процедура Start");
            InitProc();

            while (true)
            {
                // Picks the enabled timer with the smallest Counter; strict < lets the lowest
                // index win ties, and the loop ends when no enabled timer has a Counter under
                // 10^9.
                t = -1;
                Min = 1000000000;
                for (t2 = 0; t2 <= PABCSystem.PABCSystem.High(Timers); t2++)
                {
                    if (Timers[t2].Counter < Min && Timers[t2].Delay > 0)
                    {
                        t = t2;
                        Min = Timers[t].Counter;
                    }
                }
                if (t == -1)
                    break;

                // All enabled counters advance by Min. Delays of 500 and 300 µs fire the 300 timer
                // at 300, the 500 timer 200 later, then the 300 timer 100 after that.
                for (t2 = 0; t2 <= PABCSystem.PABCSystem.High(Timers); t2++)
                {
                    if (Timers[t2].Delay > 0)
                        Timers[t2].Counter = Timers[t2].Counter - Min;
                }
                // Counters are in microseconds, so Min / 1000 is the sleep in milliseconds.
                if (RealTime==true) PABCSystem.PABCSystem.Sleep(PABCSystem.PABCSystem.Round(Min/(double)1000));
                PABCSystem.PABCSystem.Writeln("Прошло ", Min, " мкс.");
                // The timer is reloaded before its callback runs, so the callback sees a full
                // Delay pending.
                Timers[t].Counter = Timers[t].Delay;
                Timers[t].IntProc();
            }
        }

        //Служебные процедуры
        //-------------------
        public static void InitCPU()
        {
            string s = "";
            char ch = default(char);
            int i = default(int);

            // A second call only prints an error; InitCPUF also gates SetTimer and SetAsIn.
            if (InitCPUF == true)
            {
                PABCSystem.PABCSystem.Writeln("Ошибка: нельзя вызывать функцию InitCPU два раза!");
                return;
            }
            InitCPUF = true;
            
            if (YesCompile == true)
            {
                PABCSystem.PABCSystem.Assign(FMain, "main.c");
                PABCSystem.PABCSystem.Rewrite(FMain);
                PABCSystem.PABCSystem.Assign(FInit, "init.c");
                PABCSystem.PABCSystem.Rewrite(FInit);
            }

            switch (Cpu)
            {
                case PIC18F4520:
                    if (YesCompile == true)
                    {
                        PABCSystem.PABCSystem.Assign(FSketch, "../Sketch/PIC18F4520_main.txt");
                        PABCSystem.PABCSystem.Reset(FSketch);
                        while (!PABCSystem.PABCSystem.Eof(FSketch))
                        {
                            PABCSystem.PABCSystem.Readln(FSketch, ref s);
                            PABCSystem.PABCSystem.Writeln(FMain, s);
                        }
                        PABCSystem.PABCSystem.Close(FSketch);
                        PABCSystem.PABCSystem.Assign(FSketch, "../Sketch/PIC18F4520_init.txt");
                        PABCSystem.PABCSystem.Reset(FSketch);
                        while (!PABCSystem.PABCSystem.Eof(FSketch))
                        {
                            PABCSystem.PABCSystem.Readln(FSketch, ref s);
                            PABCSystem.PABCSystem.Writeln(FInit, s);
                        }
                        PABCSystem.PABCSystem.Close(FSketch);
                    }

                    // Quartz above 40 uses the internal oscillator at 32, above 10 runs HS at
                    // Quartz, and otherwise HSPLL gives Quartz × 4. So 8 gives 32, 20 gives 20,
                    // and 10 gives 40 because the test is strict.
                    if (Quartz > PICControllers.Clock)
                    {
                        PABCSystem.PABCSystem.Writeln("Используем внутренний осцилятор.");
                        if (YesCompile == true)
                        {
                            PABCSystem.PABCSystem.Writeln(FMain, "#pragma config OSC = INTIO2");
                            PABCSystem.PABCSystem.Writeln(FInit, "  OSCTUNE = 0b01000000; //8Mhz*4");
                        }
                        Clock = 32;
                    }
                    else
                    if (Quartz > PICControllers.Clock / (double)4)
                    {
                        Clock = Quartz;
                        PABCSystem.PABCSystem.Writeln("Используем внешний осцилятор частотой " + Convert.ToString(Quartz) + " МГц. Режим HS.");
                        if (YesCompile == true)
                            PABCSystem.PABCSystem.Writeln(FMain, "#pragma config OSC = HS");
                    }
                    else
                    {
                        Clock = Quartz * 4;
                        PABCSystem.PABCSystem.Writeln("Используем внешний осцилятор частотой " + Convert.ToString(Quartz) + " МГц. Режим HSPLL.");
                        if (YesCompile == true)
                        PABCSystem.PABCSystem.Writeln(FMain, "#pragma config OSC = HSPLL");
                    }

                    PABCSystem.PABCSystem.Writeln("Частота контроллера - " + Convert.ToString(Clock) + " МГц.");

                    if (YesCompile==true)
                    {
                        // Ports A to E get TRIS entries 0 to 4, and their LAT latches are zeroed.
                        ch = 'A';
                        for (i = 0; i <= 4; i++)
                        {
                            PABCSystem.PABCSystem.Writeln(FInit, "  TRIS", ch, " = " + PABCSystem.PABCSystem.IntToStr(TRIS.NullBasedArray[i]) + ';');
                            PABCSystem.PABCSystem.Writeln(FInit, "  LAT", ch, " = 0;");
                            ch = PABCSystem.PABCSystem.ChrUnicode((ushort)(ch + 1));
                        }
                    }

                    break;
            }

            if (YesCompile == true) PABCSystem.PABCSystem.Writeln(FInit, '}');

            if (YesCompile == true)
            {
                PABCSystem.PABCSystem.Flush(FMain);
                PABCSystem.PABCSystem.Flush(FInit);
            }

            // Delay is cleared for every timer, so only SetTimer calls made after this count.
            for (i = 0; i <= PABCSystem.PABCSystem.High(Timers); i++)
                Timers[i].Delay = 0;
        }
        
        public static void SetTimer(byte N, long Delayus, TInterrupt Interrupt)
        {
            double t = default(double);

            if (InitCPUF == false)
            {
                PABCSystem.PABCSystem.Writeln("Нельзя инициализировать таймеры до инициализации контроллера");
                return;
            }

            if (RunF == true)
            {
                PABCSystem.PABCSystem.Writeln("Нельзя инициализировать таймеры из основной программы после запуска");
                return;
            }

            if (N > PABCSystem.PABCSystem.High(Timers))
            {
                PABCSystem.PABCSystem.Writeln("Таймера " + N, " не существует для данного типа контроллеров");
                return;
            }

            // Counter starts at Delayus, so Run's first event for this timer comes one full delay
            // after Start.
            Timers[N].IntProc = Interrupt;
            Timers[N].Delay = Delayus;
            Timers[N].Counter = Delayus;

            switch (Cpu)
            {
                case PIC18F4520:
                    // t is the delay in ticks at Clock / 4 (MHz × µs / 4). While t exceeds 255 the
                    // prescaler doubles up to 8, or for timer 2 quadruples up to 16, and
                    // PrescaleCode counts the steps. Clock 32 and 1000 µs give t 8000: timer 1
                    // ends at prescale 8, code 3, t 1000, so ProgramScale is 3 and Tail 232. Timer
                    // 2 ends at 16, code 2, t 500, ProgramScale 1 and Tail 244.
                    t = Clock * Delayus / (double)4;
                    Timers[N].PrescaleCode = 0;
                    Timers[N].Prescale = 1;
                    if (N != 2)
                        while (t > 255 && Timers[N].Prescale < 8)
                        {
                            Timers[N].Prescale *= 2;
                            Timers[N].PrescaleCode++;
                            t /= 2;
                        }
                    else
                        while (t > 255 && Timers[N].Prescale < 16)
                        {
                            Timers[N].Prescale *= 4;
                            Timers[N].PrescaleCode++;
                            t /= 4;
                        }
                    // ProgramScale counts whole 256-tick overflows and Tail holds the remainder,
                    // the split that TimerReset and RunTimer generate code for.
                    Timers[N].ProgramScale = PABCSystem.PABCSystem.Trunc(t / 256);
                    Timers[N].Tail = PABCSystem.PABCSystem.Round(t) - Timers[N].ProgramScale * 256;
                    break;
                default:
                    // Other CPUs keep the stored Delay but get no prescaler and no message.
                    return;
            }
            // Converts the rounded ticks back through prescale and Clock: 1000 × 8 × 4 / 32 = 1000
            // µs for the timer 1 example.
            PABCSystem.PABCSystem.Writeln("Установлено срабатывание таймера №" + N, " по истечению ", PABCSystem.PABCSystem.Round(t) * Timers[N].Prescale * 4 / (double)Clock, " мкс");
        }

        public static void SetAsIn(byte Port)
        {
            char Bank = default(char);
            int i = default(int);

            // Refused after InitCPU because InitCPU has already written TRIS into init.c.
            if (InitCPUF == true)
            {
                PABCSystem.PABCSystem.Writeln("Ошибка: нельзя задавать порт на вход после выполнения InitCPU!");
                return;
            }

            switch (Cpu)
            {
                case PIC18F4520:
                    if (Port > RE + 2)
                    {
                        PABCSystem.PABCSystem.Writeln("Ошибка: нет такого порта!");
                        return;
                    }
                    break;
            }

            // The letter steps Port / RB times: 21 gives bankIndex 1, two steps, 'C'; 5 gives −1,
            // no steps, 'A'. Port % RB becomes the digit.
            Bank = 'A';
            int bankIndex = Port / RB - 1;
            for (i = 0; i <= bankIndex; i++)
                Bank = PABCSystem.PABCSystem.ChrUnicode((ushort)(Bank + 1));

            PABCSystem.PABCSystem.Writeln("Порт R", Bank, PABCSystem.PABCSystem.Chr((ushort)(48 + Port % RB)), " успешно задан на вход");
            // Port 21 sets bit 1 of TRIS entry 2.
            TRIS.NullBasedArray[Port / RB] = (byte)(TRIS.NullBasedArray[Port / RB] | (1 << Port % RB));
        }

        /// <summary>
        /// Only reports the pin and value on the console, naming the pin as SetAsIn does; no
        /// register, TRIS byte or generated text changes.
        /// </summary>
        public static void SetBit(byte Port, byte Bit)
        {
            char Bank = 'A';

            int bankIndex = Port / RB - 1;
            for (var i = 0; i <= bankIndex; i++)
                Bank = PABCSystem.PABCSystem.ChrUnicode((ushort)(Bank + 1));
            
            PABCSystem.PABCSystem.Writeln("Порт R", Bank, PABCSystem.PABCSystem.Chr((ushort)(48 + Port %RB)), " успешно установлен на ", Bit);
        }
    }

    public class PicLibraryAttribute : Attribute
    {
        public PicLibraryAttribute()
        {
        }
    }
}
