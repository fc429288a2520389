using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using LANNOTRA;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The control joined as the example host joins it: the stand-in on loopback, a CIO linked to
    /// it, and AOCtrl in a shown Form. EventCenter's reports are collected.
    /// </summary>
    class Panel : IDisposable
    {
        public readonly ModuleStub Stub;
        public readonly CIO IO;
        public readonly AOCtrl Ctrl;
        public readonly List<string> Reports = new List<string>();
        readonly TcpClient client = new TcpClient();
        readonly Form form = new Form();

        public Panel(ModuleStub stub, string id, byte tt, byte ff, bool offline = false, byte[] codes = null)
        {
            Stub = stub;
            client.Connect(IPAddress.Loopback, stub.Start(0));
            IO = new CIO(client.GetStream());
            IO.module.ID = id;
            IO.module.Address = stub.Address;
            IO.module.aoCh = (short)stub.Output.Length;
            IO.TT = tt;
            IO.FF = ff;
            EventCenter.Reported += Report;
            Ctrl = new AOCtrl(IO, offline, codes != null, codes);
            form.Controls.Add(Ctrl);
            form.Show();
        }

        void Report(string message, string title)
        {
            Reports.Add(title);
        }

        /// <summary>
        /// The index picks among controls of one name: AOVal names the AO value label, then the
        /// readback label.
        /// </summary>
        public T Get<T>(string name, int index = 0) where T : Control
        {
            return (T)Ctrl.Controls.Find(name, false)[index];
        }

        public void Output(int ch, string text)
        {
            Get<TextBox>("txtAO" + ch).Text = text;
            Get<Button>("AO" + ch).PerformClick();
        }

        public void Dispose()
        {
            EventCenter.Reported -= Report;
            form.Close();
            client.Close();
        }
    }
}
