using CrossCountryApplet.Data.Models;
using CrossCountryApplet.ViewModels;
using Microsoft.AspNetCore.Http;
using OffRoadModel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CrossCountryApplet.Services
{
    public interface ICrossCountryService
    {
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        List<UserInfo> GetUsersData(string OpenID);

        /// <summary>
        /// 根据OpenId获取用户投票信息和投票排名
        /// </summary>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        List<RankingList> GetRankingListData(string OpenId,int pageIndex, int pageSize,int orderType);

        /// <summary>
        /// 获取用户的动态
        /// </summary>
        /// <param name="dynamicID"></param>
        /// <param name="OpenId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        RespnseDynamic GetUserDynamic(string dynamicID, string OpenId, int pageIndex, int pageSize);

        /// <summary>
        /// 获取全部用户动态
        /// </summary>
        /// <param name="OpenID"></param>
        /// <returns></returns>
        List<DynamicList> GetDynamicList(string OpenID,int PageIndex, int PageSize, int orderType);

        /// <summary>
        /// 获取用户动态的评论
        /// </summary>
        /// <param name="DynamicId"></param>
        /// <returns></returns>
        List<CommentData> GetUserCommentData(string DynamicId);

        /// <summary>
        /// 用户身份认证 短信验证发送
        /// </summary>
        /// <returns></returns>
        SMS AuthenticationSMS(string phoneNumber);

        /// <summary>
        /// 修改或添加用户信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        int AddOrModifyUserInfo(UserInfo user);

        /// <summary>
        /// 修改或添加用户动态
        /// </summary>
        /// <param name="dynamic"></param>
        /// <returns></returns>
        int AddOrModifyDynamic(UserDynamic Dynamic);

        /// <summary>
        /// 修改或添加用户评论
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        int AddOrModifyUserComment(UserComment comment);

        /// <summary>
        /// 用户图片上传
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        Task<UserImgSRepos> UserImgSave(List<IFormFile> file);


        /// <summary>
        /// 用户图片删除
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        int ImgDel(string fileName);

        /// <summary>
        /// URL图片采集
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        UserImgSRepos UserImgSaveUrl(string Url);

        /// <summary>
        /// 通过短信验证手机号码
        /// </summary>
        /// <param name="verificationInfo"></param>
        /// <returns></returns>
        VerificationRepos SMSVerificationBinding(VerificationPhone verificationInfo);

        /// <summary>
        /// 添加或修改用户投票
        /// </summary>
        /// <param name="voteInfo"></param>
        /// <returns></returns>
        int AddOrModifyVoteInfo(UserVoteInfo voteInfo);

        /// <summary>
        /// 修改转发号码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int ModifyForwardingNumber(ModifyForwardingNumber id);

    }
}
