/*
 * Stores uploaded ID-card images under wwwroot/img/IdCard with fresh names, and fetches a platform
 * access token or the platform's callback addresses from OAuth.ApiHost. Each platform call is a
 * blocking GET whose raw reply text, or the exception message, is wrapped with a success flag in a
 * JSON string; the access_token inside the first call's data is what the second call takes.
 */
using Aliyun.Acs.Core.Exceptions;
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.ViewModels;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OffRoadModel.Models;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CrossCountryApplet.Data.Repositories;
using Aliyun.OSS;
using System.Text;
using static System.Runtime.InteropServices.RuntimeInformation;
using System.Runtime.InteropServices;



namespace CrossCountryApplet.Data.Repositories
{
    [Route("api/[controller]/[action]")]
    [ApiController]
    public class WeChat : ControllerBase
    {
        /// 上传图片

        [Microsoft.AspNetCore.Mvc.HttpPost]
        public async Task<object> PostImgIdCard()
        {
            // Reading Request.Form needs a form content type; any other content type makes it
            // throw.
            var files = Request.Form.Files;

            // Resolved against the process's current directory, not the content root, so the
            // folder depends on where the app is started.
            var basePath = Directory.GetCurrentDirectory() + "/wwwroot/img/IdCard/";
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            string fileTypes = ".jpg,.jpeg,.png,.bmp";
            // Sizes are in bytes: a file of 0 bytes or of more than 1,000,000 bytes is refused.
            int maxSize = 1000000;
            // Both keep the last value set in the loop: a message from an earlier file stays even
            // if later files pass, and fileUrl names the last file.
            string Mess = "";
            string fileUrl = "";
            foreach (var formFile in files)
            {
                // Puts the client's name, taken after its last backslash, behind a new GUID, so
                // "C:\pics\card.JPG" becomes "<guid>.card.JPG" and its lower-cased extension is
                // the one that gets checked.
                var fileName = Guid.NewGuid().ToString() + "." + Path.GetFileName(formFile.FileName.Substring(formFile.FileName.LastIndexOf(@"\") + 1));
                var filePath = basePath + fileName;

                ArrayList fileTypeList = ArrayList.Adapter(fileTypes.Split(','));
                // Set before any check, so the URL is returned even for a file that was not
                // written.
                fileUrl = "/img/IdCard/" + fileName;

                string fileExt = System.IO.Path.GetExtension(filePath).ToLower();
                if (formFile.Length == 0 || formFile.Length > maxSize)
                {
                    Mess = "上传文件大小超过限制。";
                }
                if (string.IsNullOrEmpty(fileExt) || Array.IndexOf(fileTypes.Split(','), fileExt) == -1)
                {
                    Mess = "上传文件扩展名是不允许的扩展名。";
                }
                // The two checks above only set Mess; this one repeats them and adds the path
                // check, so a file is written only when all of them pass.
                if (formFile.Length > 0 && formFile.Length <= maxSize && fileTypeList.Contains(fileExt) && IsInsideFolder(basePath, filePath))
                {
                    using (var stream = new FileStream(filePath, FileMode.Create))
                    {
                        await formFile.CopyToAsync(stream);
                    }
                }
            }
            // code is the first file's length in bytes, or 0 when there are no files; it is not a
            // status.
            return new { code = files.Count > 0 ? files[0].Length : 0, Mess, URl = fileUrl };
        }
        /// <summary>
        /// Both paths are made absolute first. Because basePath ends in a separator, a sibling
        /// folder such as IdCard2 fails the prefix test, and the strict length test refuses the
        /// folder itself.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(folder);
            string fullPath = Path.GetFullPath(path);
            return fullPath.Length > fullFolder.Length && fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }
        public string GetWeiXinToken(string appid = "YOUR_APP_ID", string secret = "YOUR_APP_SECRET")
        {
            try
            {
                string url =
                    OAuth.ApiHost + "/cgi-bin/token?grant_type=client_credential&appid=" +
                    appid + "&secret=" + secret;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);//创建请求对象  
                request.Method = "GET";//请求方式  
                request.ContentType = "text/html;charset=utf-8";
                using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.IO.Stream resStream = response.GetResponseStream();//返回结果  
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream,
                    System.Text.Encoding.UTF8);//定义输入 
                string str = sr.ReadToEnd();
                sr.Close();
                resStream.Close();
                // data holds the platform's answer as raw text, so callers must parse JSON nested
                // inside a string.
                return JsonConvert.SerializeObject((
                    new
                    {
                        data = str,
                        success = true
                    }),
                    Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                // Any failure, including the WebException that GetResponse throws for an error
                // status, comes back with success false and its message.
                return JsonConvert.SerializeObject(new { data = ex.Message, success = false }, Newtonsoft.Json.Formatting.None);
            }

        }
        /// <summary>
        /// token is the access_token taken from the data of GetWeiXinToken's reply.
        /// </summary>
        public string GetWeiXinIp(string token)
        {
            try
            {
                string url =
                    OAuth.ApiHost + "/cgi-bin/getcallbackip?access_token=" + token;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);//创建请求对象  
                request.Method = "GET";//请求方式  
                request.ContentType = "text/html;charset=utf-8";
                using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.IO.Stream resStream = response.GetResponseStream();//返回结果  
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream, System.Text.Encoding.UTF8);//定义输入 
                string str = sr.ReadToEnd();

                sr.Close();
                resStream.Close();
                return JsonConvert.SerializeObject((
                    new
                    {
                        data = str,
                        success = true
                    }),
                    Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return JsonConvert.SerializeObject(new { data = ex.Message, success = false }, Newtonsoft.Json.Formatting.None);
            }
        }
    }
}
