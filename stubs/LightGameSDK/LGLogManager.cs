// Stand-in for the LightGame (ByteDance/Ohayoo) SDK's event reporting: events go to the log and are kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ByteDance.Union
{
    public static class LGLogManager
    {
        private static readonly List<(string Name, string Json)> ReportedEvents = new List<(string Name, string Json)>();
        private static string _userUniqueID;

        /// <summary>
        /// For tests: every event reported so far, through LGLogManager or LGGameReportHelper, oldest first.
        /// </summary>
        public static IReadOnlyList<(string Name, string Json)> Events
        {
            get
            {
                return ReportedEvents;
            }
        }

        /// <summary>
        /// This stub gives an empty string for each device and install id getter, where the SDK
        /// gives the ids it assigned.
        /// </summary>
        public static string GetDid()
        {
            return "";
        }

        public static string GetIid()
        {
            return "";
        }

        public static string GetOpenUdid()
        {
            return "";
        }

        public static string GetSsid()
        {
            return "";
        }

        public static string GetUdid()
        {
            return "";
        }

        public static string GetClientUdid()
        {
            return "";
        }

        public static string GetUserUniqueID()
        {
            return _userUniqueID;
        }

        public static void SetUserUniqueID(string userUniqueID)
        {
            _userUniqueID = userUniqueID;
            Debug.Log("[LGLogManager] SetUserUniqueID " + userUniqueID);
        }

        public static void OnEventV3(string eventName, string json)
        {
            Report(eventName, json);
        }

        /// <summary>
        /// The second app, app name and product type arguments are ignored here; only the event
        /// name and JSON are kept.
        /// </summary>
        public static void OnInternalEventV3(string eventName, string json, string secondAppId, string secondAppName, string productType)
        {
            Report(eventName, json);
        }

        public static void OnMiscEvent(string logType, string json)
        {
            Report(logType, json);
        }

        /// <summary>
        /// In this stub this only logs; no activation is sent.
        /// </summary>
        public static void ManualActivate()
        {
            Debug.Log("[LGLogManager] ManualActivate");
        }

        /// <summary>
        /// Only the entry count is logged; the header entries are neither kept nor added to any
        /// report in this stub.
        /// </summary>
        public static void SetHeaderInfo(Dictionary<string, string> headerInfo)
        {
            Debug.Log("[LGLogManager] SetHeaderInfo " + headerInfo.Count + " entries");
        }

        /// <summary>
        /// Events are only written to the Unity log and kept in the in-memory list; nothing is sent
        /// to the SDK's reporting service.
        /// </summary>
        internal static void Report(string eventName, string json)
        {
            Debug.Log("[LGLogManager] event " + eventName + " " + json);
            ReportedEvents.Add((eventName, json));
        }

        internal static void Clear()
        {
            ReportedEvents.Clear();
            _userUniqueID = null;
        }
    }

    /// <summary>
    /// The predefined game events, each reported as a named event with its arguments as JSON.
    /// </summary>
    public static class LGGameReportHelper
    {
        public static void OnEventRegister(string method, bool isSuccess)
        {
            Report("register", ("method", method), ("is_success", isSuccess));
        }

        public static void OnEventLogin(string method, bool isSuccess)
        {
            Report("login", ("method", method), ("is_success", isSuccess));
        }

        public static void OnEventAccessAccount(string type, bool isSuccess)
        {
            Report("access_account", ("type", type), ("is_success", isSuccess));
        }

        public static void OnEventAccessPaymentChannel(string channel, bool isSuccess)
        {
            Report("access_payment_channel", ("channel", channel), ("is_success", isSuccess));
        }

        public static void OnEventPurchase(string contentType, string contentName, string contentId, int contentNumber, string paymentChannel, string currency, bool isSuccess, int currencyAmount)
        {
            Report("purchase", ("content_type", contentType), ("content_name", contentName), ("content_id", contentId), ("content_number", contentNumber), ("payment_channel", paymentChannel), ("currency", currency), ("is_success", isSuccess), ("currency_amount", currencyAmount));
        }

        public static void OnEventQuest(string questId, string questType, string questName, int questNo, bool isSuccess, string description)
        {
            Report("quest", ("quest_id", questId), ("quest_type", questType), ("quest_name", questName), ("quest_no", questNo), ("is_success", isSuccess), ("description", description));
        }

        public static void OnEventUpdateLevel(int level)
        {
            Report("update_level", ("level", level));
        }

        public static void OnEventCreateGameRole(string roleId)
        {
            Report("create_game_role", ("role_id", roleId));
        }

        public static void OnEventViewContent(string contentType, string contentName, string contentId)
        {
            Report("view_content", ("content_type", contentType), ("content_name", contentName), ("content_id", contentId));
        }

        public static void OnEventAddCart(string contentType, string contentName, string contentId, int contentNumber, bool isSuccess)
        {
            Report("add_cart", ("content_type", contentType), ("content_name", contentName), ("content_id", contentId), ("content_number", contentNumber), ("is_success", isSuccess));
        }

        public static void OnEventAddToFavorite(string contentType, string contentName, string contentId, int contentNumber, bool isSuccess)
        {
            Report("add_to_favorite", ("content_type", contentType), ("content_name", contentName), ("content_id", contentId), ("content_number", contentNumber), ("is_success", isSuccess));
        }

        public static void OnEventCheckOut(string contentType, string contentName, string contentId, int contentNumber, bool isVirtualCurrency, string virtualCurrency, string currency, bool isSuccess, int currencyAmount)
        {
            Report("check_out", ("content_type", contentType), ("content_name", contentName), ("content_id", contentId), ("content_number", contentNumber), ("is_virtual_currency", isVirtualCurrency), ("virtual_currency", virtualCurrency), ("currency", currency), ("is_success", isSuccess), ("currency_amount", currencyAmount));
        }

        private static void Report(string eventName, params (string Key, object Value)[] fields)
        {
            StringBuilder json = new StringBuilder("{");
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    json.Append(',');
                }
                AppendString(json, fields[i].Key);
                json.Append(':');
                object value = fields[i].Value;
                if (value is bool flag)
                {
                    json.Append(flag ? "true" : "false");
                }
                else if (value is int number)
                {
                    json.Append(number.ToString(CultureInfo.InvariantCulture));
                }
                else if (value == null)
                {
                    json.Append("null");
                }
                else
                {
                    AppendString(json, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            json.Append('}');
            LGLogManager.Report(eventName, json.ToString());
        }

        private static void AppendString(StringBuilder json, string text)
        {
            json.Append('"');
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    json.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    json.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    json.Append(c);
                }
            }
            json.Append('"');
        }
    }
}
