// Stand-in for the web framework (Welririx.Core): only the members that the applet calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Welririx.Core
{
    /// <summary>The outcome of a call: Success, NoDataFound (a success with no row) or Failure.</summary>
    public sealed class Result
    {
        public static readonly Result Success = new Result(0);
        public static readonly Result NoDataFound = new Result(1);
        public static readonly Result Failure = new Result(2);

        private readonly int m_level;

        private Result(int level)
        {
            m_level = level;
        }

        public bool IsSuccess { get { return m_level < 2; } }

        public bool IsNoDataFound { get { return m_level == 1; } }

        /// <summary>Keeps the worse of the two outcomes.</summary>
        public static Result operator +(Result a, Result b)
        {
            return a.m_level >= b.m_level ? a : b;
        }
    }

    public static class Converter
    {
        public static string CastToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }
    }

    /// <summary>The signed-in user, with the access ids the host was started with.</summary>
    public class User
    {
        private readonly HashSet<int> m_access;

        public User(IEnumerable<int> accessIds)
        {
            m_access = new HashSet<int>(accessIds);
        }

        public bool HasAccess(int id)
        {
            return m_access.Contains(id);
        }
    }

    public static class ServerApplication
    {
        private static bool m_binLoaded;

        /// <summary>Creates the class of that full name from the loaded assemblies, loading the
        /// application's folder once as a web server loads its bin; null when there is none.</summary>
        public static object NewComponent(string typeName, object owner, User user)
        {
            Type type = FindType(typeName);
            if (type == null && !m_binLoaded)
            {
                m_binLoaded = true;
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    try { Assembly.LoadFrom(file); } catch (Exception) { }
                }
                type = FindType(typeName);
            }
            return type == null ? null : Activator.CreateInstance(type);
        }

        private static Type FindType(string typeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
