/*
 * Configuration of one installed component: its folders under the configuration root. The root
 * is the environment variable DALTEVO_ROOT, else the DALTEVO folder next to the program. A
 * component counts as installed when the folder <root>/<component id> exists; for any other id
 * the constructor throws (NuKo relies on that to tell installed components apart).
 */
using System;
using System.IO;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public interface IConfigDBNet
    {
        string ComponentId { get; }

        string RegVersion { get; }
    }

    public class ConfigDBNet : IConfigDBNet
    {
        private readonly string _componentDir;

        public ConfigDBNet(ConfigDBCompSpec spec)
        {
            string root = Environment.GetEnvironmentVariable("DALTEVO_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALTEVO");
            _componentDir = Path.Combine(root, spec.ComponentId);
            if (!Directory.Exists(_componentDir))
                throw new DirectoryNotFoundException("Komponente " + spec.ComponentId + " ist nicht installiert: " + _componentDir);
            ComponentId = spec.ComponentId;
            RegVersion = spec.RegistryVersion;
        }

        public string ComponentId { get; }

        public string RegVersion { get; }

        public string KonfigDir => Path.Combine(_componentDir, "Konfig");

        public string CurrentActiveDataDir => Path.Combine(_componentDir, "Daten");

        public string LogDir => Path.Combine(_componentDir, "Log");
    }

    /// <summary>
    /// Names a component: id, data category and registry version.
    /// </summary>
    public class ConfigDBCompSpec
    {
        public ConfigDBCompSpec(string componentId, string dataCategory, string registryVersion)
        {
            ComponentId = componentId;
            DataCategory = dataCategory;
            RegistryVersion = registryVersion;
        }

        public string ComponentId { get; }

        public string DataCategory { get; }

        public string RegistryVersion { get; }

        /// <summary>
        /// The PWS base component (NuKo.PWS_BASIS_ID), which holds the rights file in its Konfig folder.
        /// </summary>
        public static ConfigDBCompSpec GetPWSSpec()
        {
            return new ConfigDBCompSpec(NuKo.PWS_BASIS_ID, "Data", "1.0");
        }
    }
}
