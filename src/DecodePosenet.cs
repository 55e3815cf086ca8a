/// <summary>
/// Two Array4D views with a read-only four-index float indexer. FlattenArray4D reads a flat
/// row-major buffer using dimensions given by the caller. NormalArray4D wraps a native
/// four-dimensional array.
/// </summary>
public class FlattenArray4D : Array4D {
    protected float[] arrayData;
    protected int[] dimensions;
    public FlattenArray4D(float[] data, int[] arrayDimension) {
        arrayData = data;
        dimensions = arrayDimension;
    }
    public int GetLength(int index) {
        return dimensions[index];
    }
    protected int GetIndex(int i1, int i2, int i3, int i4) {
        // Row-major offset: with dimensions {1,17,17,34}, [0,2,3,5] gives ((0*17+2)*17+3)*34+5 =
        // 1263. dimensions[0] is never used, and only the flat array's own bounds are checked.
        return ((i1 * dimensions[1] + i2) * dimensions[2] + i3) * dimensions[3] + i4;
    }
    public float this[int i1, int i2, int i3, int i4] { get { return arrayData[GetIndex(i1, i2, i3, i4)]; } }
}

public class NormalArray4D : Array4D {
    protected float[, , ,] arrayData;

    public NormalArray4D(float[, , ,] data) {
        arrayData = data;
    }

    public int GetLength(int index) {
        return arrayData.GetLength(index);
    }

    public float  this[int a, int b, int c, int d]
    {
        get { return arrayData[a, b, c, d]; }
    }
}
