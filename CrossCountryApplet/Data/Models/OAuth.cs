/*
 * Wraps the platform's HTTP endpoints for mini-program login and content safety: it builds request
 * URLs, calls them through one shared static HttpClient and deserializes the replies into
 * IsWxOpenid or ISSafetyDetection. GetAccessToken fetches the service access token and caches it in
 * static fields until HasExpired reports the window closed. IsOK and CheckImg need that token to
 * post text or image content to the check endpoint chosen by a type number. Every call blocks on
 * .Result, so each method returns only after the remote reply has been read.
 */
using System;
using System.Net.Http;
using System.Text;
using CrossCountryApplet.ViewModels;
using Newtonsoft.Json;

namespace CrossCountryApplet.Data.Models
{
    public class OAuth
    {
        /// <summary>
        /// Local time of the last token fetch. Before any fetch it is DateTime.MinValue, which
        /// makes HasExpired report true.
        /// </summary>
        private static DateTime GetAccessToken_Time;
        /// <summary>
        /// Assumed token lifetime in seconds (7200 is two hours). HasExpired takes a 60-second
        /// margin off it.
        /// </summary>
        private static int Expires_Period = 7200;
        /// <summary>
        /// Last fetched access token, shared by every caller; it is null until a fetch returns one.
        /// </summary>
        private static string mAccessToken;
        /// <summary>
        /// WeChat's API host, set at start from the setting WeChatApiHost.
        /// </summary>
        public static string ApiHost = "https://api.weixin.qq.com";

        /// <summary>
        /// 返回访问Url
        /// </summary>
        public static string GetAuthorizeUrl(string appId, string redirectUrl, string state = "state", string scope = "snsapi_base", string responseType = "code")
        {
            // An empty redirect becomes null, which string.Format writes as nothing, leaving
            // redirect_uri with no value. A non-empty redirect is UTF-8 URL-encoded so that its
            // own ? and & cannot split the outer query.
            if (!String.IsNullOrEmpty(redirectUrl))
            {
                redirectUrl = System.Web.HttpUtility.UrlEncode(redirectUrl, Encoding.UTF8);
            }
            else
            {
                redirectUrl = null;
            }

            return string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type={2}&scope={3}&state={4}#wechat_redirect", appId, redirectUrl, responseType, scope, state);
        }

