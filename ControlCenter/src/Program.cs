using System;
using System.Windows.Forms;

namespace ControlCenter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The communication log goes to the console.
            log4net.Config.BasicConfigurator.Configure();
            Application.Run(new MainForm());
        }
    }
}
