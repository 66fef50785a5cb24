/*
 * Keeps the attributes of a data object, each as a DataAttribute that holds a tag, two
 * representation codes and a stored array, and whose Value is rebuilt through
 * AttributeValues.Create on every read. DataObject keeps its attributes in a SortedDictionary, so
 * tags always come out in ascending order. Every typed setter, SetAttributeNoValue,
 * SetAttributeValue and InitFrom store through the virtual Store, which HierarchicalDataObject
 * overrides to link child objects to their parent. Typed getters return the stored array only for
 * an exact element type. Representation look-ups try the stored codes first and then the optional
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.DataObject
{
  /// <summary>
  /// A tagged attribute: its representations and its stored values (null: no value).
  /// </summary>
  public sealed class DataAttribute : IDataAttribute
  {
    /// <summary>
    /// Values is kept as given; a null array marks an attribute that is present but has no value.
    /// </summary>
    internal DataAttribute( uint tag, int pmsVR, int dicomVR, Array values )
    {
      Tag = tag;
      PMSRepresentation = pmsVR;
      DICOMRepresentation = dicomVR;
      Values = values;
    }

    public uint Tag { get; private set; }

    public int PMSRepresentation { get; private set; }

    public int DICOMRepresentation { get; private set; }

    internal Array Values { get; private set; }

    /// <summary>
    /// Built anew on each read: scalars copy element 0, while array values share the stored array.
    /// </summary>
    public IDataAttributeValue Value
    {
      get { return AttributeValues.Create( PMSRepresentation, Values ); }
    }
  }//class DataAttribute

  /// <summary>
  /// A data object: a type and tagged attributes in ascending tag order, optionally with a dictionary.
  /// A data object is also the value of a DataObject attribute.
  /// </summary>
  public class DataObject : IDataObjectReadAccess, IDataObjectWriteAccess, IDataObjectAttributeModify,
    IDataObjectDictionaryAccess, IPkgDataObject, IGetDataDictionary, ISetDictionary, IDataAttributeValue
  {
    /// <summary>
    /// Sorted by tag, so AttributeTags and Attributes list attributes in ascending tag order; each
    /// tag holds one attribute, and a later store replaces the earlier one.
    /// </summary>
    private readonly SortedDictionary<uint, DataAttribute> attributes = new SortedDictionary<uint, DataAttribute>();

    #region IDataObject Members

    public uint[] AttributeTags
    {
      get
      {
        // A fresh array on each call; changing it does not change the object.
        uint[] tags = new uint[attributes.Count];
        attributes.Keys.CopyTo( tags, 0 );
        return tags;
      }
    }

    public IList Attributes
    {
      // A new list on each call, but the attribute objects in it are the stored ones.
      get { return new ArrayList( attributes.Values ); }
    }

    public IDataAttribute GetAttribute( uint tag )
    {
      DataAttribute attribute;
      // TryGetValue leaves attribute null for an absent tag, so an unknown tag gives null rather
      // than throwing.
      attributes.TryGetValue( tag, out attribute );
      return attribute;
    }

    public IDataAttributeValue GetAttributeValue( uint tag )
    {
      IDataAttribute attribute = GetAttribute( tag );
      // Null both for an absent attribute and for one without a value, including an empty array
      // under a scalar representation.
      return ( attribute == null ) ? null : attribute.Value;
    }

    public bool HasAttribute( uint tag )
    {
      return attributes.ContainsKey( tag );
    }

    /// <summary>
    /// Sets only the type and leaves Dictionary as it was.
    /// </summary>
    public void Init( string dataObjectType )
    {
      Type = dataObjectType;
    }

    /// <summary>
    /// Takes the type, the dictionary and the attributes of another data object.
    /// </summary>
    public void InitFrom( IDataObject dataObject )
    {
      Type = dataObject.Type;
      // The dictionary is taken only when the source exposes one; otherwise this object keeps its
      // own.
      if ( dataObject is IGetDataDictionary )
      {
        Dictionary = ( (IGetDataDictionary)dataObject ).Dictionary;
      }
      // Cleared first so that attributes this object had but the source lacks do not survive.
      attributes.Clear();
      foreach ( uint tag in dataObject.AttributeTags )
      {
        IDataAttribute attribute = dataObject.GetAttribute( tag );
        // Goes through Value and SetAttributeValue, so each stored array is rebuilt: array values
        // are cloned and scalars rewrapped, while nested data objects and bulk data objects are
        // referenced, not copied.
        SetAttributeValue( tag, attribute.PMSRepresentation, attribute.DICOMRepresentation, attribute.Value );
      }
    }

    public bool IsKindOfType( string anObjectType )
    {
      // Equal names match even without a dictionary; otherwise the kind-of check is asked of the
      // dictionary helper with this object's Dictionary, which may be null.
      return String.Equals( Type, anObjectType ) ||
        Public.Base.Foundation.ToolKit.Dictionary.Dictionary.ObjectTypeIsKindOf( Type, anObjectType, Dictionary );
    }

    public int NumberOfAttributes
    {
      get { return attributes.Count; }
    }

    public string Type { get; private set; }

    #endregion

    #region IDataObjectReadAccess Members

    /// <summary>
    /// Each getter returns the stored array itself, not a copy, or null when the tag is absent, has
    /// no value or is stored with another element type.
    /// </summary>
    public byte[] GetByte( uint tag ) { return GetValues<byte>( tag ); }
    public short[] GetInt16( uint tag ) { return GetValues<short>( tag ); }
    public ushort[] GetUInt16( uint tag ) { return GetValues<ushort>( tag ); }
    public int[] GetInt32( uint tag ) { return GetValues<int>( tag ); }
    public uint[] GetUInt32( uint tag ) { return GetValues<uint>( tag ); }
    public long[] GetInt64( uint tag ) { return GetValues<long>( tag ); }
    public float[] GetSingle( uint tag ) { return GetValues<float>( tag ); }
    public double[] GetDouble( uint tag ) { return GetValues<double>( tag ); }
    public string[] GetString( uint tag ) { return GetValues<string>( tag ); }
    /// <summary>
    /// GetString and GetDataROID read the same string arrays, because the representation is not
    /// checked here.
    /// </summary>
    public string[] GetDataROID( uint tag ) { return GetValues<string>( tag ); }
    public IDataObject[] GetDataObject( uint tag ) { return GetValues<IDataObject>( tag ); }
    public IBulkData[] GetBulkData( uint tag ) { return GetValues<IBulkData>( tag ); }

    #endregion

    #region IDataObjectWriteAccess Members

    /// <summary>
    /// The setters store the caller's array itself and take both representation codes as given,
    /// without checking them against the dictionary.
    /// </summary>
    public void SetByte( uint tag, int pmsVR, int dicomVR, byte[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetInt16( uint tag, int pmsVR, int dicomVR, short[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetUInt16( uint tag, int pmsVR, int dicomVR, ushort[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetInt32( uint tag, int pmsVR, int dicomVR, int[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetUInt32( uint tag, int pmsVR, int dicomVR, uint[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetInt64( uint tag, int pmsVR, int dicomVR, long[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetSingle( uint tag, int pmsVR, int dicomVR, float[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetDouble( uint tag, int pmsVR, int dicomVR, double[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetString( uint tag, int pmsVR, int dicomVR, string[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetDataROID( uint tag, int pmsVR, int dicomVR, string[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetDataObject( uint tag, int pmsVR, int dicomVR, IDataObject[] values ) { Store( tag, pmsVR, dicomVR, values ); }
    public void SetBulkData( uint tag, int pmsVR, int dicomVR, IBulkData[] values ) { Store( tag, pmsVR, dicomVR, values ); }

    public void RemoveTag( uint tag )
    {
      // Removing an absent tag does nothing.
      attributes.Remove( tag );
    }

    #endregion

    #region IDataObjectAttributeModify Members

    /// <summary>
    /// The attribute stays listed with its representations, but GetAttributeValue and the typed
    /// getters give null for it.
    /// </summary>
    public void SetAttributeNoValue( uint tag, int pmsVR, int dicomVR )
    {
      Store( tag, pmsVR, dicomVR, null );
    }

    public void SetAttributeValue( uint tag, int pmsVR, int dicomVR, IDataAttributeValue value )
    {
      Store( tag, pmsVR, dicomVR, AttributeValues.ValuesOf( value ) );
    }

    #endregion

    #region IDataObjectDictionaryAccess Members

    /// <summary>
    /// The stored PMS representation when set, else the dictionary's, else NOT_SET.
    /// </summary>
    public int GetPMSRepresentation( uint tag )
    {
      DataAttribute attribute;
      // Example: an attribute stored with NOT_SET but defined in the dictionary gives the
      // dictionary's representation; an absent tag with no dictionary gives NOT_SET.
      if ( attributes.TryGetValue( tag, out attribute ) && ( attribute.PMSRepresentation != ValueRepresentation.NOT_SET ) )
      {
        return attribute.PMSRepresentation;
      }
      IDataAttributeDefinition definition = GetDefinition( tag );
      return ( definition == null ) ? ValueRepresentation.NOT_SET : definition.Representation;
    }

    /// <summary>
    /// The stored DICOM representation when set, else the dictionary's, else NOT_SET.
    /// </summary>
    public int GetDICOMRepresentation( uint tag )
    {
      DataAttribute attribute;
      if ( attributes.TryGetValue( tag, out attribute ) && ( attribute.DICOMRepresentation != ValueRepresentation.NOT_SET ) )
      {
        return attribute.DICOMRepresentation;
      }
      IDataAttributeDefinition definition = GetDefinition( tag );
      return ( definition == null ) ? ValueRepresentation.NOT_SET : definition.DICOMRepresentation;
    }

    #endregion

    #region IPkgDataObject Members

    public void Init( string type, IDataDictionary dictionary )
    {
      Type = type;
      Dictionary = dictionary;
    }

    /// <summary>
    /// Type changes only when a DataAttributeDefinition with a nested object type is found; a
    /// dictionary passed in is used for this look-up alone and does not replace Dictionary.
    /// </summary>
    public void DeduceTypeFromTag( uint tag, IDataDictionary dictionaryOrNull )
    {
      IDataDictionary dictionary = dictionaryOrNull ?? Dictionary;
      DataAttributeDefinition definition = ( dictionary == null ) ? null : dictionary[tag] as DataAttributeDefinition;
      if ( ( definition != null ) && ( definition.NestedObjectType != null ) )
      {
        Type = definition.NestedObjectType;
      }
    }

    #endregion

    /// <summary>
    /// The dictionary of the data object, or null.
    /// </summary>
    public IDataDictionary Dictionary { get; set; }

    /// <summary>
    /// A data object is one value.
    /// </summary>
    public int NrOfElements
    {
      get { return 1; }
    }

    /// <summary>
    /// Stores an attribute; null values: the attribute without a value.
    /// </summary>
    protected virtual void Store( uint tag, int pmsVR, int dicomVR, Array values )
    {
      // Replaces any attribute with the same tag. Every setter passes through here, which is what
      // lets a subclass hook in.
      attributes[tag] = new DataAttribute( tag, pmsVR, dicomVR, values );
    }

    /// <summary>
    /// The stored values when stored as T (exactly, for values: the runtime casts short[] to ushort[]), else null.
    /// </summary>
    private T[] GetValues<T>( uint tag )
    {
      DataAttribute attribute;
      Array values = attributes.TryGetValue( tag, out attribute ) ? attribute.Values : null;
      // Example: a short[] read with GetUInt16 gives null because its type is not exactly
      // ushort[], whereas a DataObject[] read with GetDataObject is returned through as, since
      // reference element types match covariantly.
      return ( typeof( T ).IsValueType && ( values != null ) && ( values.GetType() != typeof( T[] ) ) ) ? null : values as T[];
    }

    private IDataAttributeDefinition GetDefinition( uint tag )
    {
      // Null without a dictionary, so the representation look-ups fall back to NOT_SET.
      return ( Dictionary == null ) ? null : Dictionary[tag];
    }
  }//class DataObject

  /// <summary>
  /// A data object that knows its parent: the hierarchical data object it is set into.
  /// </summary>
  public class HierarchicalDataObject : DataObject, IHierarchicalDataObject
  {
    /// <summary>
    /// Set only from a parent's Store: storing the child into another object moves Parent to that
    /// object, and removing the attribute leaves Parent unchanged.
    /// </summary>
    public IDataObject Parent { get; private set; }

    protected override void Store( uint tag, int pmsVR, int dicomVR, Array values )
    {
      // values as IDataObject[] is null for other arrays, so only data object arrays are walked;
      // children that are not HierarchicalDataObject are stored without a parent link.
      foreach ( object child in ( values as IDataObject[] ) ?? new IDataObject[0] )
      {
        if ( child is HierarchicalDataObject )
        {
          ( (HierarchicalDataObject)child ).Parent = this;
        }
      }
      base.Store( tag, pmsVR, dicomVR, values );
    }
  }//class HierarchicalDataObject

  /// <summary>
  /// A data object with a repository object identifier.
  /// </summary>
  public class PersistentDataObject : DataObject, IPersistentDataObject, IPersistentDataObjectInit
  {
    /// <summary>
    /// A plain settable property; nothing here checks or derives it.
    /// </summary>
    public string ROID { get; set; }
  }//class PersistentDataObject
}//namespace
