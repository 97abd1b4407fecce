/*
 * Exposes the applet's HTTP API under api/CrossCountry. GET actions read user data, dynamics,
 * comments and rankings, and POST actions write users, dynamics, votes, forwards, comments, images
 * and phone bindings, all through the injected service. Each action builds a ResponseModel and
 * sets Code and Message itself. Exceptions caught in an action's try block come back as Code 500,
 * or 501 in SMS binding, inside the body. Text and image writes first pass SafetyDetectionTest or
 * SafetyDetectionImg, which use GetSafetyDetection to fetch a WeChat access token through OAuth
 * and check the content; only a 200 lets the service write run. Phone binding takes two calls in
 * order: AuthenticationSMS returns a token in RequestId, and SMSVerificationBinding needs that
 * token back together with the phone and code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.Services;
using CrossCountryApplet.ViewModels;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using OffRoadModel.Models;

namespace CrossCountryApplet.Controllers
{
    /// <summary>
    /// 越野资讯API
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class CrossCountryController : ControllerBase
    {
        /// <summary>
        /// 动态管理
        /// </summary>
        public readonly ICrossCountryService _CrossCountryService;

        /// <summary>
        /// 授权
        /// </summary>
        private JwtHelper jwt = new JwtHelper();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CrossCountryService"></param>
        public CrossCountryController(ICrossCountryService CrossCountryService)
        {
            // The service comes from dependency injection, and the actions hand all data work to
            // it, so the controller keeps no data state of its own.
            _CrossCountryService = CrossCountryService;
        }

        #region Get

        /// <summary>
        /// 获取查询用户数据信息
        /// </summary>
        /// <returns></returns>
        [Route("GetUsersData")]
        [HttpGet]
        public ResponseModel<List<UserInfo>> GetUsersData(string OpenID = "")
        {
            ResponseModel<List<UserInfo>> responseModel = new ResponseModel<List<UserInfo>>();
            // A null or empty OpenID is rejected with 401 before the service is called. Because
            // the default is "", a request without the parameter also ends up here.
            if (OpenID != null && OpenID != "")
            {
                try
                {
                    var list = _CrossCountryService.GetUsersData(OpenID);
                    // A null result and an empty list are both reported as 204, so a 200 always
                    // carries at least one user. GetWxOpenid relies on this when it reads
                    // Result.Count.
                    if (list == null || list.Count <= 0)
                    {
                        responseModel.Code = 204;
                        responseModel.Message = "未查询到数据！";
                    }
                    else
                    {
                        responseModel.Code = 200;
                        responseModel.Result = list;
                    }
                }
                catch (Exception ex)
                {
                    // The failure goes back inside the response body as Code 500 with the
                    // exception message, rather than as an HTTP error status.
                    responseModel.Code = 500;
                    responseModel.Message = ex.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "参数错误";
            }

            return responseModel;
        }

        /// <summary>
        /// 获取查询用户数动态
        /// </summary>
        /// <returns></returns>
        [Route("GetUserDynamic")]
        [HttpGet]
        public ResponseModel<RespnseDynamic> GetUserDynamic(string dynamicID = "", string OpenID = "", int PageIndex = 1, int PageSize = 5)
        {
            ResponseModel<RespnseDynamic> responseModel = new ResponseModel<RespnseDynamic>();
            // Out-of-range paging input is clamped: a PageIndex below 1 becomes 1, and a PageSize
            // below 1 becomes 5.
            PageIndex = PageIndex <= 0 ? 1 : PageIndex;
            PageSize = PageSize <= 0 ? 5 : PageSize;
            // From here PageIndex holds a row offset, not a page number. Page 3 of size 5 becomes
            // (3 - 1) * 5 = 10, and page 1 becomes 0, so the service receives an offset in its
            // pageIndex argument.
            PageIndex = (PageIndex - 1) * PageSize;


            // The caller's OpenID is echoed back in RequestId whatever the outcome, including
            // errors.
            responseModel.RequestId = OpenID;
            try
            {
                var list = _CrossCountryService.GetUserDynamic(dynamicID, OpenID, PageIndex, PageSize);
                // Unlike GetUsersData, only null counts as no data here. No parameter is required,
                // so an empty dynamicID and OpenID are passed to the service as they are.
                if (list == null)
                {
                    responseModel.Code = 204;
                    responseModel.Message = "未查询到数据！";
                }
                else
                {
                    responseModel.Code = 200;
                    responseModel.Result = list;
                }
            }
            catch (Exception ex)
            {

                responseModel.Code = 500;
                responseModel.Message = ex.Message;
            }


            return responseModel;
        }

        /// <summary>
        /// 获取查询用户动态列表
        /// </summary>
        /// <returns></returns>
        [Route("GetDynamicList")]
        [HttpGet]
        public ResponseModel<List<DynamicList>> GetDynamicList(string OpenID = "", int PageIndex = 1, int PageSize = 5, int orderType = 1)
        {
            ResponseModel<List<DynamicList>> responseModel = new ResponseModel<List<DynamicList>>();
            PageIndex = PageIndex <= 0 ? 1 : PageIndex;
            PageSize = PageSize <= 0 ? 5 : PageSize;
            // Uses the same clamping and offset conversion as GetUserDynamic: PageIndex 2 with
            // PageSize 10 gives offset 10. orderType is passed on unchecked.
            PageIndex = (PageIndex - 1) * PageSize;

            responseModel.RequestId = OpenID;
            try
            {
                var list = _CrossCountryService.GetDynamicList(OpenID, PageIndex, PageSize, orderType);
                // Only a null list gives 204; an empty list comes back as 200 with no items.
                if (list == null)
                {
                    responseModel.Code = 204;
                    responseModel.Message = "未查询到数据！";
                }
                else
                {
                    responseModel.Code = 200;
                    responseModel.Result = list;
                }
            }
            catch (Exception ex)
            {

                responseModel.Code = 500;
                responseModel.Message = ex.Message;
            }


            return responseModel;
        }

        /// <summary>
        /// 获取查询用户动态评论
        /// </summary>
        /// <returns></returns>
        [Route("GetUserCommentData")]
        [HttpGet]
        public ResponseModel<List<CommentData>> GetUserCommentData(string DynamicId = "")
        {
            ResponseModel<List<CommentData>> responseModel = new ResponseModel<List<CommentData>>();
            // A null or empty DynamicId gives 401 without calling the service.
            if (DynamicId != null && DynamicId != "")
            {
                try
                {
                    var data = _CrossCountryService.GetUserCommentData(DynamicId);
                    if (data == null || data.Count <= 0)
                    {
                        responseModel.Code = 204;
                        responseModel.Message = "未查询到数据！";
                    }
                    else
                    {
                        responseModel.Code = 200;
                        responseModel.Result = data;
                    }
                }
                catch (Exception ex)
                {

                    responseModel.Code = 500;
                    responseModel.Message = ex.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "参数错误";
            }


            return responseModel;
        }

        /// <summary>
        /// 获取查询排行榜
        /// </summary>
        /// <returns></returns>
        [Route("GetRankingListData")]
        [HttpGet]

        public ResponseModel<List<RankingList>> GetRankingListData(string OpenId, int PageIndex = 1, int PageSize = 5, int orderType = 1)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            // OpenId has no default and is not checked for empty. Paging is clamped and converted
            // as in GetDynamicList: PageIndex -1 with PageSize 0 becomes 1 and 5, so the offset is
            // (1 - 1) * 5 = 0.
            PageIndex = PageIndex <= 0 ? 1 : PageIndex;
            PageSize = PageSize <= 0 ? 5 : PageSize;
            PageIndex = (PageIndex - 1) * PageSize;
            responseModel.RequestId = OpenId;
            try
            {
                var list = _CrossCountryService.GetRankingListData(OpenId, PageIndex, PageSize, orderType);
                // Here an empty list counts as no data (204), unlike in GetDynamicList.
                if (list == null || list.Count <= 0)
                {
                    responseModel.Code = 204;
                    responseModel.Message = "未查询到数据！";
                }
                else
                {
                    responseModel.Code = 200;
                    responseModel.Result = list;
                }
            }
            catch (Exception e)
            {

                responseModel.Code = 500;
                responseModel.Message = e.Message;
            }


            return responseModel;
        }

        #endregion
        #region Post

        /// <summary>
        /// 发布&更新用户信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        [Route("AddOrModifyUserInfo")]
        [HttpPost]

        public ResponseModel<List<RankingList>> AddOrModifyUserInfo(UserInfo user)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            // The user must carry a non-empty OpenId; without one, nothing is checked or written.
            if (user != null && user.OpenId != null && user.OpenId != "")
            {
                try
                {
                    // Every public property of the user is flattened into text and content-checked
                    // before the service is allowed to write.
                    int checkCode = SafetyDetectionTest(user);
                    if (checkCode == 200)
                    {
                        int result = _CrossCountryService.AddOrModifyUserInfo(user);
                        // A service result of 0 is reported as 204. Any other value counts as
                        // success, with Result left null.
                        if (result == 0)
                        {
                            responseModel.Code = 204;
                            responseModel.Message = "数据有误！";
                        }
                        else
                        {
                            responseModel.Code = 200;
                            responseModel.Result = null;
                        }
                    }
                    else
                    {
                        // Any non-200 code from the check is reported here as 409: a rejection
                        // (409), a token failure (400) or an exception inside the check (500).
                        responseModel.Code = 409;
                        responseModel.Message = "参数验证不通过";
                    }
                }
                catch (Exception e)
                {
                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }

            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }

            return responseModel;
        }

        /// <summary>
        /// 发布&更新动态
        /// </summary>
        /// <returns></returns>
        [Route("AddOrModifyDynamic")]
        [HttpPost]

        public ResponseModel<List<RankingList>> AddOrModifyDynamic(UserDynamic Dynamic)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            if (Dynamic != null)
            {
                try
                {
                    // Follows the same flow as AddOrModifyUserInfo, but no field of the dynamic is
                    // required before the content check.
                    int checkCode = SafetyDetectionTest(Dynamic);
                    if (checkCode == 200)
                    {
                        int result = _CrossCountryService.AddOrModifyDynamic(Dynamic);
                        if (result == 0)
                        {
                            responseModel.Code = 204;
                            responseModel.Message = "未查询到数据！";
                        }
                        else
                        {
                            responseModel.Code = 200;
                            responseModel.Result = null;
                        }
                    }
                    else
                    {
                        responseModel.Code = 409;
                        responseModel.Message = "参数验证不通过";
                    }

                }
                catch (Exception e)
                {
                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }

            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }

            return responseModel;
        }

        /// <summary>
        /// 发布&取消投票
        /// </summary>
        /// <returns></returns>
        [Route("AddOrModifyVoteInfo")]
        [HttpPost]

        public ResponseModel<List<RankingList>> AddOrModifyVoteInfo(UserVoteInfo VoteInfo)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            if (VoteInfo != null)
            {
                try
                {
                    // Votes skip the content check and go straight to the service. A result of 0
                    // is reported as failure; anything else is success.
                    int result = _CrossCountryService.AddOrModifyVoteInfo(VoteInfo);
                    if (result == 0)
                    {
                        responseModel.Code = 204;
                        responseModel.Message = "操作失败！";
                    }
                    else
                    {
                        responseModel.Code = 200;
                        responseModel.Result = null;
                    }
                }
                catch (Exception e)
                {

                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }
            return responseModel;
        }

        /// <summary>
        /// 动态转发
        /// </summary>
        /// <returns></returns>
        [Route("ModifyForwardingNumber")]
        [HttpPost]
        public ResponseModel<List<RankingList>> ModifyForwardingNumber(ModifyForwardingNumber Dynamic)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            // A DynamicId of 0 or less is rejected with 401.
            if (Dynamic != null && Dynamic.DynamicId > 0)
            {
                try
                {
                    // Success needs an exact 200 from the service; a result of 0 gives 204.
                    int result = _CrossCountryService.ModifyForwardingNumber(Dynamic);
                    if (result == 0)
                    {
                        responseModel.Code = 204;
                        responseModel.Message = "操作失败！";
                    }
                    else if (result == 200)
                    {
                        responseModel.Code = 200;
                        responseModel.Result = null;
                    }
                }
                catch (Exception e)
                {

                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }
            return responseModel;
        }

        /// <summary>
        /// 发布&修改评论
        /// </summary>
        /// <param name="Comment"></param>
        /// <returns></returns>
        [Route("AddOrModifyUserComment")]
        [HttpPost]
        public ResponseModel<List<RankingList>> AddOrModifyUserComment(UserComment Comment)
        {
            ResponseModel<List<RankingList>> responseModel = new ResponseModel<List<RankingList>>();
            if (Comment != null)
            {
                try
                {
                    // The comment's properties are checked as text before the write, as for users
                    // and dynamics.
                    int checkCode = SafetyDetectionTest(Comment);
                    if (checkCode == 200)
                    {
                        int result = _CrossCountryService.AddOrModifyUserComment(Comment);
                        if (result == 0)
                        {
                            responseModel.Code = 204;
                            responseModel.Message = "未查询到数据！";
                        }
                        else
                        {
                            responseModel.Code = 200;
                            responseModel.Result = null;
                        }
                    }
                    else
                    {
                        responseModel.Code = 409;
                        responseModel.Message = "参数验证不通过";
                    }
                }
                catch (Exception e)
                {

                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }
            return responseModel;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        [Route("AuthenticationSMS")]
        [HttpPost]
        public ResponseModel<List<SMS>> AuthenticationSMS(UserPhone phone)
        {
            ResponseModel<List<SMS>> responseModel = new ResponseModel<List<SMS>>();
            if (phone != null && phone.phoneNumber != "")
            {
                try
                {
                    // The service returns an SMS whose Code is the string "200" on success. Its
                    // RequestId is the value the later binding check is built from.
                    SMS Sms = _CrossCountryService.AuthenticationSMS(phone.phoneNumber);
                    if (Sms.Code == "200")
                    {
                        responseModel.Code = 200;
                        // The phone number and the SMS RequestId are stored as claims in a cookie
                        // sign-in under the "Cookies" scheme. That sign-in is not persistent and
                        // expires three minutes after issue.
                        var claims = new List<System.Security.Claims.Claim>
                        {
                            new System.Security.Claims.Claim("phoneNumber",phone.phoneNumber),
                            new System.Security.Claims.Claim("code",Sms.RequestId),
                        };
                        var claimsIdentity = new System.Security.Claims.ClaimsIdentity(claims, "Customer");
                        var claimsPrincipal = new System.Security.Claims.ClaimsPrincipal(claimsIdentity);

                        HttpContext.SignInAsync("Cookies", claimsPrincipal,
                        new Microsoft.AspNetCore.Authentication.AuthenticationProperties()
                        {
                            ExpiresUtc = DateTime.UtcNow.AddMinutes(3),
                            IsPersistent = false, // 是否记住密码
                            AllowRefresh = true,// 是否自动刷新
                        });
                        // The token carries a digest of RequestId followed by the phone number, in
                        // that order. SMSVerificationBinding recomputes the digest from code +
                        // phone, so the submitted code must equal this RequestId for the check to
                        // pass. The client gets the token in RequestId and must send it back.
                        string Token = jwt.CreateToken(0, JwtHelper.Digest(Sms.RequestId + phone.phoneNumber));
                        responseModel.RequestId = Token;
                        return responseModel;
                    }
                }
                catch (Exception e)
                {
                    responseModel.Code = 500;
                    responseModel.Message = e.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }

            return responseModel;
        }

        /// <summary>
        /// 短信验证码绑定
        /// </summary>
        /// <param name="VerificationInfo"></param>
        /// <returns></returns>
        [Route("SMSverificationbinding")]
        [HttpPost]
        public ResponseModel<List<SMS>> SMSVerificationBinding(VerificationPhone VerificationInfo)
        {
            ResponseModel<List<SMS>> responseModel = new ResponseModel<List<SMS>>();
            // Code starts at 300, so a request whose digest does not match falls through and
            // returns 300 with no message.
            responseModel.Code = 300;
            // The token returned by AuthenticationSMS is decoded back to its digest for the
            // comparison below.
            string Token = jwt.Decoder(VerificationInfo.RequestId);
            if (VerificationInfo != null && VerificationInfo.phone != "" && VerificationInfo.code != "")
            {
                try
                {

                    // For the same phone, the code the user submits must equal the RequestId used
                    // when the token was made; otherwise the two digests differ.
                    if (Token == JwtHelper.Digest(VerificationInfo.code + VerificationInfo.phone))
                    {
                        responseModel.Code = 200;
                        //验证码正确后操作DB
                        responseModel.Result = null;
                        // The service writes the binding only after the code has matched.
                        VerificationRepos Verification = _CrossCountryService.SMSVerificationBinding(VerificationInfo);
                        if (Verification.code == "200")
                        {
                            responseModel.Code = 200;
                            responseModel.Result = null;
                        }
                        else
                        {
                            // A non-200 string code from the service becomes the numeric Code. A
                            // value that Convert.ToInt32 cannot parse throws FormatException,
                            // which the catch turns into 501.
                            responseModel.Code = Convert.ToInt32(Verification.code);
                            responseModel.Message = Verification.msg;
                        }
                        return responseModel;
                    }

                }
                catch (Exception ex)
                {
                    // Errors in this action report 501, not the 500 used by the other actions.
                    responseModel.Code = 501;
                    responseModel.Message = ex.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }

            return responseModel;
        }

        /// <summary>
        /// 用户图片上传
        /// </summary>
        /// <returns></returns>
        [Route("UserImgSave")]
        [HttpPost]
        public ResponseModel<List<string>> UserImgSave(string Url)
        {

            ResponseModel<List<string>> responseModel = new ResponseModel<List<string>>();
            try
            {
                // The service returns a string status and the list of stored image URLs. A "401"
                // status is reported with the message that no more than nine images are allowed.
                var result = _CrossCountryService.UserImgSaveUrl(Url);
                if (result.code == "200")
                {
                    responseModel.Code = 200;
                    responseModel.Result = result.UserImgUrl;
                }
                else if (result.code == "401")
                {
                    responseModel.Code = 401;
                    responseModel.Message = "图片数量不能超过9张";
                }
            }
            catch (Exception ex)
            {
                responseModel.Code = 500;
                responseModel.Message = ex.Message;
            }
            return responseModel;
        }


        /// <summary>
        /// 用户图片上传
        /// </summary>
        /// <returns></returns>
        [Route("UserImgSaveFeile")]
        [HttpPost]
        [RequestFormLimits(ValueCountLimit = 5000)]
        public ResponseModel<List<string>> UserImgSaveFeile(List<IFormFile> files)
        {
            ResponseModel<List<string>> responseModel = new ResponseModel<List<string>>();
            // A null or empty file list gives 401 without running the image check.
            if (files != null && files.Count > 0)
            {
                try
                {
                    // All files are checked as images first. One rejected file fails the whole
                    // upload with 409, and the service is never called, so nothing is saved.
                    int checkCode = SafetyDetectionImg(files);
                    if (checkCode == 200)
                    {
                        // UserImgSave is read through Result, so the action waits for the
                        // asynchronous save to finish. An exception from the task surfaces here
                        // and is caught as 500.
                        var result = _CrossCountryService.UserImgSave(files);
                        if (result.Result.code == "200")
                        {
                            responseModel.Code = 200;
                            responseModel.Result = result.Result.UserImgUrl;
                            return responseModel;
                        }
                        else if (result.Result.code == "401")
                        {
                            responseModel.Code = 401;
                            responseModel.Message = "图片数量不能超过9张";
                        }
                    }
                    else
                    {
                        responseModel.Code = 409;
                        responseModel.Message = "参数验证不通过";
                    }
                }
                catch (Exception ex)
                {
                    responseModel.Code = 500;
                    responseModel.Message = ex.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "未传入参数";
            }
            return responseModel;
        }

        /// <summary>
        /// 用户图片删除
        /// </summary>
        /// <returns></returns>
        [Route("UserImgDelFeile")]
        [HttpPost]
        public ResponseModel<List<string>> UserImgDelFeile(filesInfo filesName)
        {
            ResponseModel<List<string>> responseModel = new ResponseModel<List<string>>();
            // Only a non-empty fileName is passed on. A service result of 1 means success, and 401
            // is reported with the same missing-image message used for the empty case.
            if (filesName.fileName != null && filesName.fileName != "")
            {
                try
                {
                    var result = _CrossCountryService.ImgDel(filesName.fileName);
                    if (result == 1)
                    {
                        responseModel.Code = 200;
                        return responseModel;
                    }
                    else if (result == 401)
                    {
                        responseModel.Code = 401;
                        responseModel.Message = "图片不存在或参数不正确";
                    }
                }
                catch (Exception ex)
                {
                    responseModel.Code = 500;
                    responseModel.Message = ex.Message;
                }
            }
            else
            {
                responseModel.Code = 401;
                responseModel.Message = "图片不存在或参数不正确";
            }
            return responseModel;
        }

        /// <summary>
        /// 获取微信中用户的标识
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [Route("GetWxOpenid")]
        [HttpGet]
        public ResponseModel<IsWxOpenid> GetWxOpenid(string code)
        {

            ResponseModel<IsWxOpenid> responseModel = new ResponseModel<IsWxOpenid>();
            string app_id = "YOUR_WECHAT_APP_ID";
            string app_key = "YOUR_WECHAT_APP_SECRET";
            try
            {
                // The app id, the key, the login code and the grant type "authorization_code" are
                // passed to OAuth to obtain the user's openid.
                IsWxOpenid result = OAuth.GetOpenid(app_id, app_key, code, "authorization_code");
                if (result.code == "200")
                {
                    responseModel.Code = 200;
                    // The openid is looked up by calling GetUsersData directly. Because that
                    // action returns 200 only with a non-empty list, LogonStatus is "true" only
                    // when a user with this openid already exists, and "false" on 204, 401 or 500.
                    ResponseModel<List<UserInfo>> Userinfo = GetUsersData(result.openid);
                    if(Userinfo.Code == 200)
                    {
                        if(Userinfo.Result.Count > 0)
                        {
                            result.LogonStatus = "true";
                        }
                        else
                        {
                            result.LogonStatus = "false";
                        }
                    }
                    else
                    {
                        result.LogonStatus = "false";
                    }
                    responseModel.Result = result;
                    return responseModel;
                }
                else if (result.code == "401")
                {
                    // A "401" from OAuth is returned with the OAuth result attached to the
                    // response.
                    responseModel.Code = 401;
                    responseModel.Result = result;
                    responseModel.Message = "获取失败，请求信息不正确";
                }

            }
            catch (Exception ex)
            {
                responseModel.Code = 500;
                responseModel.Message = ex.Message;
            }
            return responseModel;
        }

        /// <summary>
        /// 安全检测
        /// </summary>
        /// <param name="info">文本值</param>
        /// <param name="istype">类型[1:文本,2:图片]</param>
        /// <param name="File">文件List</param>
        /// <returns></returns>
        public ResponseModel<List<ISSafetyDetection>> GetSafetyDetection(IScontent info, int istype, List<IFormFile> File)
        {
            ResponseModel<List<ISSafetyDetection>> responseModel = new ResponseModel<List<ISSafetyDetection>>();
            // Result is created up front so that each passed check can append its result, and the
            // 400 path can append the token result.
            responseModel.Result = new List<ISSafetyDetection>();
            string app_id = "YOUR_WECHAT_APP_ID";
            string app_key = "YOUR_WECHAT_APP_SECRET";
            try
            {
                // A new access token is fetched on every call, before either kind of check.
                ISSafetyDetection TokenResult = OAuth.GetAccessToken(app_id, app_key);
                if (TokenResult != null && TokenResult.access_token != "")
                {
                    // istype 1 checks the single text in info. Any other value checks each file in
                    // File; a null list there throws, and the catch turns it into 500.
                    if (istype == 1)
                    {
                        ISSafetyDetection result = OAuth.IsOK(info, TokenResult.access_token, istype);
                        // Only an errmsg of exactly "ok" passes. Any other reply returns 409 with
                        // no result added.
                        if (result.errmsg == "ok")
                        {
                            responseModel.Code = 200;
                            responseModel.Result.Add(result);
                            return responseModel;
                        }
                        else
                        {
                            responseModel.Code = 409;
                            return responseModel;
                        }
                    }

                    else
                    {
                        foreach (var item in File)
                        {
                            // Each file is checked with a new OAuth instance and the same token.
                            // The loop returns 409 at the first file whose errmsg is not "ok", so
                            // later files are never checked.
                            OAuth oAuth = new OAuth();
                            ISSafetyDetection result = oAuth.CheckImg(TokenResult.access_token,istype, item);
                            if (result.errmsg == "ok")
                            {
                                responseModel.Code = 200;
                                responseModel.Result.Add(result);
                            }
                            else
                            {
                                responseModel.Code = 409;
                                return responseModel;
                            }
                        }

                        if (responseModel.Code == 200)
                        {
                            return responseModel;
                        }
                    }
                }
                // Reached when the token result is null or has an empty access_token, or when the
                // image loop did not leave Code at 200. It returns 400 with the token result
                // appended.
                responseModel.Code = 400;
                responseModel.Result.Add(TokenResult);
                return responseModel;

            }
            catch (Exception e)
            {

                responseModel.Code = 500;
                responseModel.Message = e.Message;
            }
            return responseModel;
        }

        /// <summary>
        /// 文本安全检测
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int SafetyDetectionTest<T>(T info)
        {
            // Builds one string from every public property of the runtime type as "Name,Value"
            // pairs with no separator between them. OpenId "a" and Name "b" give "OpenId,aName,b"
            // in the order reflection returns the properties, and a null value is written as
            // empty.
            StringBuilder sb = new StringBuilder();

            foreach (var item in info.GetType().GetProperties())
            {
                sb.AppendFormat("{0},{1}", item.Name, item.GetValue(info));
            }
            IScontent scontent = new IScontent();
            scontent.content = sb.ToString();
            // The text goes through the text branch with no file list. Its Code is returned
            // unchanged: 200 means passed, 409 rejected, 400 no token, 500 an exception.
            var result = GetSafetyDetection(scontent, 1, null);
            if (result.Code == 200)
            {
                return 200;
            }
            else
            {
                return result.Code;
            }
        }

        /// <summary>
        /// 图片安全检测
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private int SafetyDetectionImg(List<IFormFile> files)
        {
            // The files go through the image branch with no text, and the Code is returned as it
            // is, just as in SafetyDetectionTest.
            var result = GetSafetyDetection(null, 2, files);
            if (result.Code == 200)
            {
                return 200;
            }
            else
            {
                return result.Code;
            }
        }



        #endregion
    }
}
