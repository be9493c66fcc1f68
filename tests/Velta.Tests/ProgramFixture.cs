using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Datev.Framework.WorkItemModel;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace Velta.Tests
{
    /// <summary>
    /// Starts the program's services once, as Program.Main does, on a fresh copy of the build
    /// output's DALTEVO folder (DALTEVO_ROOT) and with user settings in a fresh folder; the tests
    /// that use it run one after another.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public ProgramFixture()
        {
            Dir = Path.Combine(Path.GetTempPath(), "velta-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALTEVO");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Dir, "DALTEVO", file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", Path.Combine(Dir, "DALTEVO"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "data"));

            Globals.Init(new WorkItem(), InitType.Everything);
            Common.StartUp();
            NuKoChecks.EnsureNuKo();
        }

        public string Dir { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", null);
            Directory.Delete(Dir, true);
        }

        /// <summary>A private field of a form (its controls).</summary>
        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Runs a private event handler of a form, as a click or pick does.</summary>
        public static void Handle(object form, string handler, object sender = null)
        {
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { sender, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>The program's user settings (Properties.Settings.Default).</summary>
        public static System.Configuration.ApplicationSettingsBase Settings
        {
            get
            {
                Type settings = typeof(Common).Assembly.GetType("De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Settings");
                return (System.Configuration.ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null);
            }
        }
    }

    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
