/*
 * Maps the userinfo table, one row per user keyed by a database-generated id and an OpenId,
 * holding profile text, two vote counters and a long list of off-road and lifestyle answers.
 * UsersCode repeats most of these names as int columns.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models {
    /// <summary>
    /// 用户
    /// </summary>
    [Table("userinfo")]
    public class Users {
        /// <summary>
        /// id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }
        /// <summary>
        /// OpenId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// 昵称
        /// </summary>
        public string Nickname { get; set; }



        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Image { get; set; }


        /// <summary>
        /// 车型
        /// </summary>
        public string VehicleType { get; set; }

        /// <summary>
        /// 牌照
        /// </summary>
        public string LicensePlate { get; set; }

        /// <summary>
        /// 投票次数
        /// </summary>
        public int Votes { get; set; }


        /// <summary>
        /// 给人投票
        /// </summary>
        public int ToVotes { get; set; } = 0;

        /// <summary>
        /// 住址
        /// </summary>
        public string Address { get; set; }


        /// <summary>
        /// Sex, age, marriage, jobs and drivingage are plain ints with no range check here; an
        /// unset one is stored as 0.
        /// </summary>
        public int Sex { get; set; }


        public int age { get; set; }

        public int marriage { get; set; }

        /// <summary>
        /// income and income_home are the only double columns; UsersCode holds an int under the
        /// same names, so copying a value like 3.5 there needs an explicit cast that drops the
        /// fraction.
        /// </summary>
        public double income { get; set; }


        public double income_home { get; set; }


        public int jobs { get; set; }


        /// <summary>
        /// interest is a single string, not a list.
        /// </summary>
        public string interest { get; set; }

        public int drivingage { get; set; }


        public string identitydescription { get; set; }

        public string crosscountrylevel { get; set; }


        /// <summary>
        /// 越野圈名字
        /// </summary>
        public string Offroadcirclename { get; set; }


        public string crosscountryeventsandtimes { get; set; }


        public string heroesmeeting { get; set; }


        public string favoriteoffroadroutes { get; set; }


        /// <summary>
        /// Ismodified is text rather than a bool, so any string the caller writes is kept as is.
        /// </summary>
        public string Ismodified { get; set; }


        public string Insurance { get; set; }


        public string tirebrand { get; set; }


        public string oilbrand { get; set; }



        public string fueladditive { get; set; }


        public string uav { get; set; }


        public string walkietalkie { get; set; }

        public string chongfengyibrand { get; set; }



        public string Clothingbrand { get; set; }

        public string Brandofantijapaneseproducts { get; set; }
        public string vehiclerecorder { get; set; }
        public string vehiclerefrigerator { get; set; }

    }
}
