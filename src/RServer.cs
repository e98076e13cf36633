using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ralderix;
using SimpleJSON;
using Fabric.Crashlytics;

namespace IdleDefense
{
    /// <summary>
    /// Result of one request: sendSuccess is false when WWW reported an error, and data then holds
    /// the error text instead of the body.
    /// </summary>
    public class RequestResponse
    {
        public bool sendSuccess;
        public string data;
    }

    public class RServer
    {
        /// <summary>
        /// The game server's address, without a trailing slash. The start sets it before the
        /// first request; the request URLs below are built from it when they are read.
        /// </summary>
        public static string URL_MAIN = "http://127.0.0.1:8765";

        /// <summary>
        /// These are defaults for contact and ad settings; checkGameConfig replaces all eight with
        /// server values after a successful config response.
        /// </summary>
        public static string EMAIL_TO = "contact@mail.example";
        public static string EMAIL_CC_TO = string.Empty;
        public static string EMAIL_TEMPLATE = string.Empty;
        public static string EMAIL_TEMPLATE_PASS = string.Empty;

        public static string ID_AD_GG_BANNDER = string.Empty;
        public static string ID_AD_GG_INTERSTITIAL_ID = string.Empty;
        public static string ID_UNITY_APP = string.Empty;
        public static string ID_AD_UNITY_VIDEO = string.Empty;

        public static string URL_USE_GIFT_CODE { get { return URL_MAIN + "/semi_heroes/player/useGiftCode"; } }
        public static string URL_LOGIN { get { return URL_MAIN + "/semi_heroes/player/autologin"; } }
        public static string URL_GAME_CONFIG { get { return URL_MAIN + "/semi_heroes/index/getconfig"; } }
        public static string URL_GET_DATE { get { return URL_MAIN + "/semi_heroes/index/getdate"; } }
        
        /// <summary>
        /// is connection to server
        /// </summary>
        public static bool connected = false;

        /// <summary>
        /// These hold the server date from the last successful getDate and the Time.time at which
        /// it arrived; getCurrentTime adds the seconds since then.
        /// </summary>
        public static DateTime? severTime;
        public static float startTime;

        /// <summary>
        /// Set while a date request is in flight, so repeated getDate calls send no duplicates; it
        /// is cleared when the response arrives, success or not.
        /// </summary>
        private static bool isProcessing;

        /// <summary>
        /// When not connected, the login sequence runs first and the request is sent from its
        /// callback whether or not login succeeded.
        /// </summary>
        public static void submitRequestWithLogin(string pUrl, string[] pFields, string[] pValues, UnityEngine.Events.UnityAction<RequestResponse> onResponsed)
        {
            if (connected)
            {
                submitRequest(pUrl, pFields, pValues, onResponsed);
                return;
            }
            loginToRalderixServer((bool result) =>
                {
                    submitRequest(pUrl, pFields, pValues, onResponsed);
                });
        }

        public static void submitRequest(string pUrl, string[] pFields, string[] pValues, UnityEngine.Events.UnityAction<RequestResponse> onResponsed)
        {
            try 
            {
                // Every form carries a fixed key/value pair ahead of the caller's fields. pValues
                // must have at least as many entries as pFields, since values are read by the same
                // index.
                WWWForm form = new WWWForm();
                form.AddField("key", "value");
                if (pFields != null)
                {
                    for (int i = 0; i < pFields.Length; i++)
                    {
                        form.AddField(pFields[i], pValues[i]);
                    }
                }
                CoroutineUtil.StartCoroutine(iESubmitRequest(form, pUrl, pFields, pValues, onResponsed));
            } 
            catch (Exception ex) 
            {
                // Any exception while building the form is logged and sent to Crashlytics, and
                // onResponsed is then never called.
                Debug.LogError(ex.ToString());
                Crashlytics.RecordCustomException("My Custom Exception", string.Empty, ex.StackTrace.ToString());
            }
        }

        static IEnumerator iESubmitRequest(WWWForm pForm, string url, string[] fields, string[] values, UnityEngine.Events.UnityAction<RequestResponse> onResponsed)
        {
            // Passing a form makes WWW send a POST; yielding it suspends the coroutine until the
            // request completes.
            WWW w = new WWW(url, pForm);
            yield return w;

            // A non-empty error string decides failure even if a body arrived. Both branches strip
            // the meta charset tag and trim, so callers parse plain text.
            if (!string.IsNullOrEmpty(w.error))
            {
                Debug.LogError("RServer:" + w.error);
                if (onResponsed != null)
                {
                    onResponsed(new RequestResponse()
                            {
                                sendSuccess = false,
                                data = w.error.Replace("<meta charset=\"utf-8\">", string.Empty).Trim()
                            });
                }
            }
            else
            {
                
                if (onResponsed != null)
                {
                    onResponsed(new RequestResponse()
                            {
                                sendSuccess = true,
                                data = w.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim()
                            });
                }
            }
        }

