/*
 * Builds the component's shared configuration, file logging and local work database once and
 * exposes them through static properties that the rest of the program reads. StartUp must run
 * before any property is used, or they return null. The order matters: configuration comes first
 * because logging writes to its log directory and the database is built from the configuration
 * object. APP_COMPONENT_ID is a writable static so a caller can replace it before StartUp, because
 * only EnsureConfiguration reads it.
 */
using System;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.FV
{
    public static class Common
    {
        public const string APP_KEYNAME_DFL = "CPWSFV";
        /// <summary>
        /// Not const, so it can be overwritten at runtime; a change made after StartUp does not
        /// reach the configuration already built.
        /// </summary>
        public static string APP_COMPONENT_ID = "DALTEVO0000";
        public const string APP_DATACATEGORY = "Data";
        public const string APP_REGISTRY_VER = "1.0";

        static ConfigDBNet _appDtvConfig;
        static ConfigDBNet _configDbPWS;
        static DBFunctions _appWorkDb;

        /// <summary>
        /// Returns the ConfigDBNet instance of the component.
        /// </summary>
        public static ConfigDBNet AppDtvConfig => _appDtvConfig;
     
        /// <summary>
        /// Returns the local DB for internal use
        /// </summary>
        public static DBFunctions AppWorkDb => _appWorkDb;

        public static ConfigDBNet ConfigDbPWS => _configDbPWS;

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
        }

        static void EnsureConfiguration()
        {
            _appDtvConfig = new ConfigDBNet(new ConfigDBCompSpec (APP_COMPONENT_ID, APP_DATACATEGORY, APP_REGISTRY_VER));
            _configDbPWS = new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec());

            // Each of the three directories is created if absent, and any failure result becomes
            // an exception that aborts StartUp before logging or the database exist.
            Result res = FileIO.EnsureDirectoryExists(_appDtvConfig.CurrentActiveDataDir );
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
}
