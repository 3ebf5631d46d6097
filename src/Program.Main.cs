/*
 * The program's start. (Program.cs holds an older copy of Panel_IMU and stays out of the build.)
 */
using System;
using System.Windows.Forms;

namespace CyteTo
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
