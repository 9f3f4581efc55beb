using System.Reflection;

namespace EldaVan.Tests
{
    /// <summary>Reaches the window's own fields and handlers, as its controls do.</summary>
    static class Private
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

        public static void Set(object o, string name, object value) => o.GetType().GetField(name, Any).SetValue(o, value);

        public static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, Any).Invoke(o, args);

        /// <summary>Opens a wall file in the main window as its XML dialog does.</summary>
        public static void OpenWallFile(SakaForm form, string path)
        {
            Set(form, "_openXMLFileDialog", new System.Windows.Forms.OpenFileDialog { FileName = path });
            Call(form, "OpenXMLFileDialog_FileOk", null, null);
        }
    }
}
