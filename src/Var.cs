    using System;
    using System.Globalization;

     namespace LANNOTRA
     {
        public static class Var
        {
            /// <summary>
            /// Range names indexed by type code, one entry per byte value. The AO codes 0x30 to
            /// 0x35 follow ToAOFloat's cases 0 to 5; other entries are empty.
            /// </summary>
            public static readonly string[] gsRangeCode = RangeCodes();
            /// <summary>
            /// Slew-rate names indexed by slew-rate code: 0 is immediate, and each code from 1 up
            /// doubles the rate of the one before.
            /// </summary>
            public static readonly string[] gsSlewRate_Voltage = SlewRates(0.0625, " V/s");
            public static readonly string[] gsSlewRate_Current = SlewRates(0.125, " mA/s");

            static string[] RangeCodes()
            {
                string[] names = new string[256];
                for (int i = 0; i < names.Length; i++)
                    names[i] = string.Empty;
                new string[] { "0~20mA", "4~20mA", "0~10V", "-10~+10V", "0~+5V", "-5~+5V" }.CopyTo(names, 0x30);
                return names;
            }

            static string[] SlewRates(double first, string unit)
            {
                string[] names = new string[15];
                names[0] = "Immediate";
                for (int i = 1; i < names.Length; i++)
                    names[i] = (first * Math.Pow(2, i - 1)).ToString(CultureInfo.InvariantCulture) + unit;
                return names;
            }
        }
    }
