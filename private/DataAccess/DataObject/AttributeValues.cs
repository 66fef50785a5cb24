/*
 * Converts between the arrays that attributes are stored as and the value objects that callers
 * read and write. AttributeValues.Create turns a stored array into a value object, using the PMS
 * representation to choose a scalar or to keep the whole array. ValuesOf turns a value object back
 * into an array for storing: scalars become one-element arrays, array values give a clone, and
 * data objects and bulk data are wrapped in one-item arrays. DataAttribute.Value and
 * DataObject.SetAttributeValue call these two methods, so every value read or written passes
 * through them.
 */
using System;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.DataObject
{
  /// <summary>
  /// A value object that gives the array its values are stored as.
  /// </summary>
  internal interface IStoredValues
  {
    /// <summary>
    /// ValuesOf returns this array as the stored form; both implementations here build a fresh
    /// array on each read, so the stored attribute and the value object never share one.
    /// </summary>
    Array Values { get; }
  }

  /// <summary>
  /// A single value.
  /// </summary>
  public abstract class ScalarValue<T> : IDataAttributeValue, IStoredValues
  {
    private readonly T value;

    protected ScalarValue( T value )
    {
      this.value = value;
    }

    public T Value
    {
      get { return value; }
    }

    public int NrOfElements
    {
      get { return 1; }
    }

    /// <summary>
    /// A scalar is stored as a one-element array, which Create turns back into a scalar by taking
    /// element 0.
    /// </summary>
    Array IStoredValues.Values
    {
      get { return new T[] { value }; }
    }
  }//class ScalarValue

  /// <summary>
  /// An array of values; its capacity is its number of elements.
  /// </summary>
  public abstract class ArrayValue<T> : IDataAttributeValue, IStoredValues
  {
    /// <summary>
    /// Keeps the array it was built with, not a copy; a value made by Create therefore shares the
    /// attribute's stored array, which the indexer and GetElementsRange only read.
    /// </summary>
    private readonly T[] values;

    protected ArrayValue( T[] values )
    {
      this.values = values;
    }

    public int NrOfElements
    {
      get { return values.Length; }
    }

    public int Capacity
    {
      get { return values.Length; }
    }

    public T this[int index]
    {
      get { return values[index]; }
    }

    /// <summary>
    /// Gives the elements first to last, both included.
    /// </summary>
    public T[] GetElementsRange( int first, int last )
    {
      // Only first > last is rejected here; a negative first or a last past the end reaches
      // Array.Copy, which throws its own exception.
      if ( first > last )
      {
        throw new ArgumentOutOfRangeException( "first", ErrorMessageStrings.lowerIndexLargerThanUpper );
      }
      // Example: first 2, last 4 gives a three-element array holding values[2] to values[4].
      T[] range = new T[last - first + 1];
      Array.Copy( values, first, range, 0, range.Length );
      return range;
    }//method GetElementsRange

    /// <summary>
    /// Cloned so that an attribute stored from this value gets its own array.
    /// </summary>
    Array IStoredValues.Values
    {
      get { return (Array)values.Clone(); }
    }
  }//class ArrayValue

  /// <summary>
  /// Each scalar class only binds an element type to its public interface; StringValue and
  /// DataROIDValue differ only in that interface, which Create picks by representation.
  /// </summary>
  public sealed class Int16Value : ScalarValue<short>, IInt16 { public Int16Value( short value ) : base( value ) { } }
  public sealed class UInt16Value : ScalarValue<ushort>, IUInt16 { public UInt16Value( ushort value ) : base( value ) { } }
  public sealed class Int32Value : ScalarValue<int>, IInt32 { public Int32Value( int value ) : base( value ) { } }
  public sealed class UInt32Value : ScalarValue<uint>, IUInt32 { public UInt32Value( uint value ) : base( value ) { } }
  public sealed class Int64Value : ScalarValue<long>, IInt64 { public Int64Value( long value ) : base( value ) { } }
  public sealed class SingleValue : ScalarValue<float>, ISingle { public SingleValue( float value ) : base( value ) { } }
  public sealed class DoubleValue : ScalarValue<double>, IDouble { public DoubleValue( double value ) : base( value ) { } }
  public sealed class StringValue : ScalarValue<string>, IString { public StringValue( string value ) : base( value ) { } }
  public sealed class DataROIDValue : ScalarValue<string>, IDataROID { public DataROIDValue( string value ) : base( value ) { } }

  /// <summary>
  /// Create has no scalar byte case, so a byte[] reaches ByteArray only through the default branch
  /// and CreateArray.
  /// </summary>
  public sealed class ByteArray : ArrayValue<byte>, IByteArray { public ByteArray( byte[] values ) : base( values ) { } }
  public sealed class Int16Array : ArrayValue<short>, IInt16Array { public Int16Array( short[] values ) : base( values ) { } }
  public sealed class UInt16Array : ArrayValue<ushort>, IUInt16Array { public UInt16Array( ushort[] values ) : base( values ) { } }
  public sealed class Int32Array : ArrayValue<int>, IInt32Array { public Int32Array( int[] values ) : base( values ) { } }
  public sealed class UInt32Array : ArrayValue<uint>, IUInt32Array { public UInt32Array( uint[] values ) : base( values ) { } }
  public sealed class Int64Array : ArrayValue<long>, IInt64Array { public Int64Array( long[] values ) : base( values ) { } }
  public sealed class SingleArray : ArrayValue<float>, ISingleArray { public SingleArray( float[] values ) : base( values ) { } }
  public sealed class DoubleArray : ArrayValue<double>, IDoubleArray { public DoubleArray( double[] values ) : base( values ) { } }
  public sealed class StringArray : ArrayValue<string>, IStringArray { public StringArray( string[] values ) : base( values ) { } }
  public sealed class DataROIDArray : ArrayValue<string>, IDataROIDArray { public DataROIDArray( string[] values ) : base( values ) { } }
  public sealed class DataObjectArray : ArrayValue<IDataObject>, IDataObjectArray { public DataObjectArray( IDataObject[] values ) : base( values ) { } }

  /// <summary>
  /// Converts between stored value arrays and value objects.
  /// </summary>
  internal static class AttributeValues
  {
    /// <summary>
    /// Gives the value object of values stored with a PMS representation; null for no value.
    /// </summary>
    internal static IDataAttributeValue Create( int pmsVR, Array values )
    {
      // A null array means the attribute has no value; an empty array under a scalar
      // representation also gives null, while DataROIDArray and most default-branch arrays give an
      // empty array value.
      if ( values == null )
      {
        return null;
      }
      // The representation, not the element type, chooses the result: Int16 with short[] { 5, 7 }
      // gives Int16Value 5 and drops 7. An array of another element type throws
      // InvalidCastException here.
      switch ( (PmsRepresentation)pmsVR )
      {
        case PmsRepresentation.Int16: return ( values.Length > 0 ) ? new Int16Value( ( (short[])values )[0] ) : null;
        case PmsRepresentation.UInt16: return ( values.Length > 0 ) ? new UInt16Value( ( (ushort[])values )[0] ) : null;
        case PmsRepresentation.Int32: return ( values.Length > 0 ) ? new Int32Value( ( (int[])values )[0] ) : null;
        case PmsRepresentation.UInt32: return ( values.Length > 0 ) ? new UInt32Value( ( (uint[])values )[0] ) : null;
        case PmsRepresentation.Int64: return ( values.Length > 0 ) ? new Int64Value( ( (long[])values )[0] ) : null;
        case PmsRepresentation.Single: return ( values.Length > 0 ) ? new SingleValue( ( (float[])values )[0] ) : null;
        case PmsRepresentation.Double: return ( values.Length > 0 ) ? new DoubleValue( ( (double[])values )[0] ) : null;
        case PmsRepresentation.String: return ( values.Length > 0 ) ? new StringValue( ( (string[])values )[0] ) : null;
        case PmsRepresentation.DataROID: return ( values.Length > 0 ) ? new DataROIDValue( ( (string[])values )[0] ) : null;
        // DataROIDArray is the one listed representation that keeps all elements.
        case PmsRepresentation.DataROIDArray: return new DataROIDArray( (string[])values );
        // The first item itself is the value, which relies on it also being an
        // IDataAttributeValue, as DataObject is; further items are not part of the result.
        case PmsRepresentation.DataObject: return ( values.Length > 0 ) ? (IDataAttributeValue)( (IDataObject[])values )[0] : null;
        // The first bulk data object itself is the value; any others are not part of the result.
        case PmsRepresentation.BulkData: return ( values.Length > 0 ) ? ( (IBulkData[])values )[0] : null;
        // Any representation not listed above is decided by the array's runtime type in
        // CreateArray.
        default: return CreateArray( values );
      }
    }//method Create

    /// <summary>
    /// Gives the array value object of the values' element type.
    /// </summary>
    private static IDataAttributeValue CreateArray( Array values )
    {
      // Exact element types: the runtime casts between arrays of signed and unsigned integers.
      Type type = values.GetType();
      if ( type == typeof( byte[] ) ) return new ByteArray( (byte[])values );
      if ( type == typeof( short[] ) ) return new Int16Array( (short[])values );
      if ( type == typeof( ushort[] ) ) return new UInt16Array( (ushort[])values );
      if ( type == typeof( int[] ) ) return new Int32Array( (int[])values );
      if ( type == typeof( uint[] ) ) return new UInt32Array( (uint[])values );
      if ( type == typeof( long[] ) ) return new Int64Array( (long[])values );
      if ( type == typeof( float[] ) ) return new SingleArray( (float[])values );
      if ( type == typeof( double[] ) ) return new DoubleArray( (double[])values );
      // Reference element types are matched with is, so a DataObject[] also counts as an
      // IDataObject[]; there is no signed or unsigned ambiguity for them.
      if ( values is string[] ) return new StringArray( (string[])values );
      if ( values is IDataObject[] ) return new DataObjectArray( (IDataObject[])values );
      // Whatever is left is taken as a bulk data array: an empty one gives null, and an array of
      // another element type throws InvalidCastException on this cast.
      return ( values.Length > 0 ) ? ( (IBulkData[])values )[0] : null;
    }//method CreateArray

    /// <summary>
    /// Gives the array that a value object is stored as; null for no value.
    /// </summary>
    internal static Array ValuesOf( IDataAttributeValue value )
    {
      // Null stands for no value, and Store then keeps the attribute without a value.
      if ( value == null )
      {
        return null;
      }
      // Checked first, so the toolkit's own value classes give their fresh arrays before the
      // interface checks below.
      if ( value is IStoredValues )
      {
        return ( (IStoredValues)value ).Values;
      }
      // A data object becomes a one-item array, the form that Create reads back for the DataObject
      // representation.
      if ( value is IDataObject )
      {
        return new IDataObject[] { (IDataObject)value };
      }
      // A bulk data object is likewise wrapped in a one-item array, matching the BulkData case in
      // Create.
      if ( value is IBulkData )
      {
        return new IBulkData[] { (IBulkData)value };
      }
      // GetElementsRange(0, n - 1) copies all n elements; n = 0 is handled apart because
      // GetElementsRange(0, -1) would throw.
      if ( value is IByteArray )
      {
        // a caller's byte array, such as a file-mapped one: its bytes
        return ( value.NrOfElements > 0 ) ? ( (IByteArray)value ).GetElementsRange( 0, value.NrOfElements - 1 ) : new byte[0];
      }
      // Throwing here happens before Store runs, so a failed set leaves any earlier attribute with
      // that tag in place.
      throw new FailException( "Unsupported attribute value class " + value.GetType().FullName );
    }//method ValuesOf
  }//class AttributeValues
}//namespace
