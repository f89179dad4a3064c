/*
 * Computes the great-circle distance in metres between two "longitude, latitude" strings using the
 * haversine formula on a sphere of EARTH_RADIUS kilometres. Main prints one hard-coded pair.
 */
using System;
using static System.Math;

namespace DALREREL.TORNEVEL.TM.Domain.Service
{
    class Program
    {
        private static double EARTH_RADIUS = 6378.137;//地球半径

        public static void Main(string[] args)
        {
            string a = "116.368904, 39.923423";
            string b = "116.387271, 39.922501";
            Console.WriteLine(getDistance(a, b));
        }

        /// <summary>
        /// Converts degrees to radians, because every trig call in getDistance expects radians.
        /// </summary>
        private static double rad(double d)
        {
            return d * PI / 180.0;
        }
        //计算两个经纬度之间的直接距离
        public static double getDistance(string location, string target)
        {
            // Text before the first comma is the longitude and the rest is the latitude. Without a
            // comma, IndexOf returns -1 and Substring throws.
            int index = location.IndexOf(",");
            double lng1 = double.Parse(location.Substring(0, index));
            double lat1 = double.Parse(location.Substring(index + 1, location.Length - 1 - index));

            int index1 = target.IndexOf(",");
            double lng2 = double.Parse(target.Substring(0, index1));
            double lat2 = double.Parse(target.Substring(index1 + 1, target.Length - 1 - index1));

            double radLat1 = rad(lat1);
            double radLat2 = rad(lat2);
            double radLng1 = rad(lng1);
            double radLng2 = rad(lng2);
            double a = radLat1 - radLat2;
            double b = radLng1 - radLng2;
            double result = 2 * Asin(Sqrt(Pow(Sin(a / 2), 2) + Cos(radLat1) * Cos(radLat2) * Pow(Sin(b / 2), 2))) * EARTH_RADIUS;
            // Rounds to four decimals of a kilometre, then converts to metres. For example,
            // 1.567891 km becomes Round(15678.91) / 10000 = 1.5679, which is returned as about
            // 1567.9.
            result = Round(result * 10000) / 10000;
            result = result * 1000;
            return result;
        }

    }
}
