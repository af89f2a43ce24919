/*
 * Sets up an emulated PIC18F4520 on a 10 MHz quartz with YesCompile and RealTime on, then hands
 * the usercode procedures to the library as two timer handlers and the start routine.
 */
using System;
using PicLibrary;

//Программа пользователя: настройка контроллера и запуск эмуляции
public class trnsint
{
    public static void Main()
    {
        PicLibrary.PicLibrary.Cpu = PicLibrary.PicLibrary.PIC18F4520;
        PicLibrary.PicLibrary.Quartz = 10;
        PicLibrary.PicLibrary.YesCompile = true;
        PicLibrary.PicLibrary.RealTime = true;
        // Inputs must be set before InitCPU, which refuses them afterwards.
        PicLibrary.PicLibrary.SetAsIn(PicLibrary.PicLibrary.RB + 0);
        PicLibrary.PicLibrary.InitCPU();
        PicLibrary.PicLibrary.SetTimer(1, 500 * PicLibrary.PicLibrary.Millisecond, usercode.usercode.OnTimer1);
        PicLibrary.PicLibrary.SetTimer(2, 250 * PicLibrary.PicLibrary.Millisecond, usercode.usercode.OnTimer2);
        PicLibrary.PicLibrary.Run(usercode.usercode.Start);
    }
}
