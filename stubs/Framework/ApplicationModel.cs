/*
 * Stand-in for the host application framework (Datev.Framework.ApplicationModel, .WorkItemModel,
 * .ConfigurationModel), with only what the 004 receiver's Program uses: Run creates the root work
 * item and calls the overridden Start; the configuration profile and the setup name are kept as
 * they are set.
 */
using Datev.Framework.ConfigurationModel;
using Datev.Framework.WorkItemModel;

namespace Datev.Framework.WorkItemModel
{
    public class WorkItem
    {
    }
}

namespace Datev.Framework.ConfigurationModel
{
    public class ConfigurationProfile
    {
    }

    /// <summary>
    /// The application's own profile; it adds nothing to the framework's.
    /// </summary>
    public class AppConfigProfile : ConfigurationProfile
    {
    }
}

namespace Datev.Framework.ApplicationModel
{
    public class ApplicationSetup
    {
        public string Name { get; set; }
    }

    public abstract class Application<TWorkItem> where TWorkItem : WorkItem, new()
    {
        public ConfigurationProfile ConfigurationProfile { get; set; }

        public ApplicationSetup Setup { get; } = new ApplicationSetup();

        public TWorkItem RootWorkItem { get; private set; }

        public void Run()
        {
            RootWorkItem = new TWorkItem();
            Start();
        }

        protected abstract void Start();
    }
}
