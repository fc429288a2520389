    using System;
    using System.Globalization;

     namespace LANNOTRA
     {
        /// <summary>
        /// Analog-output commands of the ASCII protocol. AA is the module address and N the
        /// channel as one hex digit; each method returns Protocol.Command's status. Data goes in
        /// the format given: 0 "+05.000", 1 "+050.00", 2 two's-complement hex of three digits
        /// for IDs containing 21 or 22 and four for others.
        /// </summary>
        public static class AOProtocol
        {
            /// <summary>
            /// A channel of -1, or any channel of a 7021, which has one, is sent with no digit.
            /// </summary>
            static string Ch(CIO io, short chIndex)
            {
                if (chIndex < 0 || io.module.ID.IndexOf("7021") >= 0)
                    return string.Empty;
                return chIndex.ToString("X");
            }

            static string ToData(CIO io, byte dataFormat, float fVal, short hVal)
            {
                if (dataFormat < 2)
                    return (fVal < 0 ? "-" : "+") + Math.Abs(fVal).ToString(dataFormat == 0 ? "00.000" : "000.00", CultureInfo.InvariantCulture);
                if (io.module.ID.IndexOf("21") >= 0 || io.module.ID.IndexOf("22") >= 0)
                    return (hVal & 0xFFF).ToString("X3");
                return ((ushort)hVal).ToString("X4");
            }

            /// <summary>
            /// Sends cmd and, on a good reply, reads the data after "!AA" in the format given:
            /// hex into hVal, otherwise into fVal.
            /// </summary>
            static short Read(CIO io, ref CmdDebug cd, string cmd, byte dataFormat, ref float fVal, ref int hVal)
            {
                string reply;
                short ret = Protocol.Command(io, ref cd, cmd, out reply);
                if (ret == 0)
                {
                    if (dataFormat == 2)
                        hVal = Convert.ToInt32(reply.Substring(3), 16);
                    else
                        fVal = float.Parse(reply.Substring(3), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                return ret;
            }

            /// <summary>
            /// Outputs the value, then sends storeCmd, which stores the module's current output.
            /// </summary>
            static short WriteAndStore(CIO io, ref CmdDebug cd, short chIndex, byte dataFormat, float fVal, short hVal, string storeCmd)
            {
                string reply;
                short ret = Write_AO(io, ref cd, chIndex, dataFormat, fVal, hVal);
                if (ret == 0)
                    ret = Protocol.Command(io, ref cd, storeCmd, out reply);
                return ret;
            }

            /// <summary>
            /// #AAN(data) outputs the value; the module answers '>'.
            /// </summary>
            public static short Write_AO(CIO io, ref CmdDebug cd, short chIndex, byte dataFormat, float fVal, short hVal)
            {
                string reply;
                return Protocol.Command(io, ref cd, "#" + io.module.Address + Ch(io, chIndex) + ToData(io, dataFormat, fVal, hVal), out reply);
            }

            /// <summary>
            /// $AA6N reads the last output command.
            /// </summary>
            public static short Read_LastAO(CIO io, ref CmdDebug cd, short chIndex, byte dataFormat, ref float fVal, ref int hVal)
            {
                return Read(io, ref cd, "$" + io.module.Address + "6" + Ch(io, chIndex), dataFormat, ref fVal, ref hVal);
            }

            /// <summary>
            /// $AA8N reads back the current output.
            /// </summary>
            public static short Read_AO(CIO io, ref CmdDebug cd, short chIndex, byte dataFormat, ref float fVal, ref int hVal)
            {
                return Read(io, ref cd, "$" + io.module.Address + "8" + Ch(io, chIndex), dataFormat, ref fVal, ref hVal);
            }

            /// <summary>
            /// $AA4N stores the current output as the power-on value, so the value is output first.
            /// </summary>
            public static short SetPowerOn_AO(CIO io, ref CmdDebug cd, byte dataFormat, short chIndex, short hVal, float fVal)
            {
                return WriteAndStore(io, ref cd, chIndex, dataFormat, fVal, hVal, "$" + io.module.Address + "4" + Ch(io, chIndex));
            }

            /// <summary>
            /// $AA7N reads the power-on value.
            /// </summary>
            public static short GetPowerOn_AO(CIO io, ref CmdDebug cd, byte dataFormat, short chIndex, ref float fVal, ref int hVal)
            {
                return Read(io, ref cd, "$" + io.module.Address + "7" + Ch(io, chIndex), dataFormat, ref fVal, ref hVal);
            }

            /// <summary>
            /// ~AA5N stores the current output as the safe value, so the value is output first.
            /// </summary>
            public static short SetSafeValue_AO(CIO io, ref CmdDebug cd, byte dataFormat, short chIndex, short hVal, float fVal)
            {
                return WriteAndStore(io, ref cd, chIndex, dataFormat, fVal, hVal, "~" + io.module.Address + "5" + Ch(io, chIndex));
            }

            /// <summary>
            /// ~AA4N reads the safe value.
            /// </summary>
            public static short GetSafeValue_AO(CIO io, ref CmdDebug cd, byte dataFormat, short chIndex, ref float fVal, ref int hVal)
            {
                return Read(io, ref cd, "~" + io.module.Address + "4" + Ch(io, chIndex), dataFormat, ref fVal, ref hVal);
            }

            /// <summary>
            /// $AA9N answers !AATS: the type code in hex, then the slew-rate code as one hex digit.
            /// </summary>
            public static short GetAOTypeSlew(CIO io, ref CmdDebug cd, short chIndex, ref byte typeCode, ref byte slewRate)
            {
                string reply;
                short ret = Protocol.Command(io, ref cd, "$" + io.module.Address + "9" + Ch(io, chIndex), out reply);
                if (ret == 0)
                {
                    typeCode = Convert.ToByte(reply.Substring(3, reply.Length - 4), 16);
                    slewRate = Convert.ToByte(reply.Substring(reply.Length - 1), 16);
                }
                return ret;
            }

            /// <summary>
            /// $AA9NTS sets the type code and slew-rate code.
            /// </summary>
            public static short SetAOTypeSlew(CIO io, ref CmdDebug cd, short chIndex, byte typeCode, byte slewRate)
            {
                string reply;
                return Protocol.Command(io, ref cd, "$" + io.module.Address + "9" + Ch(io, chIndex) + typeCode.ToString("X") + slewRate.ToString("X"), out reply);
            }

            /// <summary>
            /// $AAB answers !AAXX, the open-wire bits in hex with bit i for channel i.
            /// </summary>
            public static short GetChWiringStatus(CIO io, ref CmdDebug cd, ref uint wiring, byte[] bitArr)
            {
                string reply;
                short ret = Protocol.Command(io, ref cd, "$" + io.module.Address + "B", out reply);
                if (ret == 0)
                {
                    wiring = Convert.ToUInt32(reply.Substring(3), 16);
                    Protocol.toBinary(wiring, io.module.aoCh, bitArr);
                }
                return ret;
            }
        }
    }
