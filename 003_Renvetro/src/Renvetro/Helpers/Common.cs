/*
 * Static helpers for the local SQLite store, server settings and translations. CreateTables
 * prepares the schema that Translate reads and that LoadTranslations refills from the service at
 * ActiveServiceURL. SaveAppSettingsFromServer merges a server settings result into
 * App.appSettings: it rebuilds the URL pool, resets failover under a lock, sets DualColorConverter
 * colors and logger flags, then saves. SetBootDefaults seeds the same settings on an unconfigured
 * device, and the other helpers count or empty tables, check input formats and read the current
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading.Tasks;
using ProAppsCore.WPApp.Base;
using ProAppsCore.Logging;

using ValnoFen.MarkupExtention.TranslateDB;
using Microsoft.Maui.Networking;

using Renvetro.Data;
using Renvetro.ORM;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Result;
using Renvetro.RESTService.Objects;
using ValnoFen.Converters;



namespace Renvetro.Helpers
{
    /// <summary>
    /// Small utility functions
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Held while failOver is reset and URLPoolIndex zeroed, so the two changes happen
        /// together.
        /// </summary>
        private static readonly object failoverResetLock = new object();

        // numbers
        public static string NumberDecimalSeparator = ".";

        // language
        public static string LanguageID = "nl-BE";

        // db        
        public static bool CreateTables()
        {
            // CreateTable creates each table when it is missing, so calling this on every start is
            // harmless.
            App.dbContext.CreateTable<Renvetro.ORM.Revision>();
            App.dbContext.CreateTable<ValnoFen.MarkupExtention.TranslateDB.TextLabel>();
            App.dbContext.CreateTable<Renvetro.ORM.Depot>();
            // A LogData table without a Body column, or no table at all, is dropped and recreated,
            // which discards any existing log rows.
            if (!App.dbContext.GetTableInfo(LogData.TableName).Exists(e => e.Name == "Body"))
            {
                App.dbContext.DropTable<LogData>();
                App.dbContext.CreateTable<LogData>();
            }
            App.dbContext.CreateTable<Renvetro.ORM.SavedUser>();
            
            // Returns true whenever it finishes; database errors propagate as exceptions.
            return true;
        }

        public static void DropTables()
        {
            App.dbContext.DropTable<Revision>();
        }

        public static int CountOfTable(string tableName)
        {
            // Table names and clauses go into the SQL text as given, so they must be valid SQL for
            // the database.
            return App.dbContext.ExecuteScalar<int>("select count(*) from " + tableName);
        }
        public static int CountOfTable(string tableName, string testNotNullField)
        {
            return App.dbContext.ExecuteScalar<int>($"select count(*) from {tableName} where {testNotNullField} is not null");
        }
        
        /// <summary>
        /// With a null or empty testNotNullField only whereClause filters: ("LogData", null, "Date
        /// &gt; 0") runs "select count(*) from LogData where Date &gt; 0".
        /// </summary>
        public static int CountOfTable(string tableName, string testNotNullField, string whereClause)
        {
            if (string.IsNullOrEmpty(testNotNullField))
            {
                return App.dbContext.ExecuteScalar<int>($"select count(*) from {tableName} where {whereClause}");
            }

            return App.dbContext.ExecuteScalar<int>($"select count(*) from {tableName} where {testNotNullField} is not null and {whereClause}");
            
        }
        /// <summary>
        /// Deletes every row but keeps the table; any exception, for example a missing table,
        /// yields false instead of being thrown.
        /// </summary>
        public static bool EmptyTable(string tableName)
        {
            bool retValue = true;
            try
            {
                App.dbContext.Execute("delete from " + tableName);
            }
            catch (Exception)
            {
                retValue = false;
            }

            return retValue;
        }

        public static bool EmptyRevisionTable()
        {
            return EmptyTable("Revision");
        }

        public static void SaveAppSettingsFromServer(Renvetro.RESTService.Objects.ExtendedStatusResult result)
        {
            // Bit 15 (0x8000) of the server RoleLevel marks root settings; without it the result
            // is instance settings, and either branch is skipped while settings are controlled by
            // in-app setup.
            if(result.AppSettings != null)
            {               
                // do not apply settings from instance in root. 
                if ((result.AppSettings.RoleLevel & Convert.ToInt32(Math.Pow(2, 15))) == 0 &&
                      !App.appSettings.IsControlSettingsByInAppSetup)
                {
                    App.appSettings.MainServiceUrl = result.AppSettings.MainServiceUrl;
                    App.appSettings.Alias1ServiceUrl = result.AppSettings.Alias1ServiceUrl;
                    App.appSettings.Alias2ServiceUrl = result.AppSettings.Alias2ServiceUrl;
                    // Keeps the local high byte and takes the server low byte: local 0x0305 with
                    // server 0x000A gives 0x0300 + 0x0A = 0x030A.
                    App.appSettings.RoleLevel = (App.appSettings.RoleLevel & 0xFF00) + (result.AppSettings.RoleLevel & 0xFF);
                    App.appSettings.HelpContent = result.AppSettings.HelpContent;
                    App.appSettings.PasboxRefreshTime = result.AppSettings.PasboxRefreshTime;
                    App.appSettings.SpeedRefreshTime = result.AppSettings.SpeedRefreshTime;
                    // An empty server color falls back to the InfoManager default.
                    if (!String.IsNullOrEmpty(result.AppSettings.TrainingColor)) {
                        App.appSettings.TrainingColor = result.AppSettings.TrainingColor;
                    }
                    else {
                        App.appSettings.TrainingColor = InfoManager.trainingColor;
                    }
                    
                    // Only a value starting with "http" is accepted as the privacy link; anything
                    // else uses the InfoManager policy URL.
                    if (!String.IsNullOrEmpty(result.AppSettings.PrivacyContent) && result.AppSettings.PrivacyContent.StartsWith("http")) {
                        App.appSettings.PrivacyContent = result.AppSettings.PrivacyContent;
                    }
                    else {
                        App.appSettings.PrivacyContent = InfoManager.privacyPolicyURL;
                    }

                    // The pool is rebuilt only when a main URL arrives; empty aliases are left
                    // out, so it holds one to three entries.
                    if (!String.IsNullOrEmpty(result.AppSettings.MainServiceUrl))
                    {
                        App.appSettings.URLPool.Clear();
                        App.appSettings.URLPool.Add(App.appSettings.MainServiceUrl);
                        if(!String.IsNullOrEmpty(App.appSettings.Alias1ServiceUrl))
                        {
                            App.appSettings.URLPool.Add(App.appSettings.Alias1ServiceUrl);
                        }
                        if(!String.IsNullOrEmpty(App.appSettings.Alias2ServiceUrl))
                        {
                            App.appSettings.URLPool.Add(App.appSettings.Alias2ServiceUrl);
                        }

                       // force to use new pool list
                        if (App.appSettings.IsURLPoolLoadedFromServer || App.appSettings.URLPoolIndex >= App.appSettings.URLPool.Count)
                        {
                            lock(failoverResetLock)
                            {
                                App.appSettings.failOver.ResetValues();
                                App.appSettings.URLPoolIndex = 0;             
                            }
                           
                        }
                    }


                }

                // always for global settings in root
                if ((result.AppSettings.RoleLevel & Convert.ToInt32(Math.Pow(2, 15))) == Convert.ToInt32(Math.Pow(2, 15))  && 
                    !App.appSettings.IsControlSettingsByInAppSetup)
                {
                    // Keeps the local low byte and takes server bits 8 to 14, dropping the root
                    // marker bit 15: local 0x030A with server 0x8500 gives 0x000A + 0x0500 =
                    // 0x050A.
                    App.appSettings.RoleLevel = (App.appSettings.RoleLevel & 0xFF) + (result.AppSettings.RoleLevel & 0x7F00);
                    App.appSettings.nrDaysToKeepLogging = result.AppSettings.nrDaysToKeepLogging;
                    App.appSettings.LogActions = new List<LogAction>(result.AppSettings.LogActions);
                    // Root settings carry the logging service address in their first alias field.
                    App.appSettings.LoggingServiceURL = result.AppSettings.Alias1ServiceUrl;
                } 
                
                // Runs outside both branches, so an empty server color resets the local color even
                // under in-app setup control.
                if (String.IsNullOrEmpty(result.AppSettings.TrainingColor)) {
                    App.appSettings.TrainingColor = InfoManager.trainingColor;
                }

                // set static settings for color conversion
                try {
                    // TrainingColor lists semicolon-separated color pairs: "#A,#B;#C,#D" yields
                    // "#A,#B", "#C,#D" and the appended "#0036CB,#0036CB".
                    DualColorConverter.colorSet = new List<string>(3);
                    string[] colors = App.appSettings.TrainingColor.Split(';');                    
                    foreach (string col in colors) {
                        DualColorConverter.colorSet.Add(col);
                    }
                    if (colors.Length == 2) {
                        DualColorConverter.colorSet.Add("#0036CB,#0036CB");
                    }
                }
                catch (Exception ex) {
                    App.logger.LogError("Trainingcolor decoding failed for:" + App.appSettings.TrainingColor, ex);
                    DualColorConverter.colorSet = new List<string>(3);
                    DualColorConverter.colorSet.Add("#E5E4E2,#C0C0C0");
                    DualColorConverter.colorSet.Add("#50C878,#E4F1FF");
                    DualColorConverter.colorSet.Add("#0036CB,#0036CB");
                }


                // Logger flags follow RoleLevel bits 8 and 9.
                if(App.logger != null)
                {
                    App.logger.IsInfoLogged = App.appSettings.IsInfoLogged;
                    App.logger.IsErrorLogged = App.appSettings.IsErrorLogged;
                }
                    
                // Saved only when the result carried settings.
                App.SaveAllProperties();
            }
        }
        
       public static void SetBootDefaults(bool doSaveSettings = false)
       {
            // Seeding happens only while DeviceID still has the default prefix, so the defaults
            // are not applied again once a device ID is set.
            if (App.appSettings.DeviceID.StartsWith("DEVICE"))
            {
                App.appSettings.LogActions = new List<LogAction>(10)
                {
                   new LogAction("Check", true),
                   new LogAction("Control", true),
                   new LogAction("SaveData", true),                   
                   new LogAction("GetRevision", true),
                   new LogAction("LoadData", true)              
                };

                // The debug flag chooses which InfoManager URL set fills the service URL fields
                // read just below.
                if(InfoManager.isDebugMode)
                {
                    InfoManager.SetProAppsURLs();                            
                }
                else
                {
                    InfoManager.SetBrivimexURLs();
                }

                // Unlike SaveAppSettingsFromServer, all three URLs are added even when empty.
                App.appSettings.URLPool = new List<string>(3);
                App.appSettings.URLPool.Add(App.appSettings.MainServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias1ServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias2ServiceUrl);
                App.appSettings.URLPoolIndex = 0;

            }
            if(doSaveSettings)
            {
                // Saving is left to the caller unless doSaveSettings is true.
                App.SaveAllProperties();
            }
        }
       
       
        public static void SetSupportSettings()
        {           
        }

        public static string Translate(string input)
        {
            // Looks a label up by its Control key through a query parameter; a missing key gives
            // "???".
            TextLabel lbl = App.dbContext.FindWithQuery<TextLabel>("select * from " + TextLabel.TableName + " where Control=?", input);
            if (lbl != null)
            {
                return lbl.Text;
            }
            return "???";
        }

        /// <summary>
        /// Same lookup, returning defaultText when no label matches.
        /// </summary>
        public static string Translate(string input, string defaultText)
        {
            TextLabel lbl = App.dbContext.FindWithQuery<TextLabel>("select * from " + TextLabel.TableName + " where Control=?", input);
            if (lbl != null)
            {
                return lbl.Text;
            }
            return defaultText;
        }

        /// <summary>
        /// Reports failure through the result, with statusCode 1 and the exception message, rather
        /// than by throwing.
        /// </summary>
        public static async Task<StatusResult> LoadTranslations(bool useClientFailover = false)
        {
            StatusResult result = new StatusResult();
            try
            {
                // Without internet access the method fails straight away with "No internet
                // connection".
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    RestHandler handler = new RestHandler(App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL);
                    LoadDataInput input = new LoadDataInput()
                    {
                        LanguageID = App.appSettings.languageID,
                        RequestedData = "LABELS"
                    };

                   
                    LoadDataResult ldResult = await handler.LoadDataAsync(input, useClientFailover);
                    // A non-zero server status is raised as an exception so it ends up in the
                    // catch below.
                    if (ldResult.statusCode != 0)
                    {
                        throw new Exception(ldResult.status);
                    }

                    // When no labels are returned, the existing table is kept rather than emptied.
                    if (ldResult.TextLabels != null)
                    {
                        Common.EmptyTable(TextLabel.TableName);
                        // fill DB with text
                        App.dbContext.InsertAll(ldResult.TextLabels, true);
                    }
                    

                }
                else
                {
                    throw new Exception("No internet connection");
                }
            }
            catch (Exception ex)
            {
                result.statusCode = 1;
                result.status = ex.Message;

                App.logger.LogError("", ex);

            }
            
            return result;
        }
       
        public static bool IsValidEmailFormat(string emailInput)
        {  
            var r = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$",
                             RegexOptions.Singleline | RegexOptions.CultureInvariant);
            bool retValue =  true;
            try
            {
                // A null input makes IsMatch throw, which the catch turns into false.
                retValue = r.IsMatch(emailInput);
            }
            catch (Exception)
            {
                retValue = false; ;
            }
            return retValue;

        }
       
        public static bool IsValidIDMonster(string sample)
        {
            bool retValue = true;
            try
            {
                // Debug mode accepts any value.
                if(App.appSettings.IsDebugMode)
                {
                    return retValue;
                }
                // Exactly six digits: "123456" passes, "12345" and "12345a" fail.
                var r = new Regex(@"^[0-9]{6}$");
                retValue = r.IsMatch(sample);
            }
            catch (Exception)
            {
                return false;
            }
            return retValue;
        }
        public static bool IsValidUserID(string userID)
        {
            bool retValue = true;
            try
            {
                if (App.appSettings.IsDebugMode)
                {
                    return retValue;
                }
                // One uppercase letter then seven digits: "A1234567" passes, "a1234567" fails.
                var r = new Regex(@"^[A-Z]{1}[0-9]{7}$");
                retValue = r.IsMatch(userID);
            }
            catch (Exception)
            {
                return false;
            }
            return retValue;
        }
        public static void InitCultureInfo()
        {
            // Under the nl-BE culture this gives "," as separator and "nl-BE" as language.
            Common.NumberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            Common.LanguageID = System.Globalization.CultureInfo.CurrentCulture.Name;
            if(App.logger != null)
            {
                App.logger.LogInfo("Common.LanguageID:" + Common.LanguageID);
            }
        }

        public static void FillRegistrationTable()
        {
            // Registration data needs no more than the tables CreateTables makes.
            CreateTables();            
        }
    } 
}
