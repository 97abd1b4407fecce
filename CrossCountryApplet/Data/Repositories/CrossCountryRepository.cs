/*
 * Wraps an injected data-handle repository for the applet's backend. Query methods pass a filter
 * expression or paging arguments to that handle and return its string result, and Add and Modify
 * return its integer result. Most catch blocks rethrow, but the SMS method catches the exception
 * and puts its message in the response. The image methods build an Aliyun OSS client from
 * connection strings in configuration on every call. They stage files in an Images folder under
 * the content root, upload each one under the key objectName plus a generated file name, and
 * return a URL built from that file name.
 */
using Aliyun.Acs.Core.Exceptions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using OffRoadModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Security.Cryptography;

namespace CrossCountryApplet.Data.Repositories
{
    /// <summary>
    /// Every data operation goes through _DbContextHandle, so this class holds no query logic of
    /// its own beyond what is shown here.
    /// </summary>
    public class CrossCountryRepository : ControllerBase, ICrossCountryRepository
    {
        #region 实例对象
        /// <summary>
        /// 数据上下文
        /// </summary>
        private readonly IDbContextHandleRepository _DbContextHandle;

        /// <summary>
        /// IWeb运行环境
        /// </summary>
        private readonly IHostingEnvironment _hostingEnvironment;

        /// <summary>
        /// 配置文件（取appsetting.json内数据需要）
        /// </summary>
        private IConfiguration _configuration;

