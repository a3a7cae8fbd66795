/*
 * Sends the app's JSON requests to a REST service through one RestSharp client per handler and
 * turns every reply into a result object with statusCode and status, where 0 means success. Each
 * public call checks network access first. It then lets ProcessFailoverTimeExceeded move back to
 * the first pool URL once a failover has lasted long enough, and then loops: it runs the request
 * off the calling thread, classifies the reply with CheckAndProcessClientFailOver, and either
 * deserializes the body or retries against the next URL in App.appSettings.URLPool. The failover
 * state (pool index, active flag, start index and time) lives in App.appSettings, so every handler
 * shares it, while the client and url fields belong to one handler and are replaced when it
 * switches server. Besides HTTP codes, this code sets 1 for a request that did not complete, 2 for
 * an exception and 200 for no network.
 */
using ProAppsCore.WPApp.Base;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Input = Renvetro.RESTService.Input;
using Newtonsoft.Json;
using ProAppsCore.Logging;
using Renvetro.Helpers;

namespace Renvetro.RESTService
{
    /// <summary>
    /// A handler holds one client for its current base URL. The endpoint methods below follow the
    /// same shape and differ only in endpoint name, timeout, date settings and what goes into the
    /// logs.
    /// </summary>
    public class RestHandler
    {
        /// <summary>
        /// Replaced, never reconfigured, whenever failover or the return to the first pool URL
        /// picks another server; every Execute uses whatever instance is stored here at that
        /// moment.
        /// </summary>
        private RestClient client;
        /// <summary>
        /// Base URL of client, kept in step with it by the assignments inside the RestClient
        /// constructor calls, so Url reports the server currently in use.
        /// </summary>
        private string url;
        private string _identifier;

        public string ID
        {
            get { return _identifier; }
        }

        public string Url
        {
            get { return url; }
        }

        /// <summary>
        /// Starts on the URL given, not on a pool entry; the pool only comes into play once a
        /// failover or a time reset replaces the client.
        /// </summary>
        public RestHandler(string url)
        {
            this.url = url;
            this.client = new RestClient(url);
            
            // Short tag that marks this handler's log lines: the first 8 characters of an
            // uppercased GUID string, e.g. 3F2A9C1B, which are always hex digits because the first
            // dash sits at position 8.
            _identifier = Guid.NewGuid().ToString().ToUpper().Substring(0, 8);
        }

        /// <summary>
        /// Private, so code outside the class can only build a handler with a URL and therefore
        /// with a client.
        /// </summary>
        private RestHandler()
        {
        }

        /// <summary>
        /// Picks the text for a reply that did not complete: the transport error message wins, then
        /// the HTTP status description, then a fixed marker when both are empty.
        /// </summary>
        private string ResponseStatus(RestResponse response)
        {
            string status = "";
            if (string.IsNullOrEmpty(response.ErrorMessage))
            {
                if (!string.IsNullOrEmpty(response.StatusDescription))
                    status = response.StatusDescription;
                else
                    status = "PA:no response status available";
            }
            else
            {
                status = response.ErrorMessage;
            }
            return status;
        }

