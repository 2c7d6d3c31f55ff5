using System.Reflection;
using System.Windows.Forms;

namespace ProductionFlashing.Tests
{
    /// <summary>
    /// Reaches the form's designer fields and private handlers, as the designer and the pen
    /// events do.
    /// </summary>
    static class Helpers
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

        public static object Find(object owner, string field)
        {
            return owner.GetType().GetField(field, Any).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, Any).Invoke(owner, args);
        }
    }
}
