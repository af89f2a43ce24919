/*
 * Start clears two LED states; OnTimer1 and OnTimer2 each pass their state to SetBit, then flip it
 * between 0 and 1.
 */
using System;
using PicLibrary;

namespace usercode
{
    [UserCode]
    public class usercode
    {
        /// <summary>
        /// Pin numbers follow PicLibrary's bank × 10 + bit scheme: 20 and 21 are bits 0 and 1 of
        /// port C.
        /// </summary>
        public const int LED_RED = 20;
        public const int LED_GRN = 21;

        public static byte RedState;
        public static byte GreenState;
        public static void Start()
        {
            RedState=0;
            GreenState=0;
        }

        public static void OnTimer1()
        {
            PicLibrary.PicLibrary.SetBit(LED_RED, RedState);
            RedState = (byte)(RedState ^ 1);
        }

        public static void OnTimer2()
        {
            PicLibrary.PicLibrary.SetBit(LED_GRN, GreenState);
            GreenState = (byte)(GreenState ^ 1);
        }
    }

    public class UserCodeAttribute : Attribute
    {
        public UserCodeAttribute()
        {
        }
    }
}
