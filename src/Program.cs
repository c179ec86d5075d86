using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace SmartCancerWindows
{
    static class Program
    {
        /// <summary>
        /// Opens one report: the form's class name, then its constructor's arguments, for example
        /// EMT3034 2024-01-01 2024-12-31 true 0 Аймгаар.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Type form = typeof(Program).Assembly.GetTypes().Single(t => t.Name == args[0]);
            var constructor = form.GetConstructors().Single(c => c.GetParameters().Length == args.Length - 1);
            object[] values = constructor.GetParameters()
                .Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            Application.Run((Form)constructor.Invoke(values));
        }
    }
}
