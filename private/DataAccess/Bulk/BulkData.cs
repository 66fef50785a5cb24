using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.Bulk
{
  /// <summary>
  /// Bulk data held in memory.
  /// </summary>
  public class BulkData : IBulkData, IBulkDataRandomAccess
  {
    private readonly byte[] bytes;

    /// <summary>
    /// Creates a bulk data of size bytes, all zero.
    /// </summary>
    public BulkData( long size )
    {
      bytes = new byte[size];
    }

    /// <summary>
    /// Creates a bulk data holding the bytes.
    /// </summary>
    public BulkData( byte[] bytes )
    {
      this.bytes = bytes;
    }

    public long Size
    {
      get { return bytes.LongLength; }
    }

    public int NrOfElements
    {
      get { return bytes.Length; }
    }

    public long GetBulkSegment( long offset, long size, ref byte[] buffer, long bufferOffset )
    {
      long count = Math.Max( 0, Math.Min( size, bytes.LongLength - offset ) );
      Array.Copy( bytes, offset, buffer, bufferOffset, count );
      return count;
    }//method GetBulkSegment

    public long SetBulkSegment( long offset, long size, byte[] buffer, long bufferOffset )
    {
      long count = Math.Max( 0, Math.Min( size, bytes.LongLength - offset ) );
      Array.Copy( buffer, bufferOffset, bytes, offset, count );
      return count;
    }//method SetBulkSegment
  }//class BulkData

  /// <summary>
  /// Bulk data utilities; DataObjectToolkit binds BulkDataCopyTo by reflection.
  /// </summary>
  public static class BulkDataUtil
  {
    private const int SegmentSize = 65536;

    /// <summary>
    /// Copies the bytes of the source into the target.
    /// </summary>
    /// <param name="source">The bulk data to read; must give random access.</param>
    /// <param name="target">The bulk data to write; must give random access.</param>
    public static void BulkDataCopyTo( IBulkData source, IBulkData target )
    {
      IBulkDataRandomAccess from = (IBulkDataRandomAccess)source;
      IBulkDataRandomAccess to = (IBulkDataRandomAccess)target;
      byte[] buffer = new byte[SegmentSize];
      long size = Math.Min( source.Size, target.Size );
      for ( long offset = 0; offset < size; offset += SegmentSize )
      {
        long count = from.GetBulkSegment( offset, Math.Min( SegmentSize, size - offset ), ref buffer, 0 );
        to.SetBulkSegment( offset, count, buffer, 0 );
      }
    }//method BulkDataCopyTo
  }//class BulkDataUtil
}//namespace