        /// <summary>
        /// 权限验证
        /// </summary>
        Models.JwtHelper jwt = new Models.JwtHelper();
        #endregion

        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="IDbContextHandleRepository"></param>
        public CrossCountryRepository(IDbContextHandleRepository IDbContextHandleRepository, IHostingEnvironment hostingEnvironment,
            IConfiguration configuration
            )
        {
            // The injected services are only stored here. The OSS settings are read from
            // _configuration each time an image method runs, not once at construction.
            _configuration = configuration;

            _DbContextHandle = IDbContextHandleRepository;

            _hostingEnvironment = hostingEnvironment;
        }
        #endregion
        #region 数据查询
        /// <summary>
        /// 用户信息
        /// </summary>
        public string GetUsersData(Expression<Func<Users, bool>> f)
        {
            try
            {
                // The filter expression is passed through unchanged, and whatever string the
                // handle returns comes back as is.
                string result1 = _DbContextHandle.GetAllQuery(f);

                return result1;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        /// <summary>
        /// 获取用户车型
        /// </summary>
        public List<UsersCode> GetUsersCode(Expression<Func<UsersCode, bool>> f)
        {
            List<UsersCode> usersCodes = new List<UsersCode>();
            // The handle returns a string, which is parsed below as a JSON array of UsersCode.
            var result = _DbContextHandle.GetAllQuery(f);
            if (result != null)
            {
                // The projection copies only the listed properties into new UsersCode objects, so
                // any other property of UsersCode keeps its default value in the returned list.
                var entity = JsonConvert.DeserializeObject<List<UsersCode>>(result).Select(u => new UsersCode
                {
                    id = u.id,
                    Address = u.Address,
                    LicensePlate = u.LicensePlate,
                    OpenId = u.OpenId,
                    Nickname = u.Nickname,
                    Sex = u.Sex,
                    VehicleType = u.VehicleType,
                    age = u.age,
                    income = u.income,
                    income_home = u.income_home,
                    interest = u.interest,
                    jobs = u.jobs,
                    marriage = u.marriage
                }).ToList();

                return entity;
            }
            else
            {
                // When the query returns null, the caller gets null rather than an empty list, so
                // callers must check for null.
                return null;
            }
        }
        public string GetUserDynamic(Expression<Func<UserDynamic, bool>> f)
        {
            try
            {
                string result = _DbContextHandle.GetAllQuery(f);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        public string GetDynamicList(Expression<Func<UserDynamic, bool>> f, int PageIndex, int PageSize, int orderType)
        {
            try
            {
                // PageIndex, PageSize and orderType are passed through without checks; what they
                // mean is decided by the handle's GetDynamicList.
                string result = _DbContextHandle.GetDynamicList(f, PageIndex, PageSize, orderType);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        /// <summary>
        /// 用户点赞
        /// </summary>
        public string GetIstoVotes(int dynamicId, string OpenId)
        {
            try
            {
                // Both the dynamic id and the OpenId go to the handle, which produces the vote
                // result string.
                string result = _DbContextHandle.GetIstoVotes(dynamicId, OpenId);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        public string GetRankingListData(string OpenId, int pageIndex, int pageSize, int orderType)
        {
            try
            {
                // Grouping, paging and ordering for the ranking are all done by the handle's
                // GetGroupByList.
                var data = _DbContextHandle.GetGroupByList(OpenId, pageIndex, pageSize, orderType);
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public int GetCount<T>(Expression<Func<T, bool>> f) where T : class
        {
            try
            {
                // Works for any class type T the handle can count; the count comes straight from
                // the handle.
                int result = _DbContextHandle.GetCount<T>(f);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        #endregion

        #region 数据修改
        /// <summary>
        /// 修改
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Modify<T>(T entity) where T : class
        {
            try
            {
                // The returned int is whatever the handle's Modified reports for this entity.
                int result = _DbContextHandle.Modified(entity);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        #endregion

        #region 数据添加
        /// <summary>
        /// 添加
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Add<T>(T entity) where T : class
        {
            try
            {
                // The returned int is whatever the handle's Add reports for this entity.
                int result = _DbContextHandle.Add(entity);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        /// <summary>
        /// 实时验证
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public ViewModels.RespnseCommon AuthenticationSMS(string phoneNumber)
        {
            ViewModels.RespnseCommon respnseCommon = new ViewModels.RespnseCommon();
            try
            {
                //模板编号
                string SmsTemplateCode = "SMS_TEMPLATE_CODE";
                //生成验证码
                string Code = string.Empty;
                // Builds four digits, each drawn from 0 to 9 by the cryptographic generator, so
                // the code runs from 0000 to 9999 and keeps leading zeros as a string, for example
                // "0472".
                for (int i = 0; i < 4; i++)
                {
                    Code += RandomNumberGenerator.GetInt32(0, 10).ToString();
                }
                //生成Json对象
                Dictionary<string, string> ParamDict = new Dictionary<string, string>();
                // The digits are sent under the parameter name "code", which the SMS template
                // fills in.
                ParamDict.Add("code", Code);

                var common = _DbContextHandle.AuthenticationSMS(phoneNumber, SmsTemplateCode, ParamDict);
                // The generated code goes back to the caller together with the send result, so the
                // caller can compare it later with what the user enters.
                respnseCommon.Code = Code;
                respnseCommon.Common = common;
                return respnseCommon;
            }
            catch (Exception ex)
            {
                //发生异常，会返回给前端人话。
                respnseCommon.Common.Data = ex.Message;
                return respnseCommon;
            }
        }
        public string SMSVerificationBinding(VerificationPhone verificationInfo)
        {
            try
            {
                return "400";
            }
            catch (Exception ex)
            {
                return "500";
            }
        }
        #endregion

        #region 视频与动态评论查询
        /// <summary>
        /// 用户评论查询
        /// </summary>
        /// <returns></returns>
        public string GetUserCommentData(Expression<Func<UserComment, bool>> f)
        {
            try
            {
                // Comment rows matching the expression come back as the handle's string.
                string result = _DbContextHandle.GetAllQuery(f);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        /// <summary>
        /// 获取单个动态内容
        /// </summary>
        /// <returns></returns>
        public string GetUserDynamic(string dynamicID, string OpenId, int pageIndex, int pageSize)
        {
            try
            {
                // The dynamic id, the viewer's OpenId and the paging values are all resolved by
                // the handle.
                string result = _DbContextHandle.GetUserDynamic(dynamicID, OpenId, pageIndex, pageSize);
                return result;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        #endregion
        /// <summary>
        /// 用户图片保存
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public List<string> UserImgSave(List<IFormFile> files)
        {
            // The result lists one URL per uploaded file, in input order, and an empty input gives
            // an empty list.
            List<string> listImgUrl = new List<string>();
            var endpoint = _configuration.GetConnectionString("endpoint");
            var accessKeyId = _configuration.GetConnectionString("accessKeyId");
            var accessKeySecret = _configuration.GetConnectionString("accessKeySecret");
            var bucketName = _configuration.GetConnectionString("bucketName");
            var objectName = _configuration.GetConnectionString("objectName");
            var client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);

            //k图片地址
            string folderPath = string.Empty;
            // maxSize is 1048576 + 1, so files up to 1048577 bytes pass. If any file is empty or
            // larger than that, the whole call returns null at once, and files handled earlier in
            // the loop have already been written and uploaded.
            try
            {
                //计算图片大小是否符合要求（1M）
                int maxSize = 1048576 + 1;

                //循环图片
                foreach (var photo in files)
                {
                    //判断是否符合大小
                    if (photo.Length == 0 || photo.Length > maxSize) return null;
                    // The stored name is a new GUID, a dot, and the original file name, for
                    // example "<guid>.photo.jpg". This keeps uploads that share a name from
                    // overwriting each other.
                    if (photo.Length > 0)
                    {
                        //文件夹内名称
                        string newFileName = Guid.NewGuid().ToString()
                            + "." + Path.GetFileName(photo.FileName);

                        //新文件名                  
                        folderPath = "/Images/";

                        //getRoot目录+构建文件地址
                        string rootPath = _hostingEnvironment.ContentRootPath;
                        // The OSS key adds the configured objectName prefix. The returned URL is
                        // built from newFileName alone.
                        var objectKey = objectName + newFileName;

                        //完整文件夹地址
                        folderPath = rootPath + folderPath;

                        //文件夹不存在则新建
                        if (!Directory.Exists(folderPath))
                        {
                            // The folder is created on first use. After that, the exists check
                            // skips this step.
                            Directory.CreateDirectory(folderPath);
                        }
                        //完整文件目录地址（文件夹路径+文件名称）
                        string filename = folderPath + newFileName;
                        //新建文件流
                        using (FileStream fs = System.IO.File.Create(filename))
                        {
                            //复制进图片流
                            photo.CopyTo(fs);
                            //刷新
                            fs.Flush();
                        }
                        //阿里云OSS推送图片
                        client.PutObject(bucketName, objectKey, filename);
                        // The URL is the fixed base address plus the generated file name. The
                        // local copy written above stays in the Images folder.
                        string imgUrl = string.Format("https://bucket.oss.example/ApiTest_Image/{0}",
                        //保存图片访问文件夹地址（文件夹 + 文件名称）
                        newFileName);
                        //保存图片链接集合
                        listImgUrl.Add(imgUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                // The bare throw passes any file, folder or OSS error on to the caller.
                throw;
            }
            return listImgUrl;
        }
        public int ImgDel(string fileName)
        {
            //阿里云
            var endpoint = _configuration.GetConnectionString("endpoint");
            // The OSS settings are read again here, with the same keys the upload methods use.
            var accessKeyId = _configuration.GetConnectionString("accessKeyId");
            var accessKeySecret = _configuration.GetConnectionString("accessKeySecret");
            var bucketName = _configuration.GetConnectionString("bucketName");
            var objectName = _configuration.GetConnectionString("objectName");
            var client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);
            //获取url图片名
            try
            {
                // The key is built the same way as in the upload methods, so callers pass the bare
                // generated file name and not the full URL.
                string key = objectName + fileName;
                //删除图片
                client.DeleteObject(bucketName, key);
                // 1 is returned only when DeleteObject does not throw; any failure goes to the
                // catch and is rethrown.
                return 1;
                //返回1
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }

        /// <summary>
        /// URL地址照片到云端OSS
        /// </summary>
        /// <returns></returns>
        public string UserImgSaveUrl(string url)
        {

            #region 阿里云参数配置
            //参数配置
            var endpoint = _configuration.GetConnectionString("endpoint");
            var accessKeyId = _configuration.GetConnectionString("accessKeyId");
            var accessKeySecret = _configuration.GetConnectionString("accessKeySecret");
            var bucketName = _configuration.GetConnectionString("bucketName");
            var objectName = _configuration.GetConnectionString("objectName");
            var client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);
            #endregion
            // imgUrl is set only after a successful upload.
            var imgUrl = "";
            //万一字符串为空则为空
            if (url == string.Empty) return null;
            #region 转换
            //生成完整文件名
            string newfileNameData = RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
            //截取后缀名
            string extension = System.IO.Path.GetExtension(url);
            //文件名
            string newFileName = "Battle_sickness" + System.DateTime.Now.ToString("yyyyMMddmmhhssmmss") + System.DateTime.Now.ToString("yyyyMMddmmhhssmmss") + newfileNameData + extension;
            // The name joins a fixed prefix, the current time formatted twice, a random integer
            // from 0 to int.MaxValue − 1, and the extension taken from the URL. Any space in it is
            // then replaced with a dash character.
            newFileName = newFileName.Replace(' ', '—');
            //存入OSS地址
            var objectKey = objectName + newFileName;

            ///文件夹路径
            string rootPath = _hostingEnvironment.ContentRootPath;
            // The download is staged in the same Images folder that UserImgSave uses.
            string folderPath = rootPath + "/Images/";
            //创建文件夹
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            //创建WebClient实例。
            using var webClient = new WebClient();
            // The local path uses the same generated name as the OSS key, without the objectName
            // prefix.
            string filename = folderPath + newFileName;

            //将图片下载到本地
            webClient.DownloadFile(url, filename);
            //推送阿里云个人对象oss（存储空间名，APP推送的自定义路径，文件夹内文件）
            client.PutObject(bucketName, objectKey, filename);
            // The URL is built from the fixed base address and the generated name, the same way as
            // in UserImgSave.
            imgUrl = string.Format("https://bucket.oss.example/ApiTest_Image/{0}",
             //保存图片访问文件夹地址（文件夹 + 文件名称）
             newFileName);
            //删除文件夹内文件
            System.IO.File.Delete(filename);
            // The local file is deleted before returning, so only the OSS copy remains. If the
            // download or upload throws, the exception reaches the caller and the delete step does
            // not run.
            return imgUrl;
            #endregion
        }

        /// <summary>
        /// 用户投票信息
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public string GetUserVoteInfo(Expression<Func<UserVoteInfo, bool>> f)
        {
            try
            {
                // Vote rows matching the expression come back as the handle's string, with no
                // parsing here.
                string result1 = _DbContextHandle.GetAllQuery(f);
                return result1;
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
    }
}
