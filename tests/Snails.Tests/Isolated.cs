using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Snails.Tests
{
    /// <summary>
    /// Runs a test body in a fresh copy of the game, its stand-ins and the host, loaded into an
    /// AssemblyLoadContext of its own, so that the game's static state starts anew for each test,
    /// as it does for each start of the program.
    /// </summary>
    public static class Isolated
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(Isolated).Assembly.Location);

        private sealed class GameContext : AssemblyLoadContext
        {
            public GameContext() : base("game", isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name.StartsWith("xunit", StringComparison.Ordinal))
                {
                    return null;
                }
                string path = Path.Combine(Dir, name.Name + ".dll");
                bool own = File.Exists(path) && !File.Exists(Path.Combine(RuntimeDirectory(), name.Name + ".dll"));
                return own ? LoadFromAssemblyPath(path) : null;
            }

            private static string RuntimeDirectory()
            {
                return Path.GetDirectoryName(typeof(object).Assembly.Location);
            }
        }

        /// <summary>Runs <paramref name="body"/> (a lambda that captures nothing) in a fresh game.</summary>
        public static void Run(Action body)
        {
            Invoke(body.Method);
        }

        /// <summary>The same, handing the body a string from outside (a file that outlives one run).</summary>
        public static void Run(Action<string> body, string argument)
        {
            Invoke(body.Method, argument);
        }

        private static void Invoke(MethodInfo method, params object[] arguments)
        {
            GameContext context = new GameContext();
            try
            {
                Assembly tests = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
                MethodBase copy = tests.ManifestModule.ResolveMethod(method.MetadataToken);
                object target = copy.IsStatic ? null : RuntimeHelpers.GetUninitializedObject(copy.DeclaringType);
                copy.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }
    }
}
