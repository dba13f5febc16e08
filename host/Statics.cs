using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Host
{
    /// <summary>
    /// A new start of the program in the same process: the static fields of the game and of the
    /// stand-ins go back to the values they had before the first start, as in a new process.
    /// </summary>
    static class Statics
    {
        static List<(FieldInfo field, object value)> s_initial;

        public static void Restore()
        {
            if (s_initial == null)
            {
                s_initial = Fields().Select(f => (f, f.GetValue(null))).ToList();
                return;
            }
            foreach (var (field, value) in s_initial) field.SetValue(null, value);
        }

        static IEnumerable<FieldInfo> Fields()
        {
            var assemblies = new[] { typeof(GameManager).Assembly, typeof(UnityEngine.Engine).Assembly };
            var types = new HashSet<Type>();
            foreach (var t in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    if (!b.ContainsGenericParameters) types.Add(b);
            return types.Where(t => t.Namespace != "UnityEngine" && t.Namespace != "UnityEngine.SceneManagement")
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
        }
    }
}
