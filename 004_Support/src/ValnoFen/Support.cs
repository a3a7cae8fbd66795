/*
 * Holds application-wide static state for other code to read: resources, language, logging and the
 * database connection. Initialize fills these fields, and they stay null until it runs.
 * barcodeScanner is not set by Initialize.
 */
using BarcodeScanning;
using Microsoft.Maui.Controls;
using ValnoFen.Resources;
using ProAppsCore.Logging;
using SQLite;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ValnoFen
{
    public class Support
    {
        public static Assembly resourceAssembly;
        public static string languageID;
        public static string resourceBaseName;

        public static Logger logger;
        public static List<LogAction> logActions;

        public static SQLiteConnection dbContext;
        public static Application application;

        public static IBarcodeScanner barcodeScanner; 

        public static void Initialize(Application application, string languageID, string resourceBaseName, Logger logger, List<LogAction> logActions, SQLiteConnection dbContext = null)
        {
            Support.application = application;
            // Resources come from the assembly defining the application's concrete type, not from
            // this library.
            resourceAssembly = application.GetType().Assembly;
            Support.languageID = languageID;
            Support.resourceBaseName = resourceBaseName;

            Support.logger = logger;
            // Also makes this logger Logger's shared instance, so both references point to one
            // object.
            Logger.SetInstance(logger);
            Support.logActions = logActions;

            Support.dbContext = dbContext;

            // An unknown languageID makes CultureInfo throw, after the fields above are already
            // assigned.
            SupportResources.Culture = new System.Globalization.CultureInfo(languageID);
        }
    }
}
