/*
 * Location features for the business layer. NearObject sends the current user's TypeID and a GPS
 * filter to LBSManagerDAL and turns each returned row into an ObjectAddressInfo. GetDistance
 * computes the great-circle distance in whole metres between two longitude/latitude points using
 * the haversine formula.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class LBSManager : CrmBllBase
    {
        private LBSManagerDAL DAL;

        public LBSManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new LBSManagerDAL();
        }

        /// <summary>
        /// 根据地理定位获取附近客户列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<ObjectAddressInfo> NearObject(ObjectAddressInfoFilter filter) {
            DataTable result = DAL.NearObject(CurrentUserInfo.TypeID, filter);

            List<ObjectAddressInfo> list = new List<ObjectAddressInfo>();

            foreach (DataRow row in result.Rows)
            {
                list.Add(new ObjectAddressInfo(row));
            }
            return list;
        }

        /// <summary>
        /// Converts degrees to radians; for example, 180 becomes π.
        /// </summary>
        private static double Fun_Rad(double d)
        {
            return d * 3.14159265358979324 / 180d;
        }

        /// <summary>
        /// 通过经纬度计算2个点位置之间距离
        /// </summary>
        /// <param name="lng1">A点经度</param>
        /// <param name="lat1">A点纬度</param>
        /// <param name="lng2">B点经度</param>
        /// <param name="lat2">B点纬度</param>
        /// <returns></returns>
        public static int GetDistance(double lng1, double lat1, double lng2, double lat2)
        {
            double radius = 6378.137; //radius:地球半径   Km
            double radlat1 = Fun_Rad(lat1);
            double radlat2 = Fun_Rad(lat2);
            double a = Fun_Rad(lat1) - Fun_Rad(lat2);
            double b = Fun_Rad(lng1) - Fun_Rad(lng2);
            double result = 2d * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2d), 2d) + Math.Cos(radlat1) * Math.Cos(radlat2) * Math.Pow(Math.Sin(b / 2d), 2d)));
            // result is the central angle in radians; multiplying it by the radius in km and by
            // 1000 gives metres, which are rounded to 4 decimals and then converted to an int. For
            // example, points one degree of latitude apart on the same meridian give 0.0174533
            // rad, about 111.3195 km, which returns 111319.
            return Convert.ToInt32(Math.Round(result * radius * 1000d * 10000d) / 10000d);
        }

    }
}
