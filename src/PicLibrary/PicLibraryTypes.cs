/*
 * Value types for the emulator: a timer's delay in microseconds, prescaler settings and interrupt
 * handler, an empty UART, and controller limits. Each Init resets its struct to default values.
 */
using System;

namespace PicLibrary
{
    //Обработчик прерывания таймера
    public delegate void TInterrupt();

    public struct TTimer
    {
        public long Counter, Delay; //мкс
        public int Prescale, PrescaleCode, ProgramScale, Tail;
        public TInterrupt IntProc;

        public void Init() => this = default(TTimer);
    }

    public struct TUART
    {
        public void Init() => this = default(TUART);
    }

    public struct TPICCOntroller
    {
        public int Clock; //Наибольшая частота, МГц
        public int Timers;
        public int Uarts;
    }
}
