/*
 * Builds a user identifier by hashing the current time together with a network hardware address.
 * GetUserId turns the current UTC time into whole seconds, appends the address from GetMacAddress
 * and passes the string to EncryptMD5, which returns the 32-character hex MD5 digest. The value
 * changes every second, so two calls can give different IDs.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    /// <summary>
    /// 常用工具类
    /// </summary>
    public static class GameTools
    {
        /// <summary>
        /// 获取用户ID
        /// </summary>
        public static string GetUserId()
        {
            DateTime utcNow = DateTime.Now.ToUniversalTime();
            // Each tick is 100 ns, so after the fixed offset is subtracted, dividing by 10,000,000
            // gives whole seconds counted from that offset.
            string nowTime = ((utcNow.Ticks - 621355968000000000L) / 10000000L).ToString();
            string macAddress = GameTools.GetMacAddress();
            return GameTools.EncryptMD5(nowTime + macAddress);
        }

        /// <summary>
        /// 获取加密后的Md5字符串
        /// </summary>
        /// <param name="password">密码</param>
        public static string EncryptMD5(string password)
        {
            MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
            // Encoding.Default depends on the platform, so non-ASCII input may hash differently on
            // different devices; the digits and hex address that GetUserId passes in are ASCII.
            byte[] data = Encoding.Default.GetBytes(password);
            byte[] result = md5Hash.ComputeHash(data);
            StringBuilder sb = new StringBuilder();
            foreach (byte item in result)
            {
                // Each of the 16 digest bytes becomes two lowercase hex digits.
                sb.Append(item.ToString("x2"));
            }
            return sb.ToString().ToLower();
        }
        
        /// <summary>
        /// 获取MacAddress
        /// </summary>
        private static string GetMacAddress()
        {
            var macAddress = "";
            // Stops at an interface whose Description is "en0" or at the first one with a
            // non-empty address. If neither is found, the last interface's empty address is kept,
            // and with no interfaces at all the result is empty.
            foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (card.Description == "en0")
                {
                    macAddress = card.GetPhysicalAddress().ToString();
                    break;
                }
                else
                {
                    macAddress = card.GetPhysicalAddress().ToString();
                    if (macAddress != "")
                    {
                        break;
                    }
                }
            }
            return macAddress;
       }
    }
}
