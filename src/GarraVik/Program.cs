/*
 * Enables visual styles and runs a Login form as the main window; public static fields hold values
 * any class can read or set.
 */
using System;
using System.Windows.Forms;

namespace GarraVik {
    public static class Program {
        public static string myIP;
        public static string myExtension;
        public static string PID;
        public static string CampaignId;
        public static string Agent_Name;

        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Login());
        }
    }
}
