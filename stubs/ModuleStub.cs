    // Stand-in for the device: one analog-output module behind a serial-to-TCP link, not the
    // real module. It answers the ASCII commands that AOProtocol sends from the state below.
    // Usage: ModuleStub.exe PORT ADDRESS CHANNELS FORMAT TYPES OPENWIRE
    //   PORT 0 takes a free one; FORMAT 0 engineering, 1 percent, 2 hex; TYPES the hex type code
    //   of each channel, comma-separated (one code serves every channel); OPENWIRE hex bits.
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

     namespace LANNOTRA
     {
        public class ModuleStub
        {
            public string Address;
            /// <summary>
            /// Per channel: the last output data as sent, the power-on and safe data, the type
            /// code and the slew-rate code.
            /// </summary>
            public string[] Output;
            public string[] PowerOn;
            public string[] Safe;
            public byte[] Type;
            public byte[] Slew;
            public uint OpenWire;

            public ModuleStub(string address, int channels, int dataFormat, byte[] types, uint openWire)
            {
                string zero = dataFormat == 0 ? "+00.000" : dataFormat == 1 ? "+000.00" : "0000";
                Address = address;
                Output = new string[channels];
                PowerOn = new string[channels];
                Safe = new string[channels];
                Type = new byte[channels];
                Slew = new byte[channels];
                for (int i = 0; i < channels; i++)
                {
                    Output[i] = PowerOn[i] = Safe[i] = zero;
                    Type[i] = types[i % types.Length];
                }
                OpenWire = openWire;
            }

            /// <summary>
            /// The reply to one command, without its CR. A module with one channel takes its
            /// commands with no channel digit.
            /// </summary>
            public string Answer(string cmd)
            {
                string ok = "!" + Address;
                try
                {
                    if (cmd.Substring(1, 2) != Address)
                        return "?" + Address;
                    string rest = cmd.Substring(3);
                    if (cmd == "$" + Address + "B")
                        return ok + OpenWire.ToString("X2");
                    if (cmd[0] == '#')
                    {
                        int ch = Channel(ref rest);
                        Output[ch] = rest;
                        return ">";
                    }
                    char op = rest[0];
                    rest = rest.Substring(1);
                    int n = Channel(ref rest);
                    if (cmd[0] == '$' && (op == '6' || op == '8') && rest == "")
                        return ok + Output[n];
                    if (cmd[0] == '$' && op == '7' && rest == "")
                        return ok + PowerOn[n];
                    if (cmd[0] == '$' && op == '4' && rest == "")
                    {
                        PowerOn[n] = Output[n];
                        return ok;
                    }
                    if (cmd[0] == '$' && op == '9' && rest == "")
                        return ok + Type[n].ToString("X") + Slew[n].ToString("X");
                    if (cmd[0] == '$' && op == '9' && rest.Length >= 2)
                    {
                        Type[n] = Convert.ToByte(rest.Substring(0, rest.Length - 1), 16);
                        Slew[n] = Convert.ToByte(rest.Substring(rest.Length - 1), 16);
                        return ok;
                    }
                    if (cmd[0] == '~' && op == '4' && rest == "")
                        return ok + Safe[n];
                    if (cmd[0] == '~' && op == '5' && rest == "")
                    {
                        Safe[n] = Output[n];
                        return ok;
                    }
                }
                catch (Exception)
                {
                }
                return "?" + Address;
            }

            /// <summary>
            /// Takes the channel digit off the front of rest, or gives 0 for a one-channel module.
            /// </summary>
            int Channel(ref string rest)
            {
                if (Output.Length == 1)
                    return 0;
                int ch = Convert.ToInt32(rest.Substring(0, 1), 16);
                rest = rest.Substring(1);
                if (ch >= Output.Length)
                    throw new ArgumentOutOfRangeException("rest");
                return ch;
            }

            /// <summary>
            /// Listens on 127.0.0.1 at port, 0 for a free one, and returns the port. Each link is
            /// served on a background thread, one command per CR.
            /// </summary>
            public int Start(int port)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                Thread accept = new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Thread serve = new Thread(() => Serve(client));
                        serve.IsBackground = true;
                        serve.Start();
                    }
                });
                accept.IsBackground = true;
                accept.Start();
                return ((IPEndPoint)listener.LocalEndpoint).Port;
            }

            void Serve(TcpClient client)
            {
                using (NetworkStream stream = client.GetStream())
                {
                    StringBuilder cmd = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != '\r')
                        {
                            cmd.Append((char)b);
                            continue;
                        }
                        byte[] reply = Encoding.ASCII.GetBytes(Answer(cmd.ToString()) + "\r");
                        stream.Write(reply, 0, reply.Length);
                        cmd.Clear();
                    }
                }
            }

            static void Main(string[] args)
            {
                ModuleStub stub = new ModuleStub(args[1], int.Parse(args[2]), int.Parse(args[3]),
                    Array.ConvertAll(args[4].Split(','), s => Convert.ToByte(s, 16)), Convert.ToUInt32(args[5], 16));
                Console.WriteLine("Module stand-in listening on 127.0.0.1:" + stub.Start(int.Parse(args[0])));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
