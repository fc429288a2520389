    using System;

     namespace LANNOTRA
     {
        /// <summary>
        /// Error reports of the controls. The host subscribes to Reported; with no subscriber a
        /// report goes nowhere.
        /// </summary>
        public static class EventCenter
        {
            public static event Action<string, string> Reported;

            public static void Raise(string message, string title)
            {
                Action<string, string> handler = Reported;
                if (handler != null)
                    handler(message, title);
            }
        }
    }
