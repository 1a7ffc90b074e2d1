/*
 * Computes the distance between two coordinates on a sphere, in kilometres or in metres.
 */
using System;

namespace Mirorel.Enterprise {
	public static class GPSHelper{
		const double EARTH_RADIUS = 6378.137;
		private static double rad(double d) {
			return d * Math.PI / 180.0;
		}

		public static double GetDistance(double lat1, double lng1, double lat2, double lng2) {
			double radLat1 = rad(lat1);
			double radLat2 = rad(lat2);
			double a = radLat1 - radLat2;
			double b = rad(lng1) - rad(lng2);
			double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2)* Math.Pow(Math.Sin(b / 2), 2)));
			result = result * EARTH_RADIUS;
			// Rounds kilometres to four decimals: (0,0) to (0,1) gives 111.3195.
			result = Math.Round(result * 10000) / 10000;
			return result;
		}

		/// <summary>
		/// Takes longitude first, unlike GetDistance. It uses 111120 metres per degree of arc, so
		/// one degree of longitude at the equator gives about 111120.
		/// </summary>
		public static double DegreesToMetres(double lng1, double lat1, double lng2, double lat2) {
			const double RADIANS_PER_DEGREE = 0.017453292;
			double DEGREES_PER_RADIAN = 1 / RADIANS_PER_DEGREE;
			//转换为弧度
			lat1 = lat1 * RADIANS_PER_DEGREE;
			lng1 = lng1 * RADIANS_PER_DEGREE;
			lat2 = lat2 * RADIANS_PER_DEGREE;
			lng2 = lng2 * RADIANS_PER_DEGREE;
			// The cosine is clamped to [-1, 1] so rounding cannot push Acos to NaN.
			double metres = 111120 * DEGREES_PER_RADIAN * Math.Acos(Math.Max(-1.0, Math.Min(1.0, Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lng2 - lng1))));
			return metres;
		}
	}
}
