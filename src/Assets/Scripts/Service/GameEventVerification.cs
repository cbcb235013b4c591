/*
 * Reports game analytics through the LightGame log SDK. Init copies the game's own user id into
 * LGLogManager when the two ids differ, so later events are tied to that id. The currency, battle,
 * item and button methods each build a JSON object by string concatenation and send it with
 * LGLogManager.OnEventV3 under a fixed event name. The remaining OnEvent methods call
 * LGGameReportHelper's predefined events, most of them with fixed sample arguments. The reward ad
 * class calls OnTrophyChange after a verified reward.
 */
using ByteDance.Union;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Utils;

namespace Management.GameData
{
    /// <summary>
    /// 游戏埋点服务
    /// </summary>
    public class GameEventVerification : Singeton<GameEventVerification>
    {
        /// <summary>
        /// The id from UserManager is compared with LGLogManager's, and it is written only when the
        /// two differ, so repeated calls for the same user change nothing.
        /// </summary>
        public void Init()
        {
            // 记录渠道登陆成功的openid,unionid,在获取LGLogMangager的user id,自定义游戏自身埋点Id,并在后续游戏自身埋点与LG的userid打通（通过该方式可以打通）
            var userUniqueID = LGLogManager.GetUserUniqueID();
            Debug.Log("LGLogManager user Id:" + userUniqueID);
            Debug.Log("UserManager user Id:" + Singleton<UserManager>.Instance.GetUserId());
            if (Singleton<UserManager>.Instance.GetUserId() != userUniqueID)
            {
                LGLogManager.SetUserUniqueID(Singleton<UserManager>.Instance.GetUserId());
                Debug.Log("UserUniqueID发生变化");
            }
        }
        /// <summary>
        /// 奖杯变化
        /// </summary>
        /// <param name="delta">获得奖杯</param>
        /// <param name="value">剩余奖杯</param>
        /// <param name="reason">变化原因</param>
        public void OnTrophyChange(int delta, int value, string reason)
        {
            // All fields are fixed except direction, amount, balance and reason. Direction comes
            // from the sign of delta and the amount from its absolute value. For example, delta -3
            // with value 10 and reason "x" gives
            // {"moneytype":1,"moneyid":0,"moneyname":"奖杯","addorreduce":0,"mchange":3,"moneyleft":10,"reason":"x","subreason":""}.
            // A delta of 0 also reports addorreduce 0.
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append("\"moneytype\":" + 1.ToString() + ",");
            str.Append("\"moneyid\":" + 0.ToString() + ",");
            str.Append("\"moneyname\":\"" + "奖杯" + "\",");
            str.Append("\"addorreduce\":" + (delta > 0 ? 1 : 0).ToString() + ",");
            str.Append("\"mchange\":" + (Math.Abs(delta)).ToString() + ",");
            str.Append("\"moneyleft\":" + value.ToString() + ",");
            // reason is inserted verbatim between quotes, so it must not contain a double quote or
            // backslash if the payload is to stay valid JSON.
            str.Append("\"reason\":\"" + reason + "\",");
            str.Append("\"subreason\":\"" + "" + "\"");
            str.Append("}");
            Debug.Log(str);
            LGLogManager.OnEventV3("ohayoo_game_moneyflow", str.ToString());
            Debug.Log("奖杯变化");
        }    
        /// <summary>
        /// 引导完成
        /// </summary>
        /// <param name="index">关卡编号</param>
        /// <param name="battleresult">可为空，战斗结果</param>
        /// <param name="resultid">结果编号</param>
        /// <param name="passed">是否通关</param>
        /// <param name="costtime">战斗时长<para/>(单位：秒)</param>
        /// <param name="battlelevel">关卡战力</param>
        /// <param name="battlerole">角色选择，可为空</param>
        public void OnTutorialFinish(int index,int battleresult, int resultid, int passed, int costtime, int battlelevel, string battlerole)
        {
            // Same battlemap payload as OnTournamentFinish, but with a fixed battletype and
            // mapchapter 0. submapid is always an empty string, and battlerole is the only caller
            // value that is quoted.
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append("\"battletype\":" + "\"引导关卡\"" + ",");
            str.Append("\"mapchapter\":" + 0.ToString() + ",");
            str.Append("\"mapid\":" + index.ToString() + ",");
            str.Append("\"submapid\":" + "\"\"" + ",");
            str.Append("\"battleresult\":" + battleresult.ToString() + ",");
            str.Append("\"resultid\":" + resultid.ToString() + ",");
            str.Append("\"passed\":" + passed.ToString() + ",");
            str.Append("\"costtime\":" + costtime.ToString() + ",");
            str.Append("\"battlelevel\":" + battlelevel.ToString() + ",");
            // A null battlerole concatenates as an empty string, giving "battlerole":"".
            str.Append("\"battlerole\":" + "\""+ battlerole + "\"");
            str.Append("}");
            Debug.Log(str);
            // Both battle reports share the event name ohayoo_game_battlemap and differ only in
            // battletype and mapchapter.
            LGLogManager.OnEventV3("ohayoo_game_battlemap", str.ToString());
            Debug.Log("引导上报");
        }
        /// <summary>
        /// 段位赛完成
        /// </summary>
        /// <param name="mapchapter">段位编号</param>
        /// <param name="index">关卡编号</param>
        /// <param name="battleresult">可为空，战斗结果</param>
        /// <param name="resultid">结果编号</param>
        /// <param name="passed">是否通关</param>
        /// <param name="costtime">战斗时长<para/>(单位：秒)</param>
        /// <param name="battlelevel">关卡战力</param>
        /// <param name="battlerole">角色选择，可为空</param>
        public void OnTournamentFinish(int mapchapter,int index, int battleresult, int resultid, int passed, int costtime, int battlelevel, string battlerole)
        {
            // Differs from OnTutorialFinish only in battletype and in taking mapchapter from the
            // caller.
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append("\"battletype\":" + "\"段位赛关卡\"" + ",");
            str.Append("\"mapchapter\":" + mapchapter.ToString() + ",");
            str.Append("\"mapid\":" + index.ToString() + ",");
            str.Append("\"submapid\":" + "\"\"" + ",");
            str.Append("\"battleresult\":" + battleresult.ToString() + ",");
            str.Append("\"resultid\":" + resultid.ToString() + ",");
            str.Append("\"passed\":" + passed.ToString() + ",");
            str.Append("\"costtime\":" + costtime.ToString() + ",");
            str.Append("\"battlelevel\":" + battlelevel.ToString() + ",");
            str.Append("\"battlerole\":" + "\"" + battlerole + "\"");
            str.Append("}");
            Debug.Log(str);
            LGLogManager.OnEventV3("ohayoo_game_battlemap", str.ToString());
            Debug.Log("引导上报");
        }
        /// <summary>
        /// 装备获得上报
        /// </summary>
        /// <param name="itemtype">装备分类</param>
        /// <param name="itemid">道具Id</param>
        /// <param name="itemname">道具名称</param>
        /// <param name="addorreduce">增加“1”，减少“0”</param>
        /// <param name="ichange">道具本次变化量</param>
        /// <param name="itemleft">道具剩余数量</param>
        /// <param name="reason">变化原因</param>
        /// <param name="subreason">子原因</param>
        /// <param name="moneytype">当场替代型道具分类<para/>(非必填，非当场替代道具可填0.代币化：进入游戏时给玩家一个数字ID，后续该ID代表具体物品)</param>
        /// <param name="mchange">当场替代型道具的金额变化量<para/>(例如：元气石消耗6颗，获得金币600)</param>
        /// <param name="isbind">道具绑定<para/>（ 0未知，1绑定，1.5半绑定，2不绑定）</param>
        public void OnEquipmentGain(int itemtype, int itemid, string itemname, int addorreduce, int ichange, int itemleft,string reason, string subreason, int moneytype, int mchange, int isbind)
        {
            // Numeric arguments are written unquoted, while itemname, reason and subreason are
            // quoted verbatim and follow the same no-quote rule as reason in OnTrophyChange.
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append("\"itemtype\":" + itemtype.ToString() + ",");
            str.Append("\"itemid\":" + itemid.ToString() + ",");
            str.Append("\"itemname\":\"" + itemname + "\",");
            str.Append("\"addorreduce\":" + addorreduce.ToString() + ",");
            str.Append("\"ichange\":" + ichange.ToString() + ",");
            str.Append("\"itemleft\":" + itemleft.ToString() + ",");
            str.Append("\"reason\":\"" + reason + "\",");
            str.Append("\"subreason\":\"" + subreason + "\",");
            str.Append("\"moneytype\":" + moneytype.ToString() + ",");
            str.Append("\"mchange\":" + mchange.ToString() + ",");
            // This is the last field, so no comma comes before the closing brace.
            str.Append("\"isbind\":" + isbind.ToString() );
            str.Append("}");
            Debug.Log(str);
            LGLogManager.OnEventV3("ohayoo_game_itemflow", str.ToString());
            Debug.Log("装备获取上报");
        }
        /// <summary>
        /// 按钮点击数据上报
        /// </summary>
        /// <param name="buttontype">按钮类型</param>
        /// <param name="buttonid">按钮Id</param>
        /// <param name="buttonname">按钮名称</param>
        /// <param name="buttonresult">按钮点击结果</param>
        /// <param name="extInfo">额外的信息描述</param>
        public void OnButtonClick(string buttontype,string buttonid,string buttonname, int buttonresult,string extInfo)
        {
            // buttonresult is the only numeric field; the four string fields are quoted verbatim.
            StringBuilder str = new StringBuilder();
            str.Append("{");
            str.Append("\"buttontype\":\"" + buttontype + "\",");
            str.Append("\"buttonid\":\"" +buttonid+ "\",");
            str.Append("\"buttonname\":\"" + buttonname + "\",");
            str.Append("\"buttonresult\":" + buttonresult.ToString() + ",");
            str.Append("\"extInfo\":\"" + extInfo + "\"");
            str.Append("}");
            Debug.Log(str);
            LGLogManager.OnEventV3("ohayoo_game_buttonclick", str.ToString());
            Debug.Log("装备获取上报");
        }