        /// <summary>
        /// One client reused by every static call in the class; CheckImg alone creates and disposes
        /// its own.
        /// </summary>
        public static HttpClient httpClient = new HttpClient();
        /// <summary>
        /// 返回UnionId访问Url
        /// </summary>
        public static string GetOpenIdUrl(string appId, string secret, string code, string grantType = "authorization_code")
        {
            // Values are inserted without URL encoding, so appId, secret and code must already be
            // query-safe.
            string url = string.Format(ApiHost + "/sns/jscode2session?appid={0}&secret={1}&js_code={2}&grant_type={3}", appId, secret, code, grantType);
            return url;
        }
        /// <summary>
        /// 安全校验url
        /// </summary>
        static string GetAccessTokenUrl(string appid, string appSecret)
        {
            try
            {
                // Token request for the client_credential grant; its reply supplies the
                // access_token the check endpoints need.
                string url = string.Format(ApiHost + "/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", appid, appSecret);
                return url;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 安全校验url
        /// </summary>
        static string GetSafetyDetectionUrl(string access_token, int contType)
        {
            try
            {
                // contType 1 selects the text check and 2 the image check; any other value yields
                // null.
                if (contType == 1)
                {
                    string url = string.Format(ApiHost + "/wxa/msg_sec_check?access_token={0}", access_token);
                    return url;
                }
                else if (contType == 2)
                {
                    string url = string.Format(ApiHost + "/wxa/img_sec_check?access_token={0}", access_token);
                    return url;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// 返回自定义登录态，可用于验证一个用户是否已经登录
        /// </summary>
        public static IsWxOpenid GetOpenid(string appId, string secret, string code, string grantType = "authorization_code")
        {
            IsWxOpenid isWxOpenid = new IsWxOpenid();
            try
            {
                string url = GetOpenIdUrl(appId, secret, code, grantType);

                // Blocks until the code-to-session reply body is read; the client's login code is
                // exchanged here for the user's openid.
                string reply = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
                isWxOpenid = JsonConvert.DeserializeObject<IsWxOpenid>(reply);
                // A missing or empty openid marks the result 401, otherwise 200. All other reply
                // fields pass through as deserialized.
                if (isWxOpenid.openid == null || isWxOpenid.openid == "")
                {
                    isWxOpenid.code = "401";
                    return isWxOpenid;
                }
                else
                {
                    isWxOpenid.code = "200";

                    return isWxOpenid;
                }
            }
            catch (Exception)
            {
                isWxOpenid.code = "501";
                throw;
            }
        }
        /// <summary>
        /// 调取token
        /// </summary>
        public static ISSafetyDetection GetSafetyDetection(string appid, string appSecret)
        {
            ISSafetyDetection iSSafetyDetection = new ISSafetyDetection();
            try
            {
                // Fetches a new token on every call, without reading or updating the cached
                // mAccessToken.
                string url = GetAccessTokenUrl(appid, appSecret);
                string reply = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
                ISSafetyDetection tokenReply = JsonConvert.DeserializeObject<ISSafetyDetection>(reply);
                // With a token, it returns the text check's reply to a fixed sample string, not to
                // any user content.
                if (tokenReply.access_token != null && tokenReply.access_token != "")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes("{ \"content\":\"hello world!\" }");
                    var result = new ByteArrayContent(bytes);
                    string url2 = GetSafetyDetectionUrl(tokenReply.access_token, 1);
                    string checkReply = httpClient.PostAsync(url2, result).Result.Content.ReadAsStringAsync().Result;
                    iSSafetyDetection = JsonConvert.DeserializeObject<ISSafetyDetection>(checkReply);
                    return iSSafetyDetection;
                }
                else
                {
                    // Without a token, the result is the token reply with its errcode and errmsg.
                    iSSafetyDetection = tokenReply;
                    return iSSafetyDetection;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 调取token
        /// </summary>
        public static ISSafetyDetection GetAccessToken(string appid, string appSecret)
        {
            ISSafetyDetection iSSafetyDetection = new ISSafetyDetection();
            try
            {
                // Refreshes only when nothing is cached or the 7140-second window has passed. For
                // example, a token fetched at 10:00:00 is reused until 11:59:00 and refetched on
                // the first call after that.
                if (string.IsNullOrEmpty(mAccessToken) || HasExpired())
                {
                    string url = GetAccessTokenUrl(appid, appSecret);
                    string reply = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
                    iSSafetyDetection = JsonConvert.DeserializeObject<ISSafetyDetection>(reply);

                    // The timestamp is set even when the reply lacks a token, but mAccessToken is
                    // then null or empty, so the next call fetches again.
                    mAccessToken = iSSafetyDetection?.access_token;
                    GetAccessToken_Time = DateTime.Now;
                }
                else
                {
                    // On a cache hit only access_token is filled, and the other fields keep their
                    // defaults.
                    iSSafetyDetection.access_token = mAccessToken;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return iSSafetyDetection;
        }
        /// <summary>
        ///图片验证链接调用
        /// </summary>
        public static ISSafetyDetection IsOK<T>(T scontent, string access_token, int Apptype)
        {
            ISSafetyDetection iSSafetyDetection = new ISSafetyDetection();
            try
            {
                // scontent is sent as its JSON serialization, so its property names must match
                // what the chosen endpoint reads. Apptype 1 posts to the text check and 2 to the
                // image check.
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(scontent));
                var result = new ByteArrayContent(bytes);
                string url = GetSafetyDetectionUrl(access_token, Apptype);
                string reply = httpClient.PostAsync(url, result).Result.Content.ReadAsStringAsync().Result;
                iSSafetyDetection = JsonConvert.DeserializeObject<ISSafetyDetection>(reply);
                return iSSafetyDetection;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 图片文件验证
        /// </summary>
        public ISSafetyDetection CheckImg(string access_token, int Apptype, Microsoft.AspNetCore.Http.IFormFile file)
        {
            try
            {
                // The whole upload is buffered in memory and then posted as an
                // application/octet-stream body.
                using var upload = file.OpenReadStream();
                byte[] dataArray = null;
                using (var ms = new System.IO.MemoryStream())
                {
                    upload.CopyTo(ms);
                    dataArray = ms.ToArray();
                }
                string url = GetSafetyDetectionUrl(access_token, Apptype);
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var content = new System.Net.Http.ByteArrayContent(dataArray);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                    var response = httpClient.PostAsync(url, content).Result;
                    var reply = response.Content.ReadAsStringAsync().Result;
                    var resultJson = JsonConvert.DeserializeObject<ISSafetyDetection>(reply);
                    return resultJson;
                }


            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 判断AccessToken是否超时(过期时间提前60s)
        /// </summary>
        /// <returns></returns>
        static bool HasExpired()
        {
            // A token counts as expired 60 seconds before its nominal 7200-second life ends, that
            // is, 7140 seconds after GetAccessToken_Time.
            if (DateTime.Now > GetAccessToken_Time.AddSeconds(Expires_Period).AddSeconds(-60))
            {
                return true;
            }

            return false;
        }

    }
}
