/*
 * Declares the subdomain persons-and-cars count Web API controller under apis/HomeData, plus a
 * model that carries subdomain names, current counts and maximum permits as separate arrays.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;
using DataBaseUtil;
using System.Windows.Forms;
using Pages.MySqlDataBase;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class SubdomainPersonsCarsCountController : ApiController
    {
    }

    /// <summary>
    /// 分域统计数据模型
    /// </summary>
    public class SubdomainPersonsCarsCountData
    {
        /// <summary>
        /// Each array stays null until assigned, and the class does not check that the five lengths
        /// agree.
        /// </summary>
        public string[] SubdomainList { get; set; } // 分域名称列表
        public int[] PersonsCountList { get; set; } // 各分域人员数
        public int[] CarsCountList { get; set; } // 各分域车辆数
        public int[] MaxPersons { get; set; } // 各分域最大人员许可
        public int[] MaxCars { get; set; } // 各分域最大车辆许可
    }

}
