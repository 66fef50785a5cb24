using System.Collections;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
  /// <summary>
  /// The PMS and DICOM value representation numbers (the values of PmsRepresentation and DicomRepresentation).
  /// </summary>
  public static class ValueRepresentation
  {
    public const int NOT_SET = -1;

    public const int PVR_0_BYTE_ARRAY = 0;
    public const int PVR_1_INT_16 = 1;
    public const int PVR_2_INT_16_ARRAY = 2;
    public const int PVR_3_U_INT_16 = 3;
    public const int PVR_4_U_INT_16_ARRAY = 4;
    public const int PVR_LIST = 1000;
    public const int PVR_LIST_INT_16_OR_BYTE_ARRAY = 1000;
    public const int PVR_LIST_U_INT_16_OR_INT_16 = 1001;
    public const int PVR_LIST_U_INT_16_OR_INT_16_ARRAY = 1002;
    public const int PVR_LIST_WILDCARD = 1003;

    public const int DVR_OB = 12;
    public const int DVR_OW = 13;
    public const int DVR_SS = 18;
    public const int DVR_US = 24;
    public const int DVR_LIST = 1000;
    public const int DVR_LIST_OW_OB = 1000;
    public const int DVR_LIST_US_SS = 1001;
    public const int DVR_LIST_US_SS_OW = 1002;
    public const int DVR_LIST_WILDCARD = 1003;
  }//class ValueRepresentation

  /// <summary>
  /// The result of comparing two values.
  /// </summary>
  public enum CompareResult
  {
    IsSmallerThan,
    IsEqualTo,
    IsLargerThan
  }

  /// <summary>
  /// The value of a data attribute.
  /// </summary>
  public interface IDataAttributeValue
  {
    /// <summary>
    /// The number of elements the value holds.
    /// </summary>
    int NrOfElements { get; }
  }

  /// <summary>
  /// A tagged attribute of a data object.
  /// </summary>
  public interface IDataAttribute
  {
    int PMSRepresentation { get; }
    int DICOMRepresentation { get; }
    IDataAttributeValue Value { get; }
  }

  /// <summary>
  /// A typed set of tagged attributes.
  /// </summary>
  public interface IDataObject
  {
    /// <summary>
    /// The tags of the attributes, in ascending order.
    /// </summary>
    uint[] AttributeTags { get; }
    IList Attributes { get; }
    IDataAttribute GetAttribute( uint tag );
    IDataAttributeValue GetAttributeValue( uint tag );
    bool HasAttribute( uint tag );
    void Init( string dataObjectType );
    void InitFrom( IDataObject dataObject );
    bool IsKindOfType( string anObjectType );
    int NumberOfAttributes { get; }
    string Type { get; }
  }

  /// <summary>
  /// Typed read access: each method gives the stored values when they were stored as that element type, else null.
  /// </summary>
  public interface IDataObjectReadAccess : IDataObject
  {
    byte[] GetByte( uint tag );
    short[] GetInt16( uint tag );
    ushort[] GetUInt16( uint tag );
    int[] GetInt32( uint tag );
    uint[] GetUInt32( uint tag );
    long[] GetInt64( uint tag );
    float[] GetSingle( uint tag );
    double[] GetDouble( uint tag );
    string[] GetString( uint tag );
    string[] GetDataROID( uint tag );
    IDataObject[] GetDataObject( uint tag );
    Bulk.IBulkData[] GetBulkData( uint tag );
  }

  /// <summary>
  /// Typed write access: each method stores the values (null: the attribute without a value).
  /// </summary>
  public interface IDataObjectWriteAccess : IDataObject
  {
    void SetByte( uint tag, int pmsVR, int dicomVR, byte[] values );
    void SetInt16( uint tag, int pmsVR, int dicomVR, short[] values );
    void SetUInt16( uint tag, int pmsVR, int dicomVR, ushort[] values );
    void SetInt32( uint tag, int pmsVR, int dicomVR, int[] values );
    void SetUInt32( uint tag, int pmsVR, int dicomVR, uint[] values );
    void SetInt64( uint tag, int pmsVR, int dicomVR, long[] values );
    void SetSingle( uint tag, int pmsVR, int dicomVR, float[] values );
    void SetDouble( uint tag, int pmsVR, int dicomVR, double[] values );
    void SetString( uint tag, int pmsVR, int dicomVR, string[] values );
    void SetDataROID( uint tag, int pmsVR, int dicomVR, string[] values );
    void SetDataObject( uint tag, int pmsVR, int dicomVR, IDataObject[] values );
    void SetBulkData( uint tag, int pmsVR, int dicomVR, Bulk.IBulkData[] values );
    void RemoveTag( uint tag );
  }

  /// <summary>
  /// Sets attributes from value objects, or without a value.
  /// </summary>
  public interface IDataObjectAttributeModify
  {
    void SetAttributeNoValue( uint tag, int pmsVR, int dicomVR );
    void SetAttributeValue( uint tag, int pmsVR, int dicomVR, IDataAttributeValue value );
  }

  /// <summary>
  /// Gives the representations of a tag: the stored ones, else the dictionary's.
  /// </summary>
  public interface IDataObjectDictionaryAccess : IDataObject
  {
    int GetPMSRepresentation( uint tag );
    int GetDICOMRepresentation( uint tag );
  }

  /// <summary>
  /// A data object nested in a parent.
  /// </summary>
  public interface IHierarchicalDataObject : IDataObject
  {
    IDataObject Parent { get; }
  }

  /// <summary>
  /// A data object with a repository object identifier.
  /// </summary>
  public interface IPersistentDataObject : IDataObject
  {
    string ROID { get; }
  }

  /// <summary>Marks an array whose elements are mapped from a file.</summary>
  public interface IFileMappedArray
  {
  }

  public interface IInt16 : IDataAttributeValue { short Value { get; } }
  public interface IUInt16 : IDataAttributeValue { ushort Value { get; } }
  public interface IInt32 : IDataAttributeValue { int Value { get; } }
  public interface IUInt32 : IDataAttributeValue { uint Value { get; } }
  public interface IInt64 : IDataAttributeValue { long Value { get; } }
  public interface ISingle : IDataAttributeValue { float Value { get; } }
  public interface IDouble : IDataAttributeValue { double Value { get; } }
  public interface IString : IDataAttributeValue { string Value { get; } }
  public interface IDataROID : IDataAttributeValue { string Value { get; } }

  /// <summary>
  /// An array value: Capacity elements, read by index or as an inclusive range.
  /// </summary>
  public interface IByteArray : IDataAttributeValue
  {
    int Capacity { get; }
    byte this[int index] { get; }
    byte[] GetElementsRange( int first, int last );
  }

  public interface IInt16Array : IDataAttributeValue
  {
    int Capacity { get; }
    short this[int index] { get; }
    short[] GetElementsRange( int first, int last );
  }

  public interface IUInt16Array : IDataAttributeValue
  {
    int Capacity { get; }
    ushort this[int index] { get; }
    ushort[] GetElementsRange( int first, int last );
  }

  public interface IInt32Array : IDataAttributeValue
  {
    int Capacity { get; }
    int this[int index] { get; }
    int[] GetElementsRange( int first, int last );
  }

  public interface IUInt32Array : IDataAttributeValue
  {
    int Capacity { get; }
    uint this[int index] { get; }
    uint[] GetElementsRange( int first, int last );
  }

  public interface IInt64Array : IDataAttributeValue
  {
    int Capacity { get; }
    long this[int index] { get; }
    long[] GetElementsRange( int first, int last );
  }

  public interface ISingleArray : IDataAttributeValue
  {
    int Capacity { get; }
    float this[int index] { get; }
    float[] GetElementsRange( int first, int last );
  }

  public interface IDoubleArray : IDataAttributeValue
  {
    int Capacity { get; }
    double this[int index] { get; }
    double[] GetElementsRange( int first, int last );
  }

  public interface IStringArray : IDataAttributeValue
  {
    int Capacity { get; }
    string this[int index] { get; }
    string[] GetElementsRange( int first, int last );
  }

  public interface IDataROIDArray : IDataAttributeValue
  {
    int Capacity { get; }
    string this[int index] { get; }
    string[] GetElementsRange( int first, int last );
  }

  public interface IDataObjectArray : IDataAttributeValue
  {
    int Capacity { get; }
    IDataObject this[int index] { get; }
  }
}//namespace
