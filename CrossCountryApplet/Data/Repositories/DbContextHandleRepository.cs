/*
 * Repository that reads and writes the off-road app's entities through one injected
 * `OffRoadModelContext` and returns most query results as JSON strings. Each method first points
 * the shared `_DbContextHandle` field at that context and then works through `Set<T>()`. The
 * generic members (`GetAllQuery`, `GetFirstQuery`, `GetCount`, `Add`, `Modified`) serve any entity
 * type. The feed methods load user dynamics, attach vote counts (`GetUserDynamic` and
 * `GetDynamicList` get these through `GetCount`), then rank, sort and page the results in memory.
 * A separate method sends an SMS through Aliyun's SendSms API.
 */
using Aliyun.Acs.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using OffRoadModel;
using OffRoadModel.Models;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Hosting;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Profile;
using CrossCountryApplet.ViewModels;
using CrossCountryApplet.Data.Models;
using Microsoft.EntityFrameworkCore.Storage;



namespace CrossCountryApplet.Data.Repositories
{
    /// <summary>
    /// 泛型数据访问基类
    /// 沿用IRepositories文件里的IBaseRepositories接口
    /// </summary>
    public class DbContextHandleRepository : IDbContextHandleRepository
    {
        /// <summary>
        /// Reassigned from `_OffRoadModelContext` at the start of every method, so every call works
        /// on the same context instance the constructor received.
        /// </summary>
        private DbContext _DbContextHandle;
        private OffRoadModelContext _OffRoadModelContext;
        /// <summary>
        /// The context is supplied by the caller, typically dependency injection, and is kept for
        /// the lifetime of this repository.
        /// </summary>
        public DbContextHandleRepository(OffRoadModelContext OffRoadModelContext)
        {
            _OffRoadModelContext = OffRoadModelContext;
        }
        /// <summary>
        /// 查询全部列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public string GetAllQuery<T>(Expression<Func<T, bool>> func) where T : class
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                // A null filter loads the whole table. Otherwise the expression is passed to
                // `IQueryable.Where` so the provider can translate it into the query.
                List<T> list = func == null
                    ? _DbContextHandle.Set<T>().AsNoTracking().ToList()
                    : _DbContextHandle.Set<T>().Where(func).AsNoTracking().ToList();
                // An empty result yields null rather than "[]", so callers must test for null
                // before parsing.
                if (list != null && list.Count > 0)
                {
                    string json = JsonConvert.SerializeObject(list);
                    return json;
                }
                return null;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        /// <summary>
        /// 获取用户动态
        /// </summary>
        /// <param name="dynamicID">动态id</param>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        public string GetUserDynamic(string dynamicID,string OpenId,int pageIndex,int pageSize)
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                // This is a plain delegate, not an expression, so the filter runs in memory after
                // ranking. Ranks therefore reflect the position among all dynamics, not only the
                // returned ones.
                Func<_UserDynamic, bool> func = null;
                if (dynamicID != null && dynamicID != "")
                {


                    // The id is parsed on every evaluation. A non-numeric `dynamicID` makes the
                    // predicate false for every row, so the method returns null.
                    func = u => int.TryParse(dynamicID, out int id) && u.id == id;
                }
                else
                {
                    func = u => u.OpenId == OpenId;
                }
                // Loads every dynamic from the table. Paging and filtering happen only after the
                // whole set is ranked.
                var QueryDynamic = _DbContextHandle.Set<UserDynamic>().ToList();
                List<_UserDynamic> userDynamics = new List<_UserDynamic>();
                _UserDynamic userDynamic = new _UserDynamic();
                foreach (var item in QueryDynamic)
                {
                    userDynamic = new _UserDynamic
                    {
                        Content = item.Content,

                        CreateTime = item.CreateTime,

                        id = item.id,

                        Image = item.Image,

                        OpenId = item.OpenId,

                        ForwardingNumber = item.ForwardingNumber,

                    };
                    // `Images` always ends up with at least one element. A comma-separated value
                    // is split, a single value is wrapped, and a null or empty `Image` is added as
                    // that null or empty string.
                    userDynamic.Images = new List<string>();
                    if (userDynamic .Image!= null && userDynamic.Image != "")
                    {
                        if (userDynamic.Image.IndexOf(",") != -1)
                        {
                            userDynamic.Images = item.Image.Split(',').ToList();
                        }
                        else
                        {
                            userDynamic.Images.Add(userDynamic.Image);
                        }
                        
                    }
                    else
                    {
                        userDynamic.Images.Add(item.Image);
                    }
                    Expression<Func<UserVoteInfo, bool>> userVote = u => (u.dynamicId == item.id);
                    // Issues one count query per dynamic, counting every vote row whose
                    // `dynamicId` matches.
                    userDynamic.Votes = GetCount<UserVoteInfo>(userVote);
                    userDynamics.Add(userDynamic);
                }
                // `OrderByDescending` is stable, so dynamics with equal votes keep their load
                // order and still get distinct consecutive ranks.
                userDynamics = userDynamics.OrderByDescending(u => u.Votes).ToList();
                int ranking = 1;
                // Example: votes 3, 7, 5 sort to 7, 5, 3 and receive ranks 1, 2, 3. If the OpenId
                // filter keeps only the first and last, the page shows ranks 2 and 3.
                foreach (var item in userDynamics)
                {
                    item.Ranking = ranking;
                    ranking++;
                }
                // `pageIndex` is used as a row offset, not a page number. For example, `pageIndex`
                // 10 with `pageSize` 5 returns filtered rows 11 to 15.
                List<_UserDynamic> page = userDynamics.Where(func).Skip(pageIndex).Take(pageSize).ToList();
                if (page != null && page.Count > 0)
                {
                    string json = JsonConvert.SerializeObject(page);
                    return json;
                }
                return null;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Unlike `GetUserDynamic`, the filter is an expression applied in the database before
        /// mapping. Only the first image of each dynamic is kept.
        /// </summary>
        public string GetDynamicList(Expression<Func<UserDynamic, bool>> f, int PageIndex, int PageSize, int orderType)
        {
            _DbContextHandle = _OffRoadModelContext;
            try
            {
                List<UserDynamic> userDynamics = _DbContextHandle.Set<UserDynamic>().Where(f).ToList();
                List<DynamicList> dynamics = new List<DynamicList>();
                DynamicList dynamicList = new DynamicList();
                foreach (var item in userDynamics)
                {
                    dynamicList = new DynamicList();
                    dynamicList.Content = item.Content;
                    dynamicList.dynamicId = item.id;
                    dynamicList.Openid = item.OpenId;
                    // The time becomes a "yyyy-MM-dd HH:mm" string, and later ordering sorts this
                    // string. The format runs from year down to minute, so string order matches
                    // chronological order to the minute.
                    dynamicList.CreateTime = item.CreateTime.ToString("yyyy-MM-dd HH:mm");
                    dynamicList.Image = "";
                  


                    if (item .Image!= null && item.Image != "")
                    {
                        string[] images = item.Image.Split(',');
                        // For a value such as "a.jpg,b.jpg" this keeps "a.jpg". A null or empty
                        // `Image` is copied through unchanged.
                        dynamicList.Image = images[0];
                    }
                    else
                    {
                        dynamicList.Image = item.Image;
                    }
                    Expression<Func<UserVoteInfo, bool>> userVote = u => (u.dynamicId == item.id);
                    dynamicList.Votes = GetCount<UserVoteInfo>(userVote);
                    dynamics.Add(dynamicList);
                }
                if (dynamics != null && dynamics.Count > 0)
                {
                    // `orderType` 2 sorts by vote count. Any other value sorts by creation time,
                    // newest first.
                    if (orderType == 2)
                    {
                        // As elsewhere, `PageIndex` is the number of rows skipped before taking
                        // `PageSize` rows.
                        string JSONdynamicLists = JsonConvert.SerializeObject(dynamics.OrderByDescending(u => u.Votes).Skip(PageIndex).Take(PageSize).ToList());
                        return JSONdynamicLists;
                    }
                    else
                    {
                        string JSONdynamicLists = JsonConvert.SerializeObject(dynamics.OrderByDescending(u => u.CreateTime).Skip(PageIndex).Take(PageSize).ToList());

                        return JSONdynamicLists;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a leaderboard of every dynamic with the author's profile, votes, comment count
        /// and whether the caller `OpenId` has voted. Users, votes and dynamics are each loaded
        /// fully into memory first.
        /// </summary>
        public string GetGroupByList(string OpenId, int pageIndex, int pageSize, int orderType)
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                List<RankingList> rankings = new List<RankingList>();
                List<Users> allUsers = _DbContextHandle.Set<Users>().OrderByDescending(u => u.id).ToList();
                List<UserVoteInfo> userVotes = _DbContextHandle.Set<UserVoteInfo>().OrderByDescending(u => u.dynamicId).ToList();
                List<UserDynamic> userDynamics = _DbContextHandle.Set<UserDynamic>().OrderByDescending(u => u.CreateTime).ToList();
                List<RankingList> rankingLists = new List<RankingList>();
                foreach (var item in userDynamics)
                {
                    RankingList ran = new RankingList();
                    ran.OpenId = item.OpenId;
                    ran.Image = new List<string>();
                    if (item.Image != null && item.Image != "")
                    {
                        string[] images = item.Image.Split(',');
                        ran.Image.Add(images[0]);
                    }
                    else
                    {
                        ran.Image.Add(item.Image);
                    }
                    
                    ran.CreateTime = item.CreateTime.ToString("yyyy-MM-dd HH:mm");
                    ran.dynamicId = item.id;
                    // When no user matches the dynamic's OpenId, `Name`, `UserImage` and `id` keep
                    // their default values.
                    Users users = allUsers.FirstOrDefault(u => u.OpenId == ran.OpenId);
                    if (users != null)
                    {
                        ran.Name = users.Name;
                        ran.UserImage = users.Image;
                        ran.id = users.id;
                    }
                    // The count here requires both the dynamic id and the recipient `ToOpenId` to
                    // match the author. `GetCount` in the other feed methods filters on
                    // `dynamicId` only.
                    ran.Votes = userVotes.Where(u => u.ToOpenId == item.OpenId && u.dynamicId == item.id).Count();
                    ran.IsToVotes = 0;
                    rankingLists.Add(ran);
                }
                foreach (var item in rankingLists)
                {
                    // Runs one database count per ranking entry, comparing the comment's string
                    // `Dynamic` column with the dynamic id converted to text.
                    item.UserComment = _DbContextHandle.Set<UserComment>().Where(u => u.Dynamic == item.dynamicId.ToString()).Count();
                    item.dynamic = userDynamics.FirstOrDefault(u => u.id == item.dynamicId) != null ? userDynamics.FirstOrDefault(u => u.id == item.dynamicId).Content : "";
                    // The flag checks whether the caller has voted for this author on any dynamic,
                    // not specifically this one. So all of one author's entries share the same
                    // `IsToVotes` value.
                    if (userVotes.FirstOrDefault(u => u.OpenId == OpenId && u.ToOpenId == item.OpenId) != null)
                    {
                        item.IsToVotes = 1;
                    }
                }
                int ranking = 1;
                // Ranks are assigned after sorting by votes, with ties ranked in their prior
                // creation-time order. The `orderType` sort below reorders entries but keeps the
                // ranks already assigned.
                rankingLists = rankingLists.OrderByDescending(u => u.Votes).ToList();
                foreach (var item in rankingLists)
                {
                    item.Ranking = ranking;
                    ranking++;
                }
                if (rankingLists != null && rankingLists.Count > 0)
                {
                    if (orderType == 2)
                    {
                        string JSONrankingLists = JsonConvert.SerializeObject(rankingLists.OrderByDescending(u => u.Votes).Skip(pageIndex).Take(pageSize).ToList());
                        return JSONrankingLists;
                    }
                    else
                    {
                        string JSONrankingLists = JsonConvert.SerializeObject(rankingLists.OrderByDescending(u => u.CreateTime).Skip(pageIndex).Take(pageSize).ToList());

                        return JSONrankingLists;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns "1" if `OpenId` has voted for the author of the given dynamic, and "0"
        /// otherwise. If the dynamic does not exist, it returns an empty string.
        /// </summary>
        public string GetIstoVotes(int dynamicId,string OpenId)
        {
            _DbContextHandle = _OffRoadModelContext;
            UserDynamic dynamics = _DbContextHandle.Set<UserDynamic>().FirstOrDefault(u => u.id == dynamicId);
            // Every vote row is loaded into memory. The lookup below matches voter and recipient
            // only, not the dynamic id.
            List<UserVoteInfo> userVotes = _DbContextHandle.Set<UserVoteInfo>().OrderByDescending(u => u.dynamicId).ToList();
            string IsToVotes = string.Empty;
            if (dynamics != null)
            {
                if (userVotes.FirstOrDefault(u => u.OpenId == OpenId && u.ToOpenId == dynamics.OpenId) != null)
                {
                    IsToVotes = "1";
                }
                else
                {
                    IsToVotes = "0";
                }
            }
            return IsToVotes;
        }
        /// <summary>
        /// `orderfunc` is required because it is always passed to `OrderByDescending`. Rows with
        /// null dates are placed by the provider's null ordering.
        /// </summary>
        public string GetFirstQuery<T>(Expression<Func<T, bool>> func, Expression<Func<T, DateTime?>> orderfunc, int PageIndex, int PageSize) where T : class
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                // Sorts newest first, skips `PageIndex` rows and keeps a window of `PageSize`
                // rows. Only the first row of that window is returned, so `PageIndex` 3 yields the
                // fourth newest matching row.
                IQueryable<T> query = func == null
                    ? _DbContextHandle.Set<T>().OrderByDescending(orderfunc).Skip(PageIndex).Take(PageSize).AsNoTracking()
                    : _DbContextHandle.Set<T>().Where(func).OrderByDescending(orderfunc).Skip(PageIndex).Take(PageSize).AsNoTracking();
                // `ToList` runs the query to test for rows, and `First` then runs it again to
                // fetch the single object that is serialized.
                if (query != null && query.ToList().Count > 0)
                {
                    string json = JsonConvert.SerializeObject(query.First());
                    return json;
                }
                return null;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        /// <summary>
        /// 获取数据条数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public int GetCount<T>(Expression<Func<T, bool>> func) where T : class
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                // A null filter returns 0 instead of counting the whole table. Otherwise the count
                // is computed by the query provider.
                return func == null
                    ? 0
                    : _DbContextHandle.Set<T>().Where(func).AsNoTracking().Count();
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Modified<T>(T entity) where T : class
        {
            try
            {
                _DbContextHandle = _OffRoadModelContext;
                // Marking the entity `Modified` makes `SaveChanges` write all of its mapped
                // columns, not only the ones that changed. The key must identify an existing row.
                _DbContextHandle.Entry<T>(entity).State = EntityState.Modified;
                _DbContextHandle.SaveChanges();
                // The return value is always 1 when saving succeeds. Failures surface only as
                // exceptions, not as a different number.
                return 1;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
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
                _DbContextHandle = _OffRoadModelContext;
                // `Add` already marks the entity as `Added`. The next line sets the same state
                // explicitly before `SaveChanges` inserts the row.
                _DbContextHandle.Add<T>(entity);
                _DbContextHandle.Entry<T>(entity).State = EntityState.Added;
                _DbContextHandle.SaveChanges();
                return 1;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Sends one templated SMS through the SendSms action of Aliyun's SMS API. The response is
        /// returned unexamined, so callers must read its content to learn whether sending
        /// succeeded.
        /// </summary>
        public CommonResponse AuthenticationSMS(string phoneNumber, string templateCode, Dictionary<string, string> templateParam, string outId = "SytaTra")
        {
            string accessKeyId = "YOUR_ACCESS_KEY_ID";
            string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
            // The client profile is bound to the cn-hangzhou region with the key pair above, and a
            // new client is created on every call.
            IClientProfile profile = DefaultProfile.GetProfile("cn-hangzhou", accessKeyId, accessKeySecret);
            DefaultAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            // The action name and version must stay together, because the endpoint resolves
            // `SendSms` under that API version.
            request.Version = "2017-05-25";
            request.Action = "SendSms";
            try
            {
                request.AddQueryParameters("PhoneNumbers", phoneNumber);

                request.AddQueryParameters("SignName", "示例签名");

                request.AddQueryParameters("TemplateCode", templateCode);

                // The template variables travel as one JSON object string, for example
                // {"code":"1234"}. The keys must match the placeholders in the template named by
                // `templateCode`.
                request.AddQueryParameters("TemplateParam", JsonConvert.SerializeObject(templateParam));

                // `outId` is passed through to the request unchanged. It defaults to "SytaTra"
                // when the caller omits it.
                request.AddQueryParameters("OutId", outId);

                CommonResponse response = client.GetCommonResponse(request);
                return response;
            }
            catch (ServerException e)
            {
                // Server-side and client-side SDK errors are both turned into a null result, so a
                // null return means the request failed before a response was received.
                return null;
            }
            catch (ClientException e)
            {
                return null;
            }
        }
    }
}