        /// <summary>
        /// Ends an active failover once ClientFailOverMaxMinutes have passed and moves back to
        /// URLPool[0]. Returns false only when the check threw; the endpoint methods ignore the
        /// result and go on with whatever client is set.
        /// </summary>
        public bool ProcessFailoverTimeExceeded(bool useClientFailover)
        {
            try
            {
                if (App.appSettings.failOver.IsActiv && useClientFailover)
                {
                    TimeSpan t;
                    // A null failover time counts as now, which gives a zero span, so no reset
                    // happens until a time has been recorded. Example: time set 16 minutes ago
                    // with a limit of 15 gives 16 >= 15 and a reset.
                    t = DateTime.Now.Subtract(App.appSettings.failOver.Time ?? DateTime.Now);
                    if (t.TotalMinutes >= App.appSettings.ClientFailOverMaxMinutes)
                    {
                        // Index and failover values are reset before the client is rebuilt, so the
                        // new client and any later failover both start from the first pool entry.
                        App.appSettings.URLPoolIndex = 0;
                        App.appSettings.failOver.ResetValues();
                        client = null;
                        // The assignment inside the argument also updates url, keeping Url and the
                        // client in step.
                        client = new RestClient(url = App.appSettings.URLPool[App.appSettings.URLPoolIndex]);
                        App.logger.LogInfo("Failover max time exceeded(ClientID:" + ID + "), return to MainServiceURL: " + App.appSettings.ActiveServiceURL);
                    }
                }
            }
            catch (Exception ex)
            {
                App.logger.LogError("Failover max time check failed(ClientID:" + ID + ")", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Classifies one reply and, on failure, advances the shared pool index and swaps this
        /// handler's client. statusCode stays 0 only for a completed reply below 400, and that 0 is
        /// the only success signal the callers test. jsonData is used only in the error log.
        /// </summary>
        public FailoverResult CheckAndProcessClientFailOver(RestResponse response, bool useClientFailover, string jsonData)
        {
            FailoverResult result = new FailoverResult();
            // A completed reply is a failure only by its HTTP code; a 404 gives statusCode 404
            // with its status description.
            if (response.ResponseStatus == RestSharp.ResponseStatus.Completed)
            {
                int statusCode = (int)response.StatusCode;
                if (statusCode >= 400)
                {
                    result.statusCode = statusCode;
                    result.status = response.StatusDescription;
                }
            }
            else if (!response.IsSuccessful)
            {
                // A reply that did not complete and is not successful, such as a timeout, gets the
                // code 1 and the text chosen by ResponseStatus.
                result.statusCode = 1; //analyzed error 
                result.status = ResponseStatus(response);
            }
            if (result.statusCode != 0)
            {
                // Failover needs the caller's consent and a pool of other than exactly one URL;
                // otherwise the failure is only logged and doRetry stays false.
                if (useClientFailover && App.appSettings.URLPool != null && App.appSettings.URLPool.Count != 1)
                {
                    // Kept only for the log line below, since the index is about to move.
                    int startIndex = App.appSettings.URLPoolIndex;
                    //failover
                    if (!App.appSettings.failOver.IsActiv)
                    {
                        // StartURLPoolIndex is recorded only when a failover begins, so across
                        // several failed calls it keeps pointing at the server where the chain
                        // started.
                        App.appSettings.failOver.IsActiv = true;
                        App.appSettings.failOver.StartURLPoolIndex = App.appSettings.URLPoolIndex;
                    }
                    // Advances with wrap-around: with 3 URLs, index 2 goes to 0.
                    if (++App.appSettings.URLPoolIndex >= App.appSettings.URLPool.Count)
                    {
                        App.appSettings.URLPoolIndex = 0;
                    }
                    // Refreshed on each failure, so the limit in ProcessFailoverTimeExceeded
                    // counts from the latest switch, not the first.
                    App.appSettings.failOver.Time = DateTime.Now;
                    //repeat only if not more servers
                    if (App.appSettings.failOver.StartURLPoolIndex != App.appSettings.URLPoolIndex)
                    {
                        result.doRetry = true;
                        client = null;
                        App.logger.LogInfo($"Failover from - Index:{startIndex}, URL:{url}");
                        // The request is not resent here; the caller's loop sends a new request
                        // through this client on its next pass.
                        client = new RestClient(url = App.appSettings.URLPool[App.appSettings.URLPoolIndex]);
                        App.logger.LogInfo($"Failover to - Index:{App.appSettings.URLPoolIndex}, URL:{App.appSettings.URLPool[App.appSettings.URLPoolIndex]}");
                    }
                    else
                    {
                        // Every server in the chain has failed, so the failover ends and the next
                        // failure starts a new chain from the current index.
                        App.appSettings.failOver.IsActiv = false;
                        result.doRetry = false;
                    }
                }
                // Null or empty input is logged as {} so the log payload stays valid JSON.
                if (string.IsNullOrEmpty(jsonData))
                {
                    jsonData = "{}";
                }
                // Logged on every failure, including those that lead to a retry, so one call can
                // leave several error entries.
                App.logger.LogError($"Response status:{result.status}, statusCode:{result.statusCode}", null, "{\"Input\":" + jsonData + " }");
            }
            return result;
        }

        /// <summary>
        /// Returns a zeroed result when the device reports internet access. Without it, statusCode
        /// is set to 200, which here means no network: callers treat any nonzero code as failure
        /// and return before touching the client or the failover state.
        /// </summary>
        public StatusResult IsNetworkAvailable()
        {
            StatusResult result = new StatusResult();
            if (Microsoft.Maui.Networking.Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                result.statusCode = 200;
                // Text comes from Common.Translate under the key NoNetwork, with the English text
                // as its second argument.
                result.status = Common.Translate("NoNetwork","No network connection.");
                App.logger.LogError($"No network ({result.statusCode}), ClientID:{ID}", null, "");
            }
            return result;
        }

        /// <summary>
        /// Sends GET GetRevision with no body and a 10 s timeout. The loop makes one pass per
        /// server tried and ends on success, on a failure with no retry, or on an exception.
        /// </summary>
        public async Task<ModuleResult> GetRevisionAsync(bool useClientFailOver = false)
        {
            FailoverResult failoverResult = new FailoverResult();
            ModuleResult result = new ModuleResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            // Called once before the loop, so a failover that has run too long ends before this
            // request; its return value is not used.
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    // Built inside the loop so each retry sends a fresh request through the client
                    // that failover has just installed.
                    var request = new RestRequest("GetRevision", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.Timeout = 10000;

                    // The blocking Execute runs on a pool thread so the awaiting caller is not
                    // held; whatever it assigns to result and failoverResult is read after the
                    // await.
                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        // No input here, so a failure logs {} as its input.
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, null);
                        if (failoverResult.statusCode == 0)
                        {
                            // Read with default Json.NET settings, as there are no dates to match
                            // on the request side.
                            result = JsonConvert.DeserializeObject<ModuleResult>(response.Content);
                            if (App.logger.IsInfoLogged)
                            {
                                // The full reply is logged only when info logging is on and
                                // LogActions holds an enabled entry for this method name.
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "GetRevision");
                                if (logAction != null)
                                {
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, "{\"Input\":\"empty\", \"Output\":" + response.Content + " }");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                // While a retry is pending the result is reset to code 0 and empty
                                // text, so a failure from this pass does not carry over; the next
                                // pass overwrites it.
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                // No retry left: the failure code (HTTP code or 1) and its text go
                                // back to the caller.
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown while deserializing inside Task.Run,
                    // becomes code 2 with its message and stops the loop, so an exception never
                    // triggers failover.
                    result = new ModuleResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }

        /// <summary>
        /// POSTs the input as JSON with a 10 s timeout and reads a StatusResult back with the same
        /// date settings. The input is passed as null to the failover check, so a failure logs {}
        /// rather than the request body.
        /// </summary>
        public async Task<StatusResult> IsClientVersionCompliantAsync(Input.ClientVersionInput input, bool useClientFailOver = false)
        {
            FailoverResult failoverResult = new FailoverResult();
            StatusResult result = new StatusResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("IsClientVersionCompliant", Method.Post);
                    request.Timeout = 10000;

                    // MicrosoftDateFormat writes dates as \/Date(...)\/ strings; the same settings
                    // object is used again to read the reply.
                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);

                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        // jsonData is in scope but not passed, so the failure log leaves out the
                        // request body.
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, null);
                        if (failoverResult.statusCode == 0)
                        {
                            result = JsonConvert.DeserializeObject<StatusResult>(response.Content, microsoftDateFormatSettings);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "IsClientVersionCompliant");
                                if (logAction != null)
                                {
                                    // The success log carries both the serialized input and the
                                    // raw reply.
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new StatusResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }

        /// <summary>
        /// Same flow with a 5 s timeout, the shortest of these methods, and the request body goes
        /// into the failure log.
        /// </summary>
        public async Task<Result.LoadDataResult> LoadDataAsync(Input.LoadDataInput input, bool useClientFailOver = false)
        {
            FailoverResult failoverResult = new FailoverResult();
            Result.LoadDataResult result = new Result.LoadDataResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("LoadData", Method.Post);
                    request.Timeout = 5000;

                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);

                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, jsonData);
                        if (failoverResult.statusCode == 0)
                        {
                            // Turns each doubled escape \\/ into \/, so a string that would decode
                            // to \/Date(...)\/ decodes to /Date(...)/ instead, the form Json.NET
                            // reads as a Microsoft-format date.
                            var responseAsStr = response.Content.Replace(@"\\/", @"\/");
                            result = JsonConvert.DeserializeObject<Result.LoadDataResult>(responseAsStr, microsoftDateFormatSettings);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "LoadData");
                                if (logAction != null)
                                {
                                    // Logs the reply as received, not the rewritten text that was
                                    // deserialized.
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new Result.LoadDataResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }

        /// <summary>
        /// Posts with a 10 s timeout. Like IsClientVersionCompliant, it passes null to the failover
        /// check, so a failed login logs {} as its input, while the success log below does include
        /// jsonData.
        /// </summary>
        public async Task<Result.LoginResult> LoginAsync(Input.LoginInput input, bool useClientFailOver = false)
        {
            FailoverResult failoverResult = new FailoverResult();
            Result.LoginResult result = new Result.LoginResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("Login", Method.Post);
                    request.Timeout = 10000;

                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);

                    await Task.Run(() =>
                    {                        
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, null);
                        if (failoverResult.statusCode == 0)
                        {
                            result = JsonConvert.DeserializeObject<Result.LoginResult>(response.Content, microsoftDateFormatSettings);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "Login");
                                if (logAction != null)
                                {
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new Result.LoginResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }
        /// <summary>
        /// doExtendTimeouts multiplies the timeout by ten. The body goes into the failure log, and
        /// on success the info log shows the input without its Loggings entries.
        /// </summary>
        public async Task<Result.SaveDataResult> SaveDataAsync(Input.SaveDataInput input, bool doExtendTimeouts, bool useClientFailOver = false)
        {
            Result.SaveDataResult result = new Result.SaveDataResult();
            FailoverResult failoverResult = new FailoverResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("SaveData", Method.Post);
                    int factor = doExtendTimeouts ? 10 : 1;
                    // Integer math comes first, then the 1.5 factor: factor 1 gives 25000/4 =
                    // 6250, times 1.5 = 9375 ms; factor 10 gives 62500, times 1.5 = 93750 ms.
                    request.Timeout = (int)((25000 * factor / 4) * 1.5);
                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);
                    // Timeout/1000 is integer division, so the two cases log 9s and 93s; N0 groups
                    // the body length with thousands separators.
                    App.logger.LogInfo($"Body lenght:{jsonData.Length:N0}, TO:{request.Timeout/1000}s");
                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, jsonData);
                        if (failoverResult.statusCode == 0)
                        {
                            result = JsonConvert.DeserializeObject<Result.SaveDataResult>(response.Content, microsoftDateFormatSettings);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "SaveData");
                                if (logAction != null)
                                {
                                    // Taken whenever Loggings is not null, empty lists included.
                                    if (input.Loggings!=null || input.Loggings?.Count > 0)
                                    {
                                        // The entries are copied aside and the list is emptied so
                                        // the serialized input leaves them out; the same entries
                                        // are then put back in the same order, leaving input as
                                        // the caller passed it.
                                        List<LogData> loggingData = new List<LogData>(input.Loggings.Count + 1);
                                        loggingData.AddRange(input.Loggings);
                                        input.Loggings.Clear();
                                        // Reassigning jsonData here changes only what is logged;
                                        // the request body was added before Execute.
                                        jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                                        App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                        input.Loggings.AddRange(loggingData);
                                    }
                                    else
                                    {
                                        // No Loggings list, so the input is serialized again
                                        // unchanged for the log.
                                        jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                                        App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                    }
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new Result.SaveDataResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }
        /// <summary>
        /// Posts with a 20 s timeout and logs the body on failure. The input is written with
        /// Microsoft dates, while the reply is read with default Json.NET settings.
        /// </summary>
        public async Task<Result.CheckResult> CheckAsync(Input.CheckInput input, bool useClientFailOver = false)
        {
            Result.CheckResult result = new Result.CheckResult();
            FailoverResult failoverResult = new FailoverResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("Check", Method.Post);
                    request.Timeout = 20000;

                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);

                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, jsonData);
                        if (failoverResult.statusCode == 0)
                        {
                            result = JsonConvert.DeserializeObject<Result.CheckResult>(response.Content);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "Check");
                                if (logAction != null)
                                {
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                result.status = "";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new Result.CheckResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }
        /// <summary>
        /// Same flow as CheckAsync: a 20 s timeout, the body in the failure log and the reply read
        /// with default settings.
        /// </summary>
        public async Task<Result.ControlResult> ControlAsync(Input.ControlInput input, bool useClientFailOver = false)
        {
            Result.ControlResult result = new Result.ControlResult();
            FailoverResult failoverResult = new FailoverResult();

            var networkInfo = IsNetworkAvailable();
            if (networkInfo.statusCode != 0)
            {
                result.status = networkInfo.status;
                result.statusCode = networkInfo.statusCode;
                return result;
            }
            ProcessFailoverTimeExceeded(useClientFailOver);
            do
            {
                try
                {
                    var request = new RestRequest("Control", Method.Post);
                    request.Timeout = 20000;

                    JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                    string jsonData = JsonConvert.SerializeObject(input, microsoftDateFormatSettings);
                    request.AddJsonBody(jsonData);

                    await Task.Run(() =>
                    {
                        RestResponse response = client.Execute(request, CancellationToken.None);
                        failoverResult = CheckAndProcessClientFailOver(response, useClientFailOver, jsonData);
                        if (failoverResult.statusCode == 0)
                        {
                            result = JsonConvert.DeserializeObject<Result.ControlResult>(response.Content);
                            if (App.logger.IsInfoLogged)
                            {
                                var logAction = App.appSettings.LogActions?.Find(e => e.IsLogged && e.Method == "Control");
                                if (logAction != null)
                                {
                                    App.logger.LogInfo($"Response status" + result.status + "-ClientID:" + ID, $"{{\"Input\":{jsonData}, \"Output\":{response.Content} }}");
                                }
                            }
                            failoverResult.doRetry = false;
                        }
                        else
                        {
                            if (failoverResult.doRetry)
                            {
                                // A pending retry sets status to OK rather than the empty text
                                // used by the other methods; the next pass replaces it either way.
                                result.status = "OK";
                                result.statusCode = 0;
                            }
                            else
                            {
                                result.statusCode = failoverResult.statusCode;
                                result.status = failoverResult.status;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    result = new Result.ControlResult()
                    {
                        statusCode = 2,
                        status = ex.Message
                    };
                    failoverResult.doRetry = false;
                }
            } while (failoverResult.doRetry);
            return result;
        }

    }
}
