/*
 * Stand-in for the communication centre's client interfaces (Datev.CC.Interfaces): the members the
 * RZ framework calls to send a folder of orders to the computing centre, follow its state and
 * progress, and read the delivered answers. The working stand-in behind them is
 * CommunicationCentre (a spool folder) with ComputingCentre (the answering side); see there.
 */
using System.Collections.Generic;

namespace Datev.CC.Interfaces
{
    /// <summary>
    /// Same numbers as the framework's RzFolderState.
    /// </summary>
    public enum CCFolderState
    {
        Unknown = 0,
        Complete = 1,
        Sent = 2,
        Pending = 3,
        Terminated = 4
    }

    /// <summary>
    /// A program's command line as the communication centre reads it: /CCFolderId names the
    /// delivered folder a receiver is started for.
    /// </summary>
    public interface ICCTaskParameter
    {
        string[] Arguments { get; }

        int? FolderId { get; }
    }

    public interface ICContext
    {
        ICCTaskParameter TaskParameter { get; }

        string ApplicationName { get; }

        string ApplicationVersion { get; }
    }

    public interface ICCManager
    {
        ICCTaskParameter CreateTaskParameter(string[] args);

        ICContext CreateContext(ICCTaskParameter taskParameter, string applicationName, string applicationVersion);

        /// <summary>
        /// A new, unsent folder with its id.
        /// </summary>
        ICCFolder CreateFolder(ICContext context);

        /// <summary>
        /// Stores the folder with its orders and custom data and hands it to the computing centre.
        /// </summary>
        void SendFolder(ICContext context, ICCFolder folder);

        /// <summary>
        /// The folder as it stands now (state, progress, answers); throws when there is none.
        /// </summary>
        ICCFolder OpenFolder(ICContext context, int folderId);
    }

    public interface ICCFolder
    {
        int Id { get; }

        string Name { get; set; }

        string ComponentId { get; set; }

        string BasisInfo { get; set; }

        int Consultant { get; set; }

        int Client { get; set; }

        int Year { get; set; }

        CCFolderState State { get; }

        /// <summary>
        /// Percent, 0 to 100.
        /// </summary>
        int Progress { get; }

        IList<ICCOrder> Orders { get; }

        ICCOrder AddOrder(string name);

        byte[] GetCustomData();

        void SetCustomData(byte[] data);
    }

    public interface ICCOrder
    {
        int Id { get; }

        string Name { get; }

        string QueryCommand { get; set; }

        int Consultant { get; set; }

        int Client { get; set; }

        int ClientBis { get; set; }

        /// <summary>
        /// Full name of the delivered answer; null until the answer is there.
        /// </summary>
        string ResponseName { get; }

        /// <summary>
        /// The answer's bytes; null until delivered.
        /// </summary>
        byte[] GetResponseData();
    }
}