        public static void checkGameConfig()
        {
            submitRequest(URL_GAME_CONFIG, null, null, (RequestResponse e) =>
                {
                    if (e.sendSuccess)
                    {
                        try
                        {
                            JSONNode node = JSON.Parse(e.data);
                            // The config is applied only when the JSON's result field equals
                            // success. Otherwise the message, if any, is logged and the earlier
                            // values stay; parse errors are logged the same way.
                            bool result = node["result"] == "success";
                            if (result)
                            {
                                EMAIL_TO = (string)node["email_to"];
                                EMAIL_CC_TO = (string)node["cc_to"];
                                EMAIL_TEMPLATE = (string)node["template_email"];
                                EMAIL_TEMPLATE_PASS = (string)node["template_email_pass"];

                                ID_AD_GG_BANNDER = (string)node["google_bannder_id"];
                                ID_AD_GG_INTERSTITIAL_ID = (string)node["google_interstitial_id"];
                                ID_UNITY_APP = (string)node["unity_app_id"];
                                ID_AD_UNITY_VIDEO = (string)node["unity_video_ad_id"];
                            }
                            else
                            {
                                if (node["message"] != null)
                                {
                                    Debug.LogError(node["message"]);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(ex.ToString());
                        }
                    }
                    else
                    {
                        Debug.LogError("Could not connect to server!");
                    }
                });
        }

        public static void checkConnection(Action<bool> pOnFinished)
        {
            CoroutineUtil.StartCoroutine(iECheckConnection(pOnFinished));
        }

        public static IEnumerator iECheckConnection(Action<bool> pOnFinished)
        {
            // A plain GET to the base URL; any error sets connected to false. pOnFinished is
            // called without a null check, so callers must pass one.
            WWW www = new WWW(URL_MAIN);
            yield return www;

            if (www.error != null)
            {
                connected = false;
                pOnFinished(false);
            }
            else
            {
                connected = true;
                pOnFinished(true);
            }
        }

        /// <summary>
        /// Does nothing while an earlier request is pending. When the reply parses as a DateTime,
        /// it becomes the new anchor and startTime is reset to the current Time.time.
        /// </summary>
        public static void getDate()
        {
            if (isProcessing)
            {
                return;
            }
            isProcessing = true;
            submitRequest(URL_GET_DATE, null, null, (e) =>
                {
                    DateTime date;
                    if (e.sendSuccess && DateTime.TryParse(e.data, out date))
                    {
                        severTime = date;
                        startTime = Time.time;
                    }
                    isProcessing = false;
                });
        }

        public static float getEllapsedTime()
        {
            return Time.time - startTime;
        }

        /// <summary>
        /// Returns the server time advanced by local elapsed time. For example, a server time of
        /// 12:00:00 received at Time.time 100 and read at Time.time 160 gives 12:01:00. Before any
        /// date has arrived it starts a fetch and returns null, so callers must try again later.
        /// </summary>
        public static DateTime? getCurrentTime()
        {
            if (severTime != null)
            {
                return severTime.Value.AddSeconds(getEllapsedTime());
            }
            getDate();
            return null;
        }

        /// <summary>
        /// pOnFinished(true) runs right after the login request is sent, not after its reply. It
        /// also runs when no play-service user id is known and no login is posted; false means only
        /// that the base URL was unreachable.
        /// </summary>
        public static void loginToRalderixServer(Action<bool> pOnFinished)
        {
            getDate();
            checkConnection((bool result) => {
                if (result)
                {
                    checkGameConfig();
                    if (!string.IsNullOrEmpty(Temp.loggedPlayServiceUserId))
                    {
                        submitRequest(URL_LOGIN,
                            new string[] { "playServiceId", "platform", "email", "displayName" },
                            new string[] { Temp.loggedPlayServiceUserId, Application.platform.ToString(), FreeData.playServiceEmail, Temp.loggedPlayServiceUserName },
                            (RequestResponse e) =>
                            {
                                if (e.sendSuccess)
                                {
                                    try
                                    {
                                        JSONNode node = JSON.Parse(e.data);
                                        // The login reply is read as an array whose first element
                                        // holds result, id_player and displayName; on success
                                        // id_player is stored as FreeData.playerId.
                                        bool resultLogin = node[0]["result"] == "success";
                                        if (resultLogin)
                                        {
                                            Debug.Log("RServer:Login Connect server success! " + node[0]["id_player"] + " " + node[0]["displayName"]);
                                            FreeData.playerId = (int)node[0]["id_player"];
                                        }
                                        else
                                        {
                                            Debug.LogError("RServer:Login " + node[0]["message"]);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError("RServer:Login " + ex.ToString() + "\n" + e.data);
                                    }
                                }
                                else
                                {
                                    Debug.LogError("RServer:Login Could not connect to server!");
                                }
                            });
                    }
                    if (pOnFinished != null)
                    {
                        pOnFinished(true);
                    }
                }
                else 
                {
                    Debug.LogError("Could not connect to server!");
                    if (pOnFinished != null)
                    {
                        pOnFinished(false);
                    }
                }
            });
        }
    }
}
