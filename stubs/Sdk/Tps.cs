// Stand-in for the pendant SDK's view framework pieces: the view interfaces, assembly loading,
// exception tracing, the trace and the resource manager.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

using ABB.Robotics.Dcl;

namespace ABB.Robotics.Tps.Taf
{
    /// <summary>
    /// Installed and uninstalled by the view framework.
    /// </summary>
    public interface ITpsViewSetup
    {
        bool Install(object sender, object data);
        void Uninstall();
    }

    /// <summary>
    /// Told by the view framework when the view comes to the front or leaves it.
    /// </summary>
    public interface ITpsViewActivation
    {
        void Activate();
        void Deactivate();
    }

    /// <summary>
    /// Traces exceptions that a view handled.
    /// </summary>
    public static class ExceptionHelp
    {
        public static void TraceHandledSystemExceptions(object sender, string method, Exception e)
        {
            NetTrace.Write(sender.GetType().Name + "." + method + ": " + e + "\n");
        }
    }
}

namespace ABB.Robotics.Taf.Base
{
    /// <summary>
    /// Loads an assembly that lies beside the plug-in.
    /// </summary>
    public static class TafAssembly
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly Load(string fileName)
        {
            string folder = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            return Assembly.LoadFrom(Path.Combine(folder, fileName));
        }
    }
}

namespace ABB.Robotics.Dcl
{
    /// <summary>
    /// The pendant's trace: here the .NET trace.
    /// </summary>
    public static class NetTrace
    {
        public static void Write(string text)
        {
            Trace.Write(text);
        }
    }
}

namespace ABB.Robotics.Tps.Resources
{
    /// <summary>
    /// Reads strings and embedded images of an assembly; without arguments, the pendant's own
    /// images.
    /// </summary>
    public class TpsResourceManager
    {
        private readonly ResourceManager _strings;
        private readonly Assembly _assembly;

        public TpsResourceManager()
        {
            _assembly = typeof(TpsResourceManager).Assembly;
        }

        public TpsResourceManager(string baseName, Assembly assembly)
        {
            _strings = new ResourceManager(baseName, assembly);
            _assembly = assembly;
        }

        public string GetString(string name)
        {
            return _strings.GetString(name);
        }

        /// <summary>
        /// The image embedded under that name, or null.
        /// </summary>
        public Image GetImage(string name)
        {
            using (Stream stream = _assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    return null;
                }
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}