        public void OnEventRegister()
        {
            // Fixed arguments, so every call reports the same registration.
            LGGameReportHelper.OnEventRegister("wechat", true);
            Debug.Log("注册上报");
        }

        public void OnEventLogin()
        {
            // Fixed arguments, so every call reports the same login.
            LGGameReportHelper.OnEventLogin("LGCustomAutoTrack-login", true);
            Debug.Log("登录上报");
        }

        public void OnEventAccessAccount()
        {
            // 注意：此处传入静态值“wechat”表示绑定方式为微信，使用时请根据实际情况调用真实数据
            LGGameReportHelper.OnEventAccessAccount("wechat", true);
            Debug.Log("绑定社交账号");
        }

        public void OnEventPurchase()
        {
            // All purchase values are fixed, so every call reports the same purchase.
            LGGameReportHelper.OnEventPurchase("gift", "flower", "006", 1, "wechat", "$", true, 1);
            Debug.Log("购买道具上报");
        }

        public void OnEventQuest(string questId, string questType, string questName, int questNo, bool isSuccess, string description)
        {
            // Unlike the other wrappers here, this one passes caller data through unchanged.
            LGGameReportHelper.OnEventQuest(questId, questType, questName, questNo, isSuccess, description);
            Debug.Log("完成教学任务/副本上报");
        }

