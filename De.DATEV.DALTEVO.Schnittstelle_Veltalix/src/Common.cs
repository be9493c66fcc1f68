/*
 * Builds the program's shared configuration, file logging and databases once and exposes them
 * through static properties that the rest of the program reads (directly or through
 * "using static Common;"). StartUp must run before any property is used, or they return null.
 * The order matters: configuration comes first because logging writes to its log directory and
 * the databases are found through the configuration objects. A payroll system (LODAS, Lohn und
 * Gehalt) counts as installed when a configuration for its component can be built; only then is
 * its database opened.
 */
using System;
using System.IO;
using System.Threading;
using De.Torderel.DALTEVO.Framework.Utils;

public static class Common
{
    public const string APP_KEYNAME_DFL = "Schnittstelle_Veltalix";
    public const string APP_COMPONENT_ID = "DALTEVO0224";
    public const string APP_DATACATEGORY = "Data";
    public const string APP_REGISTRY_VER = "1.0";
    public const string LODAS_COMPONENT_ID = "P0000004";
    public const string LUG_COMPONENT_ID = "P0000000";

    static ConfigDBNet _appDtvConfig;
    static ConfigDBNet _pwsConfig;
    static DBFunctions _appWorkDb;
    static DBFunctions _lodasDb;
    static DBFunctions _lugDb;
    static bool _lodasInstalled;
    static bool _lugInstalled;

    /// <summary>
    /// Returns the ConfigDBNet instance of the component.
    /// </summary>
    public static ConfigDBNet AppDtvConfig => _appDtvConfig;

    /// <summary>
    /// Returns the local DB for internal use
    /// </summary>
    public static DBFunctions AppWorkDb => _appWorkDb;

    public static ConfigDBNet PwsConfig => _pwsConfig;

    public static DBFunctions LodasDb => _lodasDb;

    public static DBFunctions LugDb => _lugDb;

    public static bool LodasInstalled => _lodasInstalled;

    public static bool LugInstalled => _lugInstalled;

    /// <summary>
    /// Signalled when a computing-centre answer has been stored. It exists from the start, so an
    /// answer that arrives before ImporterRz sets its own event does not meet a null.
    /// </summary>
    public static AutoResetEvent RzSeqAutoResetEvent { get; set; } = new AutoResetEvent(false);

    public static void StartUp()
    {
        EnsureConfiguration();
        EnsureLogging();
        EnsureDatabase();
    }

    /// <summary>
    /// The work database is opened from the component configuration, so EnsureConfiguration
    /// must already have set _appDtvConfig.
    /// </summary>
    static void EnsureDatabase()
    {
        _appWorkDb = new DBFunctions(_appDtvConfig, "RZFV.MDF",
            @"FvDbSetup\RzFvDb.xdbm",
            "FvDbSetup",
            @"FvDbSetup\RzFvDb.xdmt");

        _lodasDb = OpenPayrollDb(LODAS_COMPONENT_ID, "LODAS.MDF", out _lodasInstalled);
        _lugDb = OpenPayrollDb(LUG_COMPONENT_ID, "LUG.MDF", out _lugInstalled);
    }

    /// <summary>
    /// The ConfigDBNet constructor throws for a component that is not installed; the system is
    /// then not offered and its database stays null.
    /// </summary>
    static DBFunctions OpenPayrollDb(string componentId, string dbFileName, out bool installed)
    {
        ConfigDBNet config;
        try
        {
            config = new ConfigDBNet(new ConfigDBCompSpec(componentId, APP_DATACATEGORY, APP_REGISTRY_VER));
        }
        catch (Exception)
        {
            installed = false;
            return null;
        }

        installed = true;
        string message;
        return new DBFunctions(Path.Combine(config.CurrentActiveDataDir, dbFileName), out message);
    }

    static void EnsureConfiguration()
    {
        _appDtvConfig = new ConfigDBNet(new ConfigDBCompSpec(APP_COMPONENT_ID, APP_DATACATEGORY, APP_REGISTRY_VER));
        _pwsConfig = new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec());

        // Each of the three directories is created if absent, and any failure result becomes
        // an exception that aborts StartUp before logging or the database exist.
        Result res = FileIO.EnsureDirectoryExists(_appDtvConfig.CurrentActiveDataDir);
        if (res.OpSucceeded == false)
            throw new Exception(res.ErrMsg);

        res = FileIO.EnsureDirectoryExists(_appDtvConfig.KonfigDir);
        if (res.OpSucceeded == false)
            throw new Exception(res.ErrMsg);

        res = FileIO.EnsureDirectoryExists(_appDtvConfig.LogDir);
        if (res.OpSucceeded == false)
            throw new Exception(res.ErrMsg);
    }

    private static void EnsureLogging()
    {
        // Clears any loggers already registered before adding the file logger for this
        // component.
        LoggingService.RemoveAllLoggers();
        Result res = LoggingService.SetupFileLogging(
            _appDtvConfig.LogDir,
            APP_KEYNAME_DFL,
            LogLevelEnum.Info,
            new TimeSpan(1, 0, 0),
            90);
        if (res.OpSucceeded == false)
            throw new Exception(res.ErrMsg);
    }
}
