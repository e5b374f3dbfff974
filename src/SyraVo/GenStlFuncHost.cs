/*
 * Wraps a resolution-to-Stl delegate; GenStl returns null while no delegate is set.
 */
namespace SyraVo;

public class GenStlFuncHost: IGetStl, IGenStl{
	public GenStlFuncHost(){}

	public GenStlFuncHost(Func<Resolution.IPolarResolution2d,Stl> genStlFunc) => GenStlFunc = genStlFunc;

	public Func<Resolution.IPolarResolution2d,Stl>? GenStlFunc { get; set; }

	public Stl? GenStl(Resolution.IPolarResolution2d resolution) => GenStlFunc?.Invoke(resolution);
	/// <summary>
	/// Hands the delegate a null resolution.
	/// </summary>
	public Stl? GetStl() => GenStl(null);
}
