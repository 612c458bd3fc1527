// Does the host program's part, which can't be had here: creates one plug-in, shows its setting
// panel in a window and passes each line typed on the console to Filtering.
using System;
using System.Threading;
using System.Windows;
using Yukarinette;

namespace PluginHost
{
    public static class Program
    {
        /// <summary>
        /// Starts the HTTP plug-in, or the OBS plug-in when the first argument is "obs".
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            IYukarinetteFilterInterface plugin;
            if (args.Length > 0 && args[0] == "obs")
            {
                plugin = new OBSPlugin.FilterPluginSample();
            }
            else
            {
                plugin = new HTTPPlugin.FilterPluginSample();
            }

            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine(plugin.Filtering(line, new YukarinetteWordDetailData[0]).Text);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            new Application().Run(new Window { Title = plugin.Name, Content = plugin.GetSettingUserControl() });
        }
    }
}
