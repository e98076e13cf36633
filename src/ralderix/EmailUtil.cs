using System;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    public static class EmailUtil
    {
        /// <summary>
        /// Opens the device's mail app on a new mail through a mailto address; empty copy
        /// addresses are left out.
        /// </summary>
        public static void sendEmailByDefaultApp(string pSubject, string pBody, string pTo, string[] pCc)
        {
            List<string> cc = new List<string>();
            foreach (string address in pCc)
            {
                if (!string.IsNullOrEmpty(address))
                {
                    cc.Add(address);
                }
            }
            string url = "mailto:" + pTo + "?subject=" + Uri.EscapeDataString(pSubject) + "&body=" + Uri.EscapeDataString(pBody);
            if (cc.Count > 0)
            {
                url += "&cc=" + string.Join(",", cc);
            }
            Application.OpenURL(url);
        }
    }
}
