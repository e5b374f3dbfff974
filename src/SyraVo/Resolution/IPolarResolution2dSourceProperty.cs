using System;

namespace SyraVo.Resolution;

/// <summary>
///     Property to a function that returns a shared 2d polar point resolution.
/// </summary>
public interface IPolarResolution2dSourceProperty
{
    /// <summary>
    ///     Function that returns a shared 2d polar point resolution.
    ///     Provide an alternate polar point resolution to intercept resolution shared in model.
    /// </summary>
    Func<IPolarResolution2d> PolarResolution2dSource { get; set; }
}
