    using System.IO;

     namespace LANNOTRA
     {
        /// <summary>
        /// One module on the bus and the open link to it. FF is the data-format byte, whose low
        /// two bits are 0 engineering units, 1 percent of range, 2 two's-complement hex. TT is the
        /// module's type code. useProtocol 0 is the ASCII command protocol of AOProtocol.
        /// </summary>
        public class CIO
        {
            public ModuleInfo module = new ModuleInfo();
            public byte TT;
            public byte FF;
            public int useProtocol = 0;
            public Stream link;

            /// <summary>
            /// The link gets a read timeout, so a module that does not answer gives no reply.
            /// </summary>
            public CIO(Stream link)
            {
                this.link = link;
                if (link.CanTimeout)
                    link.ReadTimeout = 1000;
            }
        }

        public class ModuleInfo
        {
            public string ID = string.Empty;
            /// <summary>
            /// The module's bus address as two hex digits, as every command carries it.
            /// </summary>
            public string Address = "01";
            public short aoCh;
            public short aiCh;
            public short diCh;
            public short doCh;
            public string Firmware = string.Empty;
        }
    }
