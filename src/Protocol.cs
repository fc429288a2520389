    using System.IO;
    using System.Text;

     namespace LANNOTRA
     {
        public static class Protocol
        {
            /// <summary>
            /// bits[i] takes bit i of value, for i below count.
            /// </summary>
            public static void toBinary(uint value, short count, byte[] bits)
            {
                for (int i = 0; i < count; i++)
                    bits[i] = (byte)((value >> i) & 1);
            }

            /// <summary>
            /// Sends cmd and a CR on the link and reads the reply up to its CR; both are recorded
            /// in cd. Returns 0 for a reply that starts with '!' or '>', 1 for any other reply,
            /// such as '?', and -1 when no reply comes before the link's read timeout.
            /// </summary>
            public static short Command(CIO io, ref CmdDebug cd, string cmd, out string reply)
            {
                cd.Command = cmd;
                byte[] buf = Encoding.ASCII.GetBytes(cmd + "\r");
                io.link.Write(buf, 0, buf.Length);
                StringBuilder sb = new StringBuilder();
                try
                {
                    int b;
                    while ((b = io.link.ReadByte()) >= 0 && b != '\r')
                        sb.Append((char)b);
                }
                catch (IOException)
                {
                }
                reply = cd.Reply = sb.ToString();
                if (reply.Length == 0)
                    return -1;
                return (short)(reply[0] == '!' || reply[0] == '>' ? 0 : 1);
            }
        }
    }
