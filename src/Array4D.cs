/// <summary>
/// A read-only four-index view of a model output tensor, laid out as [batch, row, column, channel].
/// </summary>
public interface Array4D
{
    /// <summary>
    /// Size of dimension <paramref name="index"/> (0 batch, 1 rows, 2 columns, 3 channels).
    /// </summary>
    int GetLength(int index);

    float this[int i1, int i2, int i3, int i4] { get; }
}
