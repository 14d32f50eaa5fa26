/*
 * Pools byte arrays of one fixed size. getByteArray hands out the first array not marked as used,
 * cleared to zeros, and grows the pool by one when every array is taken. recycleByteArray marks an
 * array as free again.
 */
using System.Collections.Generic;

namespace SelreVel.Core.API.Util {

  public class ByteArraySet {
    private int byteArraySize;
    private int dataSetSize;

    /// <summary>
    /// These are parallel lists: usedSet[i] tells whether dataSet[i] is handed out, and dataSetSize
    /// tracks their shared length.
    /// </summary>
    private IList<byte[]> dataSet;
    private IList<bool> usedSet;


    public ByteArraySet(int initialCacheSize, int arraySize) {
      byteArraySize = arraySize;
      growDataSet(initialCacheSize);
    }

    private void growDataSet(int newSize) {
      if (dataSet == null) {
        dataSet = new List<byte[]>(newSize);
        usedSet = new List<bool>(newSize);
      }
      for (int i = dataSetSize; i < newSize; i++) {
        dataSet.Add(new byte [byteArraySize]);
        usedSet.Add(false);
      }
      dataSetSize = newSize;
    }

    /// <summary>
    /// Zeroing happens here on reuse, so a recycled array keeps its old contents until it is handed
    /// out again.
    /// </summary>
    private byte [] prep(int idx) {
      usedSet[idx] = true;
      byte [] arr = dataSet[idx];
      for (int i = 0; i < byteArraySize; i++) {
        arr[i] = 0;
      }
      return arr;
    }

    public byte [] getByteArray() {
      for (int i = 0; i < dataSetSize; i++) {
        if (!usedSet[i]) {
          return prep(i);
        }
      }
      /* We got here which means that we didn't find an unused byte array */
      int newElement = dataSetSize;
      growDataSet(dataSetSize + 1);
      return prep(newElement);
    }

    public void recycleByteArray(byte [] data) {
      // Contains and IndexOf match arrays by reference, so only an array taken from this set is
      // freed; any other array is ignored.
      if (dataSet.Contains(data)) {
        int idx = dataSet.IndexOf(data);
        usedSet[idx] = false;
      }
    }
  }
}
