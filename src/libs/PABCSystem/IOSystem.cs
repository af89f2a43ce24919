using System.Numerics;

namespace PABCSystem
{
    /// <summary>
    /// unsafe is required only because write(void*) takes a raw pointer. Each read overload fills
    /// its argument through ref, and the format comments name the printf conversion that the input
    /// text must match.
    /// </summary>
    public unsafe interface IOSystem
    {
        //Побайтовое чтение байта с устройства ввода
        int peek();
        //Чтение символа
        char read_symbol();
        //Формат вводимых данных должен соответствовать %d в printf
        void read(ref int x);
        //Формат вводимых данных должен соответствовать %le
        void read(ref double x);
        //Формат вводимых данных должен соответствовать %c
        void read(ref char x);
        //Формат вводимых данных должен соответствовать %c
        void read(ref string x);
        //Формат вводимых данных должен соответствовать %c
        void read(ref byte x);
        //Формат вводимых данных должен соответствовать %hhi
        void read(ref sbyte x);
        //Формат вводимых данных должен соответствовать %hi
        void read(ref short x);
        //Формат вводимых данных должен соответствовать %hu
        void read(ref ushort x);
        //Формат вводимых данных должен соответствовать %u
        void read(ref uint x);
        //Формат вводимых данных должен соответствовать %li
        void read(ref long x);
        //Формат вводимых данных должен соответствовать %lu
        void read(ref ulong x);
        //Формат вводимых данных должен соответствовать %e
        void read(ref float x);
        //Ввод корректных значений true/false
        void read(ref bool x);
        /// <summary>
        /// This overload has no format comment; the implementation decides what text is accepted.
        /// </summary>
        void read(ref BigInteger x);

        //Перевод строки
        void readln();
        //Прочитать строку с устройства ввода
        string ReadLine();
        string ReadLexem();

        //Вывод объекта на устройство вывода
        void write(object obj);
        //Печать по адресу
        void write(void* p);
        //Переход на следующую строку
        void writeln();
    }
}
