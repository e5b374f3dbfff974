namespace Hi.Physics;

/// <summary>
/// Amplitude and phase of a harmonic, the polar form of a complex coefficient.
/// </summary>
public readonly struct AmpPhase(double amplitude, double phase_rad)
{
    public double Amplitude { get; } = amplitude;
    public double Phase_rad { get; } = phase_rad;
}
