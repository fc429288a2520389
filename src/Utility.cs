     namespace LANNOTRA
     {
        public static class Utility
        {
            /// <summary>
            /// Upper-case hex padded to digits, so Hex(0x31, 2) gives "31".
            /// </summary>
            public static string Hex(int value, int digits)
            {
                return value.ToString("X" + digits);
            }

            /// <summary>
            /// The digits of the firmware string as one number, so "A1.05" gives 105.
            /// </summary>
            public static int ToFirmware(string firmware)
            {
                string digits = string.Empty;
                foreach (char c in firmware)
                    if (char.IsDigit(c))
                        digits += c;
                return digits.Length == 0 ? 0 : int.Parse(digits);
            }
        }
    }
