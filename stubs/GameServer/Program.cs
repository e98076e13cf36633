// Stand-in for the game's HTTP server: a small server on 127.0.0.1 that answers RServer's autologin,
// getdate and useGiftCode from their input (a player id per account, this machine's clock, each gift
// code once per player), and getconfig with the one config it keeps.
// Usage: dotnet run --project stubs/GameServer -- [PORT]   (default 8765; stops on Ctrl+C or end of input)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // gift code -> reward type, reward id, reward amount (reward types as RewardUtils: 1 gem, 2 gold)
        static readonly Dictionary<string, int[]> GIFT_CODES = new Dictionary<string, int[]>
        {
            { "WELCOME", new[] { 1, 0, 100 } },
            { "GOLDRUSH", new[] { 2, 0, 5000 } },
        };

        static readonly Dictionary<string, int> sPlayers = new Dictionary<string, int>();
        static readonly HashSet<string> sUsedCodes = new HashSet<string>();

        public static void Main(string[] pArgs)
        {
            int port = pArgs.Length > 0 ? int.Parse(pArgs[0]) : 8765;
            HttpListener listener = serve(port);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
            while (Console.In.Read() >= 0) { }
            listener.Stop();
        }

        /// <summary>
        /// Answers on 127.0.0.1:pPort from a background thread until the listener is stopped.
        /// </summary>
        public static HttpListener serve(int pPort)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + pPort + "/");
            listener.Start();
            new Thread(() => answerAll(listener)) { IsBackground = true }.Start();
            return listener;
        }

        static void answerAll(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                string reply;
                lock (sPlayers)
                {
                    reply = answer(context.Request.Url.AbsolutePath, readForm(context.Request));
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static Dictionary<string, string> readForm(HttpListenerRequest pRequest)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body = new StreamReader(pRequest.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
            return form;
        }

        public static string answer(string pPath, Dictionary<string, string> pForm)
        {
            string value;
            // The request is known by its path's last two parts, whatever the game's prefix.
            string[] parts = pPath.TrimEnd('/').Split('/');
            switch (parts.Length < 2 ? string.Empty : "/" + parts[parts.Length - 2] + "/" + parts[parts.Length - 1])
            {
                case "/player/autologin":
                    string serviceId = pForm.TryGetValue("playServiceId", out value) ? value : string.Empty;
                    if (serviceId.Length == 0)
                    {
                        return JsonSerializer.Serialize(new[] { new Dictionary<string, object> { { "result", "error" }, { "message", "no playServiceId" } } });
                    }
                    if (!sPlayers.ContainsKey(serviceId))
                    {
                        sPlayers[serviceId] = sPlayers.Count + 1;
                    }
                    return JsonSerializer.Serialize(new[] { new Dictionary<string, object>
                    {
                        { "result", "success" }, { "id_player", sPlayers[serviceId] },
                        { "displayName", pForm.TryGetValue("displayName", out value) ? value : string.Empty },
                    } });
                case "/index/getconfig":
                    return JsonSerializer.Serialize(new Dictionary<string, object>
                    {
                        { "result", "success" }, { "email_to", "support@localhost" }, { "cc_to", string.Empty },
                        { "template_email", string.Empty }, { "template_email_pass", string.Empty },
                        { "google_bannder_id", string.Empty }, { "google_interstitial_id", string.Empty },
                        { "unity_app_id", string.Empty }, { "unity_video_ad_id", "rewarded_video" },
                    });
                case "/index/getdate":
                    return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                case "/player/useGiftCode":
                    string code = (pForm.TryGetValue("giftCode", out value) ? value : string.Empty).ToUpperInvariant();
                    string player = pForm.TryGetValue("playerId", out value) ? value : string.Empty;
                    int[] reward;
                    if (!GIFT_CODES.TryGetValue(code, out reward) || !sUsedCodes.Add(player + "|" + code))
                    {
                        return JsonSerializer.Serialize(new[] { new Dictionary<string, object> { { "result", "error" }, { "message", "Code is not available" } } });
                    }
                    return JsonSerializer.Serialize(new[] { new Dictionary<string, object>
                    {
                        { "result", "success" }, { "reward_type", reward[0] }, { "reward_id", reward[1] }, { "reward_amount", reward[2] },
                    } });
                default:
                    return "ok";
            }
        }
    }
}
