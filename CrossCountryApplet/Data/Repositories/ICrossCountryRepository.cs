/*
 * Declares the data-access contract the service layer builds on. Filtered queries take an
 * expression over an entity type such as Users, UsersCode, UserDynamic, UserVoteInfo or
 * UserComment. Apart from GetUsersCode, which returns a list, they return their results as strings
 * rather than entity objects. Generic Add, Modify and GetCount accept any reference-type entity,
 * and the remaining members cover paged rankings and dynamics, vote lookups, SMS sending, image
 * files and phone binding.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.Data.Repositories;
using CrossCountryApplet.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using OffRoadModel.Models;

namespace CrossCountryApplet.Data.Repositories
{
    public interface ICrossCountryRepository
    {
        /// <summary>
        /// 查询符合条件的数据
        /// </summary>
        /// <param name="whereLambda"></param>
        /// <returns></returns>
        string GetUsersData(Expression<Func<Users, bool>> whereLambda);

        List<UsersCode> GetUsersCode(Expression<Func<UsersCode, bool>> whereLambda);

        string GetRankingListData(string OpenId, int pageIndex, int pageSize, int orderType);

        string GetUserDynamic(Expression<Func<UserDynamic, bool>> whereLambda);

        /// <summary>
        /// Combines a filter with paging and an order selector, unlike the plain filtered
        /// GetUserDynamic overload.
        /// </summary>
        string GetDynamicList(Expression<Func<UserDynamic, bool>> whereLambda, int PageIndex, int PageSize, int orderType);

        /// <summary>
        /// Overload keyed by a dynamic id string and an OpenId, with paging, alongside the
        /// expression-based version.
        /// </summary>
        string GetUserDynamic(string dynamicID, string OpenId, int pageIndex, int pageSize);

        string GetUserVoteInfo(Expression<Func<UserVoteInfo, bool>> whereLambda);

        /// <summary>
        /// Counts the rows of entity type T that match the filter.
        /// </summary>
        int GetCount<T>(Expression<Func<T, bool>> whereLambda) where T : class;

        /// <summary>
        /// Modify and Add are generic over any reference type and report their outcome as an int.
        /// </summary>
        int Modify<T>(T entity) where T : class;

        /// <summary>
        /// 返回排序的id
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        int Add<T>(T entity) where T : class;

        /// <summary>
        /// Looks up vote state for one dynamic and one OpenId and returns it as a string.
        /// </summary>
        string GetIstoVotes(int dynamicId, string OpenId);

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public RespnseCommon AuthenticationSMS(string phoneNumber);

        string GetUserCommentData(Expression<Func<UserComment, bool>> whereLambda);
        List<string> UserImgSave(List<IFormFile> file);

        int ImgDel(string fileName);
        /// <summary>
        /// 图片保存地址到数据库
        /// </summary>
        /// <returns></returns>
        string UserImgSaveUrl(string url);

        /// <summary>
        /// Takes the phone, code and token payload from the binding request and returns the outcome
        /// as a string.
        /// </summary>
        string SMSVerificationBinding(VerificationPhone verificationInfo);
    }
}
