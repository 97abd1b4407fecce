using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using Microsoft.Extensions.Configuration;
using OffRoadModel.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Transactions;
using System.Web;

namespace CrossCountryApplet.Data.Repositories
{
    /// <summary>
    /// Dbcontext InterFace
    /// </summary>
    public interface IDbContextHandleRepository
    {
        /// <summary>
        /// queries all records that match the condition
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func">lamda expression query criteria</param>
        /// <returns></returns>
        string GetAllQuery<T>(Expression<Func<T, bool>> func)
            where T : class;
        /// <summary>
        /// sorts pagers by func and time
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func">lamda条件查询</param>
        /// <param name="orderfunc">按时间正序或倒序</param>
        /// <param name="PageIndex">页索引</param>
        /// <param name="PageSize">页大小</param>
        /// <returns></returns>
        string GetFirstQuery<T>(Expression<Func<T, bool>> func, Expression<Func<T, DateTime?>> orderfunc, int PageIndex,int PageSize)
            where T : class;

        /// <summary>
        /// allows the user to sort the composite of the list of groups he has joined according to the specified format
        /// </summary>
        /// <param name="OpenId">user id</param>
        /// <param name="pageIndex">pages index</param>
        /// <param name="pageSize">page size</param>
        /// <param name="orderType"></param>
        /// <returns></returns>
        string GetGroupByList(string OpenId, int pageIndex, int pageSize,int orderType);
        /// <summary>
        /// gets the latest dynamics from a specific user group
        /// </summary>
        /// <param name="dynamicID">group dynamic ids</param>
        /// <param name="OpenId">user id</param>
        /// <param name="pageIndex">pages index</param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        string GetUserDynamic(string dynamicID,string OpenId, int pageIndex, int pageSize);

        string GetDynamicList(Expression<Func<UserDynamic, bool>> f, int PageIndex, int PageSize, int orderType);
        /// <summary>
        /// get table count
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func">lamda表达式查询条件</param>
        /// <returns></returns>
        int GetCount<T>(Expression<Func<T, bool>> func) where T : class;
        int Modified<T>(T entity) where T : class;
        int Add<T>(T entity) where T : class;
        string GetIstoVotes(int dynamicId, string OpenId);
        Aliyun.Acs.Core.CommonResponse AuthenticationSMS(string phoneNumber, string templateCode, Dictionary<string, string> templateParam, string outId = "SytaTra");
    }
}
