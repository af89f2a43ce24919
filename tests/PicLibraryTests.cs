/*
 * Tests of the static PicLibrary emulator. Each test resets shared state through Fresh and
 * captures Console output, then checks setup messages, timer arithmetic and the order of events in
 * an emulated run. Parallel runs are off because the library state, Console.Out and the current
 * directory are shared by the whole process.
 */
using System;
using System.IO;
using Xunit;
using P = PicLibrary.PicLibrary;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PicLibraryTests
{
    //PicLibrary keeps its state in static fields: each test starts from a fresh controller
    public static StringWriter Fresh(int quartz = 10)
    {
        P.Cpu = P.PIC18F4520;
        P.Quartz = quartz;
        // Clearing InitCPUF and RunF lets each test call InitCPU and SetTimer again without the
        // out-of-order errors.
        P.InitCPUF = P.RunF = P.YesCompile = P.RealTime = false;
        P.TRIS = new PicLibrary.ByteVector7();
        P.Timers = null;
        PicCodeGenerator.PicCodeGenerator.InitControllerArrays();
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    internal static void StopAll()
    {
        // Zeroing every delay is how a handler ends the emulated run; Timers must already exist,
        // so call this only after InitCPU.
        for (int i = 0; i < P.Timers.Length; i++) P.Timers[i].Delay = 0;
    }

    [Fact]
    public void SetsUpTheController()
    {
        var output = Fresh();
        P.SetAsIn(P.RB + 0);
        P.InitCPU();
        P.SetTimer(1, 500 * P.Millisecond, StopAll);

        Assert.Equal(1, P.TRIS.NullBasedArray[1]);
        Assert.Contains("Порт RB0 успешно задан на вход", output.ToString());
        Assert.Contains("Частота контроллера - 40 МГц.", output.ToString());
        Assert.Contains("Установлено срабатывание таймера №1 по истечению 500000 мкс", output.ToString());
    }

    [Fact]
    public void EmulatesTimersInSimulatedTimeWithoutWritingFiles()
    {
        var output = Fresh();
        string dir = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(dir);
        int fired1 = 0, fired2 = 0;
        P.InitCPU();
        // Timer 1 calls StopAll on its second firing, by which point timer 2 has fired three
        // times.
        P.SetTimer(1, 500 * P.Millisecond, () => { P.SetBit(P.RC + 0, 1); if (++fired1 == 2) StopAll(); });
        P.SetTimer(2, 250 * P.Millisecond, () => fired2++);
        P.Run(() => P.SetBit(P.RD + 3, 0));

        Assert.Equal(2, fired1);
        Assert.Equal(3, fired2);
        string run = output.ToString();
        // Each step prints the time elapsed since the previous event; the 0 µs entry comes where
        // both timers fall due at 500 ms.
        Assert.Equal(new[] { "Запущена процедура Start", "Порт RD3 успешно установлен на 0", "Прошло 250000 мкс.", "Прошло 250000 мкс.",
            "Порт RC0 успешно установлен на 1", "Прошло 0 мкс.", "Прошло 250000 мкс.", "Прошло 250000 мкс.", "Порт RC0 успешно установлен на 1", "" },
            run.Substring(run.IndexOf("Запущена")).Split(Environment.NewLine));
        // With YesCompile off, Run creates no files in the working directory.
        Assert.Empty(Directory.GetFiles(dir));
    }

    [Theory]
    [InlineData(50, 32, "Используем внутренний осцилятор.")]
    [InlineData(20, 20, "Режим HS.")]
    [InlineData(10, 40, "Режим HSPLL.")]
    public void PicksTheOscillatorFromQuartz(int quartz, int clock, string message)
    {
        // Quartz 50 gives the internal 32 MHz oscillator, 20 gives HS at 20 MHz, and 10 gives
        // HSPLL at 40 MHz, four times the quartz.
        var output = Fresh(quartz);
        P.InitCPU();
        Assert.Equal(clock, P.Clock);
        Assert.Contains(message, output.ToString());
    }

    [Fact]
    public void Timer2PrescalesInStepsOf4AndTheOthersOf2()
    {
        Fresh();
        P.InitCPU();
        P.SetTimer(1, 500 * P.Millisecond, StopAll);
        P.SetTimer(2, 250 * P.Millisecond, StopAll);
        // At 40 MHz, 500 ms is 5000000 instruction ticks; prescale 8 (code 3, as 2^3) gives 625000
        // = 2441*256 + 104. Timer 2's 250 ms at prescale 16 (4^2, code 2) gives 156250 = 610*256 +
        // 90.
        Assert.Equal((8, 3, 2441, 104), (P.Timers[1].Prescale, P.Timers[1].PrescaleCode, P.Timers[1].ProgramScale, P.Timers[1].Tail));
        Assert.Equal((16, 2, 610, 90), (P.Timers[2].Prescale, P.Timers[2].PrescaleCode, P.Timers[2].ProgramScale, P.Timers[2].Tail));
    }

    [Fact]
    public void RefusesSetUpOutOfOrder()
    {
        var output = Fresh();
        // Each call hits a different guard: a timer before InitCPU, the unknown port RE3, a second
        // InitCPU, an input after InitCPU, the missing timer 4, and a timer after the run has
        // begun.
        P.SetTimer(1, P.Millisecond, StopAll);
        P.SetAsIn(P.RE + 3);
        P.InitCPU();
        P.InitCPU();
        P.SetAsIn(P.RA + 1);
        P.SetTimer(4, P.Millisecond, StopAll);
        P.RunF = true;
        P.SetTimer(1, P.Millisecond, StopAll);

        Assert.Equal(new[] { "Нельзя инициализировать таймеры до инициализации контроллера", "Ошибка: нет такого порта!",
            "Используем внешний осцилятор частотой 10 МГц. Режим HSPLL.", "Частота контроллера - 40 МГц.",
            "Ошибка: нельзя вызывать функцию InitCPU два раза!", "Ошибка: нельзя задавать порт на вход после выполнения InitCPU!",
            "Таймера 4 не существует для данного типа контроллеров", "Нельзя инициализировать таймеры из основной программы после запуска", "" },
            output.ToString().Split(Environment.NewLine));
        // The refused calls leave TRIS at zero and give no timer a delay.
        Assert.Equal(new byte[7], P.TRIS.NullBasedArray);
        Assert.All(P.Timers, t => Assert.Equal(0, t.Delay));
    }
}
