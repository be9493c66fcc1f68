using System;
using System.IO;
using Xunit;

namespace LAUD.Tests
{
    /// <summary>
    /// A fresh configuration root (copy of the build output's DALTEVO folder) named by DALTEVO_ROOT
    /// while a test runs; the tests that use it run one after another.
    /// </summary>
    public sealed class TempRoot : IDisposable
    {
        public TempRoot()
        {
            Dir = Path.Combine(Path.GetTempPath(), "daltevo-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALTEVO");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Dir, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", Dir);
        }

        public string Dir { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", null);
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("DALTEVO_ROOT", DisableParallelization = true)]
    public class TempRootCollection { }
}
