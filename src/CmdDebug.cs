     namespace LANNOTRA
     {
        /// <summary>
        /// The record of one command: its name, the command sent and the reply received.
        /// </summary>
        public class CmdDebug
        {
            public string Name;
            public string Command = string.Empty;
            public string Reply = string.Empty;

            public CmdDebug(string name)
            {
                Name = name;
            }
        }
    }
