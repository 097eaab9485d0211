/*
 * Starts the WPF application by hand. It first reads a language ID from the machine registry and,
 * if the value is usable, applies it as the UI culture of the main thread. It then builds the
 * XAML-defined resources, merges the string dictionary from this assembly's Resources folder into
 * the application resources, and enters the message loop.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Security.Permissions;

namespace UHDBDCheckTool
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, ControlAppDomain = true)]
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            // Init runs before InitializeComponent and the dictionary merge, so the culture is
            // already set on this thread when the resources load.
            app.Init();
            app.InitializeComponent();

            var executingAssembly = Assembly.GetExecutingAssembly();
            // ScopeName is the module file name; for example, a module named Tool.exe gives Tool,
            // which the pack URI then uses as the assembly component name.
            var filename = Path.GetFileNameWithoutExtension(executingAssembly.ManifestModule.ScopeName);
            ResourceDictionary resourceDict = new ResourceDictionary();
            resourceDict.Source = new Uri(string.Format("pack://application:,,,/{0};Component/Resources/Resources_String.xaml", filename), UriKind.Absolute);
            Current.Resources.MergedDictionaries.Add(resourceDict);


            app.Run();
        }

        void Init()
        {
            GetLanguageoutofRegistry();
        }

        void GetLanguageoutofRegistry()
        {
            string regKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Cyrofen\\UltraHDBlurayCheckTool";
            // GetValue returns null when the key is absent, and the " " default when only the
            // value is absent. That default fails parsing, so the culture stays unchanged.
            var result = Microsoft.Win32.Registry.GetValue(regKey, "LanguageID", " ");
            if (result != null && result is int)
            {
                int LCID = (int)result;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(LCID);
            }

            // A string value counts only if it parses as an integer; for example, "1033" sets
            // culture 1033. An LCID with no matching culture makes the CultureInfo constructor
            // throw, and nothing here catches it.
            if (result != null && result is string)
            {
                int LCID = 0x409;
                if (Int32.TryParse(result as string, out LCID))
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(LCID);
                }
            }
        }
    }
}
