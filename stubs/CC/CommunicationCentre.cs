/*
 * Stand-in for the communication centre (the outside program that carries folders of orders to the
 * computing centre and starts the receiver for each delivered answer). It keeps everything in a
 * spool folder under the configuration root:
 *
 *   <DALTEVO_ROOT>/CC/<folder id>/folder.xml        folder and orders: ids, names, component id,
 *                                                    basis info, consultant/client(s), year, state,
 *                                                    progress (percent), each order's command
 *   <DALTEVO_ROOT>/CC/<folder id>/customdata.bin    the folder's custom data, as set by the sender
 *   <DALTEVO_ROOT>/CC/<folder id>/order_<id>.rsp    an order's answer (bytes as the computing
 *                                                    centre sends them); its full name is the
 *                                                    order's ResponseName
 *
 * The root is the environment variable DALTEVO_ROOT, else <program folder>/DALTEVO, as for the
 * component folders. Use:
 *   var cc = new CommunicationCentre();
 *   var ctx = cc.CreateContext(cc.CreateTaskParameter(args), "App", "1.0");
 *   var f = cc.CreateFolder(ctx); f.BasisInfo = "DALM"; f.ComponentId = "DALTEVO0224"; ...
 *   var o = f.AddOrder("BuBe"); o.QueryCommand = "VNR=0400\u00A0NBW=N\u00A0MON=032024-032024\u00A0...";
 *   o.Consultant = 4711; o.Client = o.ClientBis = 101; f.SetCustomData(bytes);
 *   cc.SendFolder(ctx, f);        // Sent, then ComputingCentre answers on a worker thread
 *   cc.OpenFolder(ctx, f.Id).State / .Progress / .Orders[0].GetResponseData()
 * SendFolder hands the folder to ComputingCentre.Answer on a background thread of this process;
 * Completion is the Task that thread runs (for callers that wait). A receiver is started with
 * "/CCFolderId <id>", which CreateTaskParameter reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Datev.CC.Interfaces
{
    public class CommunicationCentre : ICCManager
    {
        /// <summary>
        /// Guards folder.xml against being read while this process rewrites it.
        /// </summary>
        internal static readonly object SpoolLock = new object();

        /// <summary>
        /// The root ConfigDBNet finds the components under.
        /// </summary>
        public static string ConfigurationRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("DALTEVO_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALTEVO") : root;
            }
        }

        public string SpoolDir { get; } = Path.Combine(ConfigurationRoot, "CC");

        /// <summary>
        /// The computing centre's work on the last folder sent; null before the first send.
        /// </summary>
        public Task Completion { get; private set; }

        public ICCTaskParameter CreateTaskParameter(string[] args)
        {
            return new CCTaskParameter(args);
        }

        public ICContext CreateContext(ICCTaskParameter taskParameter, string applicationName, string applicationVersion)
        {
            return new CCContext(taskParameter, applicationName, applicationVersion);
        }

        public ICCFolder CreateFolder(ICContext context)
        {
            lock (SpoolLock)
            {
                Directory.CreateDirectory(SpoolDir);
                int id = Directory.GetDirectories(SpoolDir).Select(d => int.TryParse(Path.GetFileName(d), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                Directory.CreateDirectory(Path.Combine(SpoolDir, id.ToString()));
                return new CCFolder(Path.Combine(SpoolDir, id.ToString()), id) { ApplicationName = context.ApplicationName };
            }
        }

        public void SendFolder(ICContext context, ICCFolder folder)
        {
            CCFolder ccf = (CCFolder)folder;
            ccf.SetState(CCFolderState.Sent, 0);
            Completion = Task.Factory.StartNew(() => ComputingCentre.Answer(this, ccf.Id), TaskCreationOptions.LongRunning);
        }

        public ICCFolder OpenFolder(ICContext context, int folderId)
        {
            return CCFolder.Load(Path.Combine(SpoolDir, folderId.ToString()));
        }
    }

    public class CCTaskParameter : ICCTaskParameter
    {
        public CCTaskParameter(string[] args)
        {
            Arguments = args;
            int i = Array.IndexOf(args, "/CCFolderId");
            if (i >= 0 && i + 1 < args.Length && int.TryParse(args[i + 1], out int id))
                FolderId = id;
        }

        public string[] Arguments { get; }

        public int? FolderId { get; }
    }

    public class CCContext : ICContext
    {
        public CCContext(ICCTaskParameter taskParameter, string applicationName, string applicationVersion)
        {
            TaskParameter = taskParameter;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
        }

        public ICCTaskParameter TaskParameter { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }
    }

    public class CCFolder : ICCFolder
    {
        private readonly List<ICCOrder> _orders = new List<ICCOrder>();

        internal CCFolder(string dir, int id)
        {
            Dir = dir;
            Id = id;
        }

        internal string Dir { get; }

        public int Id { get; }

        public string Name { get; set; }

        public string ComponentId { get; set; }

        public string BasisInfo { get; set; }

        public string ApplicationName { get; set; }

        public int Consultant { get; set; }

        public int Client { get; set; }

        public int Year { get; set; }

        public CCFolderState State { get; private set; }

        public int Progress { get; private set; }

        public IList<ICCOrder> Orders
        {
            get { return _orders; }
        }

        public ICCOrder AddOrder(string name)
        {
            CCOrder order = new CCOrder(this, _orders.Count + 1, name);
            _orders.Add(order);
            return order;
        }

        public byte[] GetCustomData()
        {
            string file = Path.Combine(Dir, "customdata.bin");
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public void SetCustomData(byte[] data)
        {
            File.WriteAllBytes(Path.Combine(Dir, "customdata.bin"), data);
        }

        /// <summary>
        /// Sets state and progress and writes the whole folder to the spool.
        /// </summary>
        internal void SetState(CCFolderState state, int progress)
        {
            State = state;
            Progress = progress;
            XElement x = new XElement("ccfolder",
                new XAttribute("id", Id), new XAttribute("name", Name ?? ""), new XAttribute("component-id", ComponentId ?? ""),
                new XAttribute("basis-info", BasisInfo ?? ""), new XAttribute("application-name", ApplicationName ?? ""),
                new XAttribute("consultant", Consultant), new XAttribute("client", Client), new XAttribute("year", Year),
                new XAttribute("state", (int)State), new XAttribute("progress", Progress),
                _orders.Select(o => new XElement("ccorder", new XAttribute("id", o.Id), new XAttribute("name", o.Name),
                    new XAttribute("consultant", o.Consultant), new XAttribute("client", o.Client), new XAttribute("clientbis", o.ClientBis),
                    new XAttribute("querycmd", o.QueryCommand ?? ""))));
            lock (CommunicationCentre.SpoolLock)
            {
                x.Save(Path.Combine(Dir, "folder.xml"));
            }
        }

        internal static CCFolder Load(string dir)
        {
            XElement x;
            lock (CommunicationCentre.SpoolLock)
            {
                if (!File.Exists(Path.Combine(dir, "folder.xml")))
                    throw new DirectoryNotFoundException("CC-Mappe " + Path.GetFileName(dir) + " existiert nicht");
                x = XElement.Load(Path.Combine(dir, "folder.xml"));
            }
            CCFolder f = new CCFolder(dir, (int)x.Attribute("id"))
            {
                Name = (string)x.Attribute("name"),
                ComponentId = (string)x.Attribute("component-id"),
                BasisInfo = (string)x.Attribute("basis-info"),
                ApplicationName = (string)x.Attribute("application-name"),
                Consultant = (int)x.Attribute("consultant"),
                Client = (int)x.Attribute("client"),
                Year = (int)x.Attribute("year"),
                State = (CCFolderState)(int)x.Attribute("state"),
                Progress = (int)x.Attribute("progress")
            };
            foreach (XElement xo in x.Elements("ccorder"))
            {
                f._orders.Add(new CCOrder(f, (int)xo.Attribute("id"), (string)xo.Attribute("name"))
                {
                    Consultant = (int)xo.Attribute("consultant"),
                    Client = (int)xo.Attribute("client"),
                    ClientBis = (int)xo.Attribute("clientbis"),
                    QueryCommand = (string)xo.Attribute("querycmd")
                });
            }
            return f;
        }
    }

    public class CCOrder : ICCOrder
    {
        private readonly CCFolder _folder;

        internal CCOrder(CCFolder folder, int id, string name)
        {
            _folder = folder;
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public string QueryCommand { get; set; }

        public int Consultant { get; set; }

        public int Client { get; set; }

        public int ClientBis { get; set; }

        internal string ResponseFile
        {
            get { return Path.Combine(_folder.Dir, "order_" + Id + ".rsp"); }
        }

        public string ResponseName
        {
            get { return File.Exists(ResponseFile) ? Path.GetFullPath(ResponseFile) : null; }
        }

        public byte[] GetResponseData()
        {
            return File.Exists(ResponseFile) ? File.ReadAllBytes(ResponseFile) : null;
        }
    }
}