        public void OnEventUpdateLevel()
        {
            // Always reports level 99, since the method takes no level argument.
            LGGameReportHelper.OnEventUpdateLevel(99);
            Debug.Log("升级上报");
        }

        /// <summary>
        /// This method and the next four send only fixed arguments, so each call reports identical
        /// data.
        /// </summary>
        public void OnEventCreateGameRole()
        {
            LGGameReportHelper.OnEventCreateGameRole("LGCustomAutoTrack-reborn");
            Debug.Log("创建角色上报");
        }

        public void OnEventViewContent()
        {
            LGGameReportHelper.OnEventViewContent("LGCustomAutoTrack-skin", "skin-1", "19879");
            Debug.Log("查看内容/商品详情上报");
        }

        public void OnEventAddCart()
        {
            LGGameReportHelper.OnEventAddCart("LGCustomAutoTrack-cart", "goods", "78657", 800, true);
            Debug.Log("添加到购物⻋上报");
        }

        public void OnEventAddToFavorite()
        {
            LGGameReportHelper.OnEventAddToFavorite("LGCustomAutoTrack-favourite", "favourite", "9089", 899, true);
            Debug.Log("添加到收藏上报");
        }

        public void OnEventCheckOut()
        {
            LGGameReportHelper.OnEventCheckOut("LGCustomAutoTrack-checkout", "flower", "flower1", 900, true, "coin", "coin", true, 700);
            Debug.Log("提交购买/下单上报");
        }
        public void OnEventAccessPaymentChannel()
        {
            // 注意：此处传入静态值“wechat”表示支付方式为微信支付，使用时请根据实际情况调用真实数据
            LGGameReportHelper.OnEventAccessPaymentChannel("wechat", true);
            Debug.Log("添加支付渠道上报");
        }
        public void OnEventV3()
        {
            // Sends event test1 with a fixed one-field JSON body.
            LGLogManager.OnEventV3("test1", "{\"app\":\"name\"}");
            Debug.Log("自定义埋点上报");
        }

        /// <summary>
        /// Only logs; nothing is cleared in LGLogManager.
        /// </summary>
        public void ClearUserID()
        {
            Debug.Log("log out ");
        }

        /// <summary>
        /// Logs each device and user identifier that LGLogManager exposes, sends one sample event
        /// through each event API, triggers manual activation and sets one header entry.
        /// </summary>
        private void TestLogManager()
        {
            Debug.Log("GetDid:" + LGLogManager.GetDid());
            Debug.Log("GetIid:" + LGLogManager.GetIid());
            Debug.Log("GetOpenUdid:" + LGLogManager.GetOpenUdid());
            Debug.Log("GetSsid:" + LGLogManager.GetSsid());
            Debug.Log("GetUdid:" + LGLogManager.GetUdid());
            Debug.Log("GetClientUdid:" + LGLogManager.GetClientUdid());
            Debug.Log("GetUserUniqueID:" + LGLogManager.GetUserUniqueID());

            LGLogManager.OnEventV3("event_key", "{\"key\":\"value\"}");
            LGLogManager.OnInternalEventV3("OnInternalEventV3_key", "{\"key\":\"value\"}", "second_appid", "second_appname", "product_type");
            LGLogManager.OnMiscEvent("OnMiscEvent_type", "{\"key\":\"value\"}");

            LGLogManager.ManualActivate();

            Dictionary<string, string> headerInfo = new Dictionary<string, string>();
            headerInfo.Add("headerkey_test", "headerValue_test");
            LGLogManager.SetHeaderInfo(headerInfo);
        }
    }
}
