using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace CardReader.Tests
{
    /// <summary>
    /// Reaches a form's own controls and handlers, which the designer code keeps private.
    /// </summary>
    static class Reflect
    {
        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        /// <summary>
        /// Calls a private method; an event handler given fewer than its two arguments gets a null sender and empty args.
        /// </summary>
        public static object Call(object o, string name, params object[] args)
        {
            MethodInfo m = o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            ParameterInfo[] ps = m.GetParameters();
            args = args ?? new object[] { null };
            if (ps.Length == 2 && typeof(EventArgs).IsAssignableFrom(ps[1].ParameterType) && args.Length < 2)
                args = new object[] { args.Length > 0 ? args[0] : null, EventArgs.Empty };
            return m.Invoke(o, args);
        }

        /// <summary>
        /// Answers a shown file dialog (under Mono a Form nested in CommonDialog) with a file name; other forms are left alone.
        /// </summary>
        public static void SaveAs(Form f, string file)
        {
            if (f.GetType().DeclaringType != typeof(CommonDialog) || !f.Visible)
                return;
            f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            ((Button)f.AcceptButton).PerformClick();
        }
    }
}
