/*
 * Supplies app parameters to the LightGame SDK through ILGAppParam. Each getter builds a new
 * dictionary holding one fixed key and value on every call, so a caller can modify the result
 * without affecting later calls.
 */
using ByteDance.Union;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Login登陆应用内相关参数传递例子
/// 开发者需要传递额外参数时建议传递随机参数，防止触发rec
/// </summary>
namespace Management.GameData 
{
    internal class LGAppParam : ILGAppParam
    {
        public Dictionary<string, string> GetAppSSIDs()
        {
            Dictionary<string, string> testLGAppParam = new Dictionary<string, string>();
            testLGAppParam.Add("lg_param_ssid_key", "SetHeaderInfoForIos");
            return testLGAppParam;
        }

        public Dictionary<string, string> GetExtraParams()
        {
            Dictionary<string, string> testLGAppParam = new Dictionary<string, string>();
            testLGAppParam.Add("lg_param_exra_key", "lg_param_value");
            return testLGAppParam;
        }
    }
}
