namespace MinoVel
{
    /// <summary>
    /// The paced executor that hands each chunk of an <see cref="IPacedJob"/> its turn; nothing
    /// here calls a member of it.
    /// </summary>
    public class PacePlayee
    {
    }
}
