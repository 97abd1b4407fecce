/*
 * Entity for one user: a database-generated int key, an OpenId string, contact and vehicle fields,
 * a vote tally, and a long set of free-text survey answers about off-road habits and gear brands.
 * Apart from income and income_home (doubles) and Votes and ToVotes (ints), every answer is an
 * optional string, so age and driving years are never checked as numbers here. Vehicle is a small
 * type that holds one model and plate pair. The user carries a list of these beside its own single
 * VehicleType and LicensePlate fields.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CrossCountryApplet.Data.Models
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Identity column: the store assigns the key on insert, so a new user should leave id at
        /// its default of 0.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }

        /// <summary>
        /// Text key for the user; posts, comments and ranking rows each carry an OpenId string of
        /// their own.
        /// </summary>
        public string OpenId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string Nickname { get; set; }
        /// <summary>
        /// Kept as text, so leading zeros and a leading + survive unchanged.
        /// </summary>
        public string Mobile { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// 车辆车型
        /// </summary>
        public string VehicleType { get; set; }

        /// <summary>
        /// 车辆车牌
        /// </summary>
        public string LicensePlate { get; set; }
        /// <summary>
        /// Plain int tally for the user; RankingList and the post model hold their own separate
        /// Votes counts.
        /// </summary>
        public int Votes { get; set; }
        /// <summary>
        /// 是否有投过票
        /// </summary>
        public int ToVotes { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        public string age { get; set; }
        /// <summary>
        /// 婚姻
        /// </summary>
        public string marriage { get; set; }
        /// <summary>
        /// 收入
        /// </summary>
        public double income { get; set; }
        /// <summary>
        /// 家庭收入
        /// </summary>
        public double income_home { get; set; }
        /// <summary>
        /// 业务
        /// </summary>
        public string jobs { get; set; }
        /// <summary>
        /// 兴趣
        /// </summary>
        public string interest { get; set; }
        /// <summary>
        /// 驾龄
        /// </summary>
        public string drivingage { get; set; }
        /// <summary>
        /// 业务描述
        /// </summary>
        public string identitydescription { get; set; }
        /// <summary>
        /// 越野等级
        /// </summary>
        public string crosscountrylevel { get; set; }
        /// <summary>
        /// 越野圈名称
        /// </summary>
        public string Offroadcirclename { get; set; }
        /// <summary>
        /// 越野活动赛事
        /// </summary>
        public string crosscountryeventsandtimes { get; set; }
        /// <summary>
        /// 越野英雄会
        /// </summary>
        public string heroesmeeting { get; set; }
        public string favoriteoffroadroutes { get; set; }

        /// <summary>
        /// 是否改装
        /// </summary>
        public string Ismodified { get; set; }
        /// <summary>
        /// 保险
        /// </summary>
        public string Insurance { get; set; }
        /// <summary>
        /// 轮胎品牌
        /// </summary>
        public string tirebrand { get; set; }
        /// <summary>
        /// 润滑油
        /// </summary>
        public string oilbrand { get; set; }
        /// <summary>
        /// 燃油添加剂
        /// </summary>
        public string fueladditive { get; set; }
        /// <summary>
        /// 无人机
        /// </summary>
        public string uav { get; set; }
        /// <summary>
        /// 对讲机
        /// </summary>
        public string walkietalkie { get; set; }
        /// <summary>
        /// 冲锋衣品牌
        /// </summary>
        public string chongfengyibrand { get; set; }
        /// <summary>
        /// 服装鞋包
        /// </summary>
        public string Clothingbrand { get; set; }
        /// <summary>
        /// 户外用品
        /// </summary>
        public string Brandofantijapaneseproducts { get; set; }
        /// <summary>
        /// 行车记录仪
        /// </summary>
        public string vehiclerecorder { get; set; }
        /// <summary>
        /// 车载冰箱
        /// </summary>
        public string vehiclerefrigerator { get; set; }

        /// <summary>
        /// A user may hold several vehicles. The list is null unless set, and the single
        /// VehicleType and LicensePlate fields above are not derived from it.
        /// </summary>
        public List<CrossCountryApplet.Data.Models.Vehicle> Vehicle { get; set; }
    }

    /// <summary>
    /// 车辆信息
    /// </summary>
    public class Vehicle {
        /// <summary>
        /// 车辆车型
        /// </summary>
        public string VehicleType { get; set; }
        /// <summary>
        /// 车辆车牌
        /// </summary>
        public string LicensePlate { get; set; }

    }


}
