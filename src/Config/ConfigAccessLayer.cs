/*
 * Gives static access to configuration data through an implementation that is found by reflection
 * when the type is first used. The static constructor loads the implementation assembly, calls its
 * static NewInstance method once and keeps both the instance and its repository. The accessors
 * then forward to that instance. Data objects they return are wrapped in ReadOnlyDataObject, which
 * forwards reads, rejects initialisation and wraps nested data objects the same way.
 */
#region UsingDirectives
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
#endregion

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Config
{
  public class ConfigAccessLayer
  {
    #region Constructors
    static ConfigAccessLayer()
    {
      cal = null;

      MethodInfo newInstanceMethod = null;
      try
      {
        string execAssemblyName = Assembly.GetExecutingAssembly().FullName;
        int startIndex = execAssemblyName.IndexOf(',');
        string assemblyName = "Zentevik.EvvaVex.Private.Base.Utilities" + execAssemblyName.Substring(startIndex);
        Assembly newAssembly = Assembly.Load(assemblyName);
        Type type = newAssembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Config.ConfigurationAccessLayer");
        newInstanceMethod = type.GetMethod("NewInstance");
      }
      catch (Exception)
      {
        // Fallback path if loading or lookup throws: a namespace-qualified name without an
        // assembly part is resolved only against the calling assembly and mscorlib.
        Type cfgal = System.Type.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Config.ConfigurationAccessLayer");
        newInstanceMethod = cfgal.GetMethod("NewInstance");
      }

      if (newInstanceMethod != null)
      {
        // Invoking with a null target and no arguments requires NewInstance to be static and
        // parameterless. The cast throws InvalidCastException if the result does not implement
        // IConfigurationAccessLayer.
        cal = (IConfigurationAccessLayer)newInstanceMethod.Invoke(null, null);
        // The repository is read once here, because a static readonly field can only be assigned
        // in the static constructor.
        configRepository = cal.ConfigurationRepository;
      }
    }

    #endregion Constructor

    private static IConfigurationAccessLayer cal;

    //! Returns readonly IDataRepository for the configuration repository
    private static readonly IDataRepository configRepository;
    public static IDataRepository ConfigurationRepository
    {
      get { return ConfigAccessLayer.configRepository; }
    }

    //! Returns IDataDictionary object.
    public static IDataDictionary Dictionary
    {
      get { return cal.Dictionary; }
    }

    //! Returns IDataObject describing the location of the repository
    public static IDataObject GetRepositoryDefinition(string repositoryID)
    {
      // Wrapping stops callers from re-initialising the definition. The cast requires the returned
      // object to implement IDataObjectReadAccess.
      return new ReadOnlyDataObject((IDataObjectReadAccess)cal.GetRepositoryDefinition(repositoryID));
    }

    //! Returns IDataObject describing the location of the local DICOM network repository
    public static IDataObject LocalDICOMNetworkRepository
    {
      get { return new ReadOnlyDataObject((IDataObjectReadAccess)cal.LocalDICOMNetworkRepository); }
    }

    //! Returns IDataObject describing the location of the LOCAL_SYSTEM repository
    public static IDataObject LocalSystem
    {
      get { return new ReadOnlyDataObject((IDataObjectReadAccess)cal.LocalSystem); }
    }
  }

  /// <summary>
  /// Exposes an IDataObject view of a read-access object: every query is forwarded unchanged, while
  /// Init and InitFrom throw NotSupportedException.
  /// </summary>
  internal class DataObjectWrapper: IDataObject
  {
    private IDataObjectReadAccess inObject;
    internal DataObjectWrapper( IDataObjectReadAccess rAcc )
    {
      inObject = rAcc;
    }
    #region IDataObject Members

    public uint[] AttributeTags
    {
      get { return inObject.AttributeTags; }
    }

    public IList Attributes
    {
      get { return inObject.Attributes; }
    }

    public IDataAttribute GetAttribute(uint tag)
    {
      return inObject.GetAttribute(tag);
    }

    public IDataAttributeValue GetAttributeValue(uint tag)
    {
      return inObject.GetAttributeValue( tag );
    }

    public bool HasAttribute(uint tag)
    {
      return inObject.HasAttribute( tag );
    }

    public void Init(string dataObjectType)
    {
      throw new NotSupportedException( "The configuration data object is read-only" );
    }

    public void InitFrom(IDataObject dataObject)
    {
      throw new NotSupportedException( "The configuration data object is read-only" );
    }

    public bool IsKindOfType(string anObjectType)
    {
      return inObject.IsKindOfType( anObjectType );
    }

    public int NumberOfAttributes
    {
      get { return inObject.NumberOfAttributes; }
    }

    public string Type
    {
      get { return inObject.Type; }
    }

    #endregion


  }
  internal sealed class ReadOnlyDataObject : DataObjectWrapper, IDataObjectReadAccess
  {
    /// <summary>
    /// A second reference to the wrapped object is kept because the base class field is private.
    /// </summary>
    private IDataObjectReadAccess inObject;

    internal ReadOnlyDataObject( IDataObjectReadAccess rAcc ): base(rAcc)
    {
      inObject = rAcc;
    }
    #region IDataObjectReadAccess Members

    /// <summary>
    /// Returns null when the inner result is null or empty; otherwise each element is wrapped in a
    /// new ReadOnlyDataObject and null entries keep their index. For example, [a, null] gives
    /// [ReadOnly(a), null].
    /// </summary>
    public Public.Interfaces.DataAccess.DataObject.IDataObject[] GetDataObject(uint tag)
    {
      IDataObject[] theDataObjectArray = null;
      IDataObject[] nextObjects = inObject.GetDataObject(tag);
      if (nextObjects != null
          && nextObjects.Length > 0)
      {
        int lth = nextObjects.Length;
        theDataObjectArray = new IDataObject[lth];
        for (int i = 0; i < lth; i++)
        {
          if (nextObjects[i] != null)
          {
            // Wrapping nested objects keeps child objects read-only too; each non-null element
            // must implement IDataObjectReadAccess or the cast throws.
            theDataObjectArray[i] = new ReadOnlyDataObject((IDataObjectReadAccess)nextObjects[i]);
          }
          else
          {
            theDataObjectArray[i] = null;
          }
        }
      }

      return theDataObjectArray;
    }

    /// <summary>
    /// Bulk data and value arrays are returned directly from the wrapped object, without any
    /// wrapping.
    /// </summary>
    public Public.Interfaces.DataAccess.Bulk.IBulkData[] GetBulkData(uint tag)
    {
      return inObject.GetBulkData(tag);
    }

    public byte[] GetByte(uint tag)
    {
      return inObject.GetByte(tag);
    }

    public string[] GetDataROID(uint tag)
    {
      return inObject.GetDataROID(tag);
    }

    public double[] GetDouble(uint tag)
    {
      return inObject.GetDouble(tag);
    }

    public short[] GetInt16(uint tag)
    {
      return inObject.GetInt16(tag);
    }

    public int[] GetInt32(uint tag)
    {
      return inObject.GetInt32(tag);
    }

    public long[] GetInt64(uint tag)
    {
      return inObject.GetInt64(tag);
    }

    public float[] GetSingle(uint tag)
    {
      return inObject.GetSingle(tag);
    }

    public string[] GetString(uint tag)
    {
      return inObject.GetString(tag);
    }

    public ushort[] GetUInt16(uint tag)
    {
      return inObject.GetUInt16(tag);
    }

    public uint[] GetUInt32(uint tag)
    {
      return inObject.GetUInt32(tag);
    }

    #endregion
  }
}
