    // Example host: starts AOCtrl for one module the way the program around it would.
    // Usage: Example.exe HOST PORT ID ADDRESS AOCH TT FF online|offline [TYPES]
    //   TT and FF in hex; TYPES, the hex type codes that each channel may take, comma-separated,
    //   are given for modules with per-channel types.
    using System;
    using System.Net.Sockets;
    using System.Windows.Forms;

     namespace LANNOTRA
     {
        static class Program
        {
            [STAThread]
            static void Main(string[] args)
            {
                TcpClient client = new TcpClient(args[0], int.Parse(args[1]));
                CIO io = new CIO(client.GetStream());
                io.module.ID = args[2];
                io.module.Address = args[3];
                io.module.aoCh = short.Parse(args[4]);
                io.TT = Convert.ToByte(args[5], 16);
                io.FF = Convert.ToByte(args[6], 16);
                byte[] codes = null;
                if (args.Length > 8)
                    codes = Array.ConvertAll(args[8].Split(','), s => Convert.ToByte(s, 16));

                EventCenter.Reported += (message, title) => MessageBox.Show(message, title);
                AOCtrl ctrl = new AOCtrl(io, args[7] == "offline", codes != null, codes);
                Form form = new Form();
                form.Text = io.module.ID + " analog output";
                form.ClientSize = ctrl.Size;
                form.Controls.Add(ctrl);

                Timer timer = new Timer();
                timer.Interval = 1000;
                timer.Tick += (sender, e) => ctrl.UpdateAO();
                timer.Start();
                Application.Run(form);
            }
        }
    }
