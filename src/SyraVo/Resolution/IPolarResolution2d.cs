/*
 * Describes a polar grid's length and angle resolution, storing the angle only in radians.
 */
namespace SyraVo.Resolution
{
	public interface IPolarResolution2d
	{
		/// <summary>
		/// 分解能(長さ)[mm]
		/// </summary>
		double LinearResolution_mm { get; set; }

		/// <summary>
		/// 分解能(角度)[rad]
		/// </summary>
		double AngleResolution_rad { get; set; }
		
		/// <summary>
		/// Degrees are converted through MathUtil on each access.
		/// </summary>
		public double AngleResolution_deg {
			get => MathUtil.ToDeg (AngleResolution_rad);
			set => AngleResolution_rad = MathUtil.ToRad (value);
		}
	}
}
