namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess {
  using System;
  using IDataAttributeValue = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataAttributeValue;
  using ValueRepresentation = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.ValueRepresentation;
  using IDataAttribute = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataAttribute;
  using IDataObject = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;
  using IDataDictionary = Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels.IDataDictionary;
  using IDataObjectDictionaryAccess = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObjectDictionaryAccess;


  /// <summary> This class contains methods to get different information regarding the representation of an attribute value. 
  /// </summary>
  /// <example><code language="C#" title="Simple example of GetStoredPMSRepresentation use">public class GetStoredPMSRepresentationDoc
  ///{
  ///  private IDataObject TestDataObject=null;
  ///  public int GetStoredPMSRepresentationDocTest()
  ///  { 
  ///    
  ///    
  ///    this.TestDataObject= (IDataObject)Zentevik.EvvaVex.Public.Utilities.Base.Factory.CreateInstance("ITestDataObject");
  ///    IDataObjectContainer container = (IDataObjectContainer)Zentevik.EvvaVex.Public.Utilities.Base.Factory.CreateInstance("IDocsTestDocument");
  ///    container.ObjectOfInterest = TestDataObject;
  ///
  ///    return Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.Representation.GetStoredPMSRepresentation(TestDataObject, Dictionary.ElementCodeTag);
  ///  }
  ///}</code>
  ///</example>
  public static class Representation
  {
    /// <summary>
    /// Gives object type used for the storage of a value.
    /// </summary>
    /// <param name="attValue">Data object to check.</param>
    /// <return>
    /// Returns the PMS representation used for the given attribute value object.
    /// </return>
    public static PmsRepresentation GetPMSRepresentation(IDataAttributeValue attValue)
    {
      // A null value gives NotUsed, the same as a value matching none of the interfaces below.
      if (attValue == null)
      {
        return PmsRepresentation.NotUsed;
      }

      PmsRepresentation retVal = PmsRepresentation.NotUsed;

      // The first matching interface wins. If a value implements several of these interfaces,
      // reordering the checks changes the result. Scalar checks come before the array checks, and
      // IDataObject comes before the array interfaces.
      if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt16)
      {
        retVal = PmsRepresentation.Int16;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IUInt16)
      {
        retVal = PmsRepresentation.UInt16;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt32)
      {
        retVal = PmsRepresentation.Int32;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IUInt32)
      {
        retVal = PmsRepresentation.UInt32;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt64)
      {
        retVal = PmsRepresentation.Int64;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.ISingle)
      {
        retVal = PmsRepresentation.Single;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDouble)
      {
        retVal = PmsRepresentation.Double;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IString)
      {
        retVal = PmsRepresentation.String;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject)
      {
        retVal = PmsRepresentation.DataObject;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataROID)
      {
        retVal = PmsRepresentation.DataROID;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData)
      {
        retVal = PmsRepresentation.BulkData;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IByteArray)
      {
        retVal = PmsRepresentation.ByteArray;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt16Array)
      {
        retVal = PmsRepresentation.Int16Array;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IUInt16Array)
      {
        retVal = PmsRepresentation.UInt16Array;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt32Array)
      {
        retVal = PmsRepresentation.Int32Array;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IUInt32Array)
      {
        retVal = PmsRepresentation.UInt32Array;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IInt64Array)
      {
        retVal = PmsRepresentation.Int64Array;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.ISingleArray)
      {
        retVal = PmsRepresentation.SingleArray;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDoubleArray)
      {
        retVal = PmsRepresentation.DoubleArray;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IStringArray)
      {
        retVal = PmsRepresentation.StringArray;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataROIDArray)
      {
        retVal = PmsRepresentation.DataROIDArray;
      }
      else if (attValue is Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObjectArray)
      {
        retVal = PmsRepresentation.DataObjectArray;
      }

      // Stays NotUsed when no listed interface matches, which a caller cannot tell apart from a
      // null input.
      return retVal;
    }


    /// <summary> This method retrieves the PMS Representation of the attribute using the provided tag. 
    /// </summary>
    ///<details>
    ///
    /// This method will take the PMS Representation from the attribute in the data object with the key specified, if there is \n
    /// no value set in the data object for this tag, then the method will search in the stored data for this attribute and will \n
    /// return the PMS Representation/VR. 
    ///
    ///</details>
    /// <param name="container">Data Object to check.</param>
    /// <param name="tag">Tag to get the representation of.</param>
    /// <return>
    /// Returns the PMS representation.
    /// </return>
    public static PmsRepresentation GetStoredPMSRepresentation(IDataObject container, uint tag)
    {
      // A null object gives NotUsed rather than an exception.
      if (container == null)
      {
        return PmsRepresentation.NotUsed;
      }

      if (container is IDataObjectDictionaryAccess)
      {
        // The int from the dictionary access is cast into the enum without checking, so codes
        // outside the enum's members pass through unchanged. No attribute value is read on this
        // path.
        return (PmsRepresentation)(container as IDataObjectDictionaryAccess).GetPMSRepresentation(tag);
      }

      // Fallback path for objects without dictionary access: the value itself is fetched and its
      // runtime interfaces decide the result.
      IDataAttributeValue attVal = container.GetAttributeValue(tag);

      // A tag with no stored value also gives NotUsed.
      if (attVal == null)
      {
        return PmsRepresentation.NotUsed;
      }

      return GetPMSRepresentation(attVal);
    }


    /// <summary> This method retrieves the PMS Representation of the attribute using the provided tag. 
    /// </summary>
    ///<details>
    ///This method will take the PMS Representation of the provided tag/element from the data object. If there is no PMS \n
    ///Representation found then the method will return -1 for the dicomVR, which means, undefined.\n
    ///
    ///In case of DataObjectDictionaryAccess the method will get the VR directly from the dictionary and will avoid  \n
    ///the attribute creation. 
    ///
    ///</details>
    /// <param name="inObject">IDataObject containing the tag to get the representation of.</param>
    /// <param name="requiredTag">Tag of the wanted representation. </param>
    /// <param name="pmsVR">Representation from the attribute in the data object with the specified key (required tag).</param>
    /// <param name="dicomVR">Dicom Representation from the attribute, if there is no dicom representation then it will be -1 (undefined dicom representation).</param>
    /// <return>
    /// IDataAttribute with specified tag in the given IDataObject object.
    /// </return>
    /// <example>
    ///The example presents how to use this method. 
    ///<code>
    ///using System;
    ///using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
    ///using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
    ///
    ///public class Header : IHeaderAccessDoc
    ///{
    ///  // In this method we check if we already have attribute with target tag and if so then
    ///  // we return the value. Otherwise we process to Dictionary load if that was not already done.
    ///  // Finally we create attribute with the tag and we set Dictionary tag for representation.
    ///  public int GetHeaderTest()
    ///  {
    ///    int val0x00080008 = 0;             // Tmp value that is get from attribute.
    ///    int val0x00040200 = 0;             // Tmp value that is get from attribute.
    ///    IDataObject headerObj = null;      // Object that will be returned. If no ektra value was set it is kept null.
    ///    IDataAttribute attr = null;        // Attribute containing the object/datatype to store header.
    ///    int pmsRepresentation = 0;
    ///    int dicomRepresentation = 0;
    ///
    ///    attr = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.Representation.GetStoredVRInformation(headerObj, Dictionary.ElementListTag, out pmsRepresentation,out dicomRepresentation);
    ///
    ///    if (pmsRepresentation+dicomRepresentation> 0)
    ///    {
    ///      Console.WriteLine("No VR represenation");
    ///    }
    ///    return 0;
    ///  }
    ///}
    ///</code>
    /// </example>
    public static IDataAttribute GetStoredVRInformation(IDataObject inObject, uint requiredTag, out int pmsVR, out int dicomVR)
    {
      if (inObject == null)
      {
        // This method throws on a null object, while the other lookups in this class return
        // NotUsed for null.
        throw new System.ArgumentException("Data object can not be null");
      }

      IDataAttribute returnVal = null;
      // Both out values start as NOT_SET so that every path assigns them. They stay NOT_SET when
      // the fallback path finds no attribute.
      pmsVR = ValueRepresentation.NOT_SET;     // means not in use
      dicomVR = ValueRepresentation.NOT_SET;   // means not in use

      // Do faster through {GD}DataObjectDictionaryAccess iff with Dictionary
      IDataObjectDictionaryAccess inObjectAccess = inObject as IDataObjectDictionaryAccess;

      // The dictionary-access path reads the representations without creating or reading the
      // attribute itself.
      if (inObjectAccess != null)
      {
        pmsVR = inObjectAccess.GetPMSRepresentation(requiredTag);
        dicomVR = inObjectAccess.GetDICOMRepresentation(requiredTag);
      }
      else
      {
        // Not {GD}DataObjectDictionaryAccess or without Dictionary:
        returnVal = inObject.GetAttribute(requiredTag);

        if (returnVal != null)
        {
          pmsVR = returnVal.PMSRepresentation;
          dicomVR = returnVal.DICOMRepresentation;
        }
      }

      // On the dictionary-access path no attribute is fetched, so null is returned even when the
      // tag has a value. Only pmsVR and dicomVR are meaningful there, and a null return must not
      // be read as "tag absent".
      return returnVal;
    }


    /// <summary> This method is used to get the PMS representation present at the Dictionary for one tag. 
    /// </summary>
    /// <param name="tag">Tag to search.</param>
    /// <param name="dictionary">The dictionary that should contain the searched attribute definition. If null, this method will immedeately return -1.</param>
    /// <return> 
    /// PMS representation that is present at the Dictionary: -1-NotUsed, 0-Int16, 1-USInt16, 2-Int32, 3-USInt32 (long), 4-SInt64, 5-Single(float), 6-Double, \n
    /// 7-string, 8-BluckData, 9-ByteArray, 10-UInt16Array, 11-Int32Array, 12-USInt32LongArray, 13-SInt64Array, 14-SingleArray,15-DoubleArray, 16-StringArray
    /// 17-DataRefernceObject, 18-DataRefernceArray, 19-DataObject, 20-DataObjectArray.
    /// </return>
    public static PmsRepresentation GetPMSValueRepresentation(uint tag, IDataDictionary dictionary)
    {
      // Both dictionary lookups cast the definition's int code straight into the enum, with no
      // range check.
      Interfaces.DataAccess.InformationModels.IDataAttributeDefinition adef = Dictionary.Dictionary.GetAttributeDefinition(tag, dictionary);
      if (adef != null)
      {
        return (PmsRepresentation)adef.Representation;
      }
      else
      {
        return PmsRepresentation.NotUsed;
      }
    }

    /// <summary> This method is used to get the DICOM representation present at the Dictionary for one tag. \n
    /// If there is no DICOM representation found, the method will return 0. 
    /// </summary>
    /// <param name="tag">Tag to search.</param>
    /// <param name="dictionary">The dictionary that should contain the searched attribute definition. If null, this method will immedeately return -1.</param>
    /// <return>  
    /// DICOM representation that is present at the Dictionary: 0-NotUsed, 1-FL, 2-FD, 3-SL, 4-SS, 5-UL, 6-US, 7-AE, 8-AS, 9-AT, 10-CS, 11-DA, 12-DS, 13-DT()
    /// 14-IS, 15-LO, 16-LT, 17-OB(OtherByte), 18-OF(OtherFloat), 19-OW(OtherWord), 20-PN(PersonName), 21-SH, 22-ST, 23-TM, 24-SQ(Sequence), 25-UI, 26-UN,
    /// 27-UT(UnlimitedText).
    /// </return>
    public static DicomRepresentation GetDICOMValueRepresentation(uint tag, IDataDictionary dictionary)
    {
      Interfaces.DataAccess.InformationModels.IDataAttributeDefinition adef = Dictionary.Dictionary.GetAttributeDefinition(tag, dictionary);
      if (adef != null)
      {
        return (DicomRepresentation)adef.DICOMRepresentation;
      }
      else
      {
        return DicomRepresentation.NotUsed;
      }
    }
  }


  /// <summary> This class contains strings that represent PMS value representations. They are used by Diagnostics. 
  /// </summary>
  public sealed class PMSValueRepresentationStrings
  {
    /// <summary> static array containing PMS VR interface name strings.</summary>
    static public readonly string[] pmsVRInterfaceStrings = 
      {
      "IByteArray", // PVR_0_BYTE_ARRAY
      "IInt16", // PVR_1_INT_16
      "IInt16Array", // PVR_2_INT_16_ARRAY
      "IUInt16", // PVR_3_U_INT_16
      "IUInt16Array", // PVR_4_U_INT_16_ARRAY
      "IInt32", // PVR_5_INT_32
      "IInt32Array", // PVR_6_INT_32_ARRAY
      "IUInt32", // PVR_7_U_INT_32
      "IUInt32Array", // PVR_8_U_INT_32_ARRAY
      "IInt64", // PVR_9_INT_64
      "IInt64Array", // PVR_10_INT_64_ARRAY
      "ISingle", // PVR_11_SINGLE
      "ISingleArray", // PVR_12_SINGLE_ARRAY
      "IDouble", // PVR_13_DOUBLE
      "IDoubleArray", // PVR_14_DOUBLE_ARRAY
      "IString", // PVR_15_STRING
      "IStringArray", // PVR_16_STRING_ARRAY
      "IDataROID", // PVR_17_DATA_ROID
      "IDataROIDArray", // PVR_18_DATA_ROID_ARRAY
      "IDataObject", // PVR_19_DATA_OBJECT
      "IDataObjectArray", // PVR_20_DATA_OBJECT_ARRAY
      "IBulkData", // PVR_21_BULK_DATA
      "IByteArrayForBinary"  // PVR_22_IS_BYTE_ARRAY
      };

    /// <summary> static array containing PMS VR LIST name strings.</summary>
    static public readonly string[] pmsVRListStrings = 
      {
        "Int16OrByteArray", // PVR_LIST_0_INT_16_OR_BYTE_ARRAY
        "UInt16OrInt16", // PVR_LIST_1_U_INT_16_OR_INT_16
        "UInt16OrInt16Array", // PVR_LIST_2_U_INT_16_OR_INT_16_ARRAY
        "Wildcard" // PVR_LIST_3_WILDCARD
      };
  }


  /// <summary> This class contains strings that represent DICOM value representations and are used by Diagnostics.
  /// </summary>
  public sealed class DicomValueRepresentationStrings
  {
    /// <summary> static array containing VR interface name strings.</summary>
    static public readonly string[] dicomVRStrings = 
      {
        "AE",// DVR_0_AE, // Application Entity
        "AS",// DVR_1_AS, // Age String
        "AT",// DVR_2_AT, // Attribute Tag
        "CS",// DVR_3_CS, // Control String
        "DA",// DVR_4_DA, // Date
        "DS",// DVR_5_DS, // Decimal String
        "DT",// DVR_6_DT, // Date Time
        "FL",// DVR_7_FL, // Floating point (single precision)
        "FD",// DVR_8_FD, // Floating point (double precision)
        "IS",// DVR_9_IS, // Integer String (signed)
        "LO",// DVR_10_LO, // Long String (max 64)
        "LT",// DVR_11_LT, // Long Text (max 10240)
        "OB",// DVR_12_OB, // Other Byte
        "OW",// DVR_13_OW, // Other Word
        "PN",// DVR_14_PN, // Person Name
        "SH",// DVR_15_SH, // Short String (max 16)
        "SL",// DVR_16_SL, // Signed Long
        "SQ",// DVR_17_SQ, // Sequence
        "SS",// DVR_18_SS, // Signed Short
        "ST",// DVR_19_ST, // Short Text
        "TM",// DVR_20_TM, // Time
        "UI",// DVR_21_UI, // Unique Identifier
        "UL",// DVR_22_UL, // Unsigned Long
        "UN",// DVR_23_UN, // Unknown
        "US",// DVR_24_US, // Unsigned Short
        "UT",// DVR_25_UT, // Unlimited Text
        "OF",// DVR_26_OF // Other Float
       };

    /// <summary> static array containing DICOM VR LIST name strings.</summary>
    static public readonly string[] dicomVRListStrings = 
      {
      "OW;OB", // DVR_LIST_0_OW_OB
      "US;SS", // DVR_LIST_1_US_SS
      "US;SS;OW", // DVR_LIST_2_US_SS_OW
      "*" // DVR_LIST_3_WILDCARD
      };
  }


  /// <summary> This class contains strings that represent mandatoriness values and are used by Diagnostics.
  /// </summary>
  /// <value> Contains the DICOM mandatoriness type names in the following order:
  /// 1, 1C, 2, 2C, 3, 1D(dicomOnly), 2D(dicomOnly)      
  /// </value>
  public sealed class MandatorinessStrings
  {
    /// <summary> static array containing DICOM mandatoriness type name strings.</summary>
    static public readonly string[] dataTypeStrings = { "1", "1C", "2", "2C", "3", "1D", "2D" };  // MANDATORINESS_0_..._6
  }


  /// <summary> This class contains strings containing the common error messages used by Diagnostics.
  /// </summary>
  public sealed class ErrorMessageStrings
  {
    /// <summary> Used in throw IllegalOperationException if Array is already initialized.</summary>
    public const string arrayAlreadyInitialized = "Array is already initialized";
    /// <summary> Used in throw IllegalOperationException if Object is already initialized.</summary>
    public const string objectAlreadyInitialized = "Object is already initialized";

    // Data Access Error Messages
    /// <summary> Used in Data Access: Missing write permissions (read-only repository).</summary>
    public const string missingWritePermissions = "Missing write permissions (read-only repository)";
    /// <summary> Used in throw IllegalOperationException if Array is not yet initialized.</summary>
    public const string arrayNotInitialized = "Array is not yet initialized";
    /// <summary> Used in throw IllegalOperationException if Object is not yet initialized.</summary>
    public const string objectNotInitialized = "Object is not yet initialized";
    /// <summary> Used in throw ArgumentOutOfRangeException if lower index is larger than upper index.</summary>
    public const string lowerIndexLargerThanUpper = "Lower index is larger then upper index";
    /// <summary> Used if Get index not withing range.</summary>
    public const string getIndexNotWithinNrOfElements = "Index not within [0, number of elements - 1]";
    /// <summary> Used if Set index not within range.</summary>
    public const string setIndexNotWithinNrOfElements = "Index not within [0, number of elements]";
    /// <summary> Used if Set capacity not within range.</summary>
    public const string setIndexNotWithinCapacity = "Index not within [0, capacity - 1]";
    /// <summary> Used in DataObjects</summary>
    public const string unEqualCompareTypes = "Unequal compare types";

    /// <summary> Used if type used is not equal to type of data attribute value.</summary>
    public const string unEqualTypes = "The type is not equal to this data attribute value"; 
  }


  /// <summary> This class contains constants used in the data access part.
  /// </summary>
  public sealed class DataAccessConstants
  {
    /// <summary> First time incarnation BAD!!!! File Marker.</summary>
    public const string foreign = "FOREIGN";

    /// <summary> External DataAttributeDefn extension.</summary>
    public const string dataAttributeDefnFileExt = ".dad"; // >M0.9.6
    /// <summary> External DataObjectTypeDefnFile extension.</summary>
    public const string dataObjectTypeDefnFileExt = ".dotd"; // >M0.9.6
  }


  /// <summary> This class contains the default definitions of DICOM representation/VRs of PMS lists.
  ///
  /// DefaultDicomVrForVR_OB_OD is used for DICOM VR OB/OW (0) for GetRepresentationFromDICOM
  /// Direction PVR_2_INT_16_ARRAY/DVR_LIST_1_US_SS for GetRepresentationFromPMS
  /// Direction
  /// </summary>
  public sealed class DefaultDicomVRs
  {
    /// <summary> This is the default vr to convert a OwOb list for.</summary>
    public const int defaultDicomVrForVrOwOb = ValueRepresentation.DVR_OW; // (DICOM VR OW) OW=13
    /// <summary> This is the default vr to convert a UsSs list for.</summary>
    public const int defaultDicomVrForVrUsSs = ValueRepresentation.DVR_US; //(DICOM VR US)  US=24
    /// <summary> This is the default vr to convert a UsSsOw list for.</summary>
    public const int defaultDicomVrForVrUsSsOw = ValueRepresentation.DVR_US; //(DICOM VR US)	US=24
    /// <summary> This is the default vr to convert a Wildcard list for.</summary>
    public const int defaultDicomVrForVrWildcard = ValueRepresentation.DVR_US; //(DICOM VR US)	US=24
  }


  /// <summary> This class contains the default definitions of PMS representation of PMS lists. 
  /// The DefaultPMSRouter consists of default conversion only from PMS list representation in to PMS representation.
  /// 
  /// DefaultPmsVrForVrInt16OrByteArray is used for PMS VR Int16OrByteArray (0) for GetRepresentationFromDICOM
  /// Direction DVR_OW (OW)/PVR_1_US_INT_16 for GetRepresentationFromPMS
  /// Direction
  /// </summary>
  public sealed class DefaultPMSVRs
  {
    /// <summary> This is the default vr to convert a Int16OrByteArray list for.</summary>
    public const int defaultPMSVrForVrInt16OrByteArray = ValueRepresentation.PVR_2_INT_16_ARRAY;// (PMS VR Int16Array) Int_16_Array=2
    /// <summary> This is the default vr to convert a UInt16OrInt16 list for.</summary>
    public const int defaultPMSVrForVrUInt16OrInt16 = ValueRepresentation.PVR_3_U_INT_16;// (PMS VR UInt16) U_Int_16=3
    /// <summary> This is the default vr to convert a UInt16OrInt16Array list for.</summary>
    public const int defaultPMSVrForVrUInt16OrInt16Array = ValueRepresentation.PVR_4_U_INT_16_ARRAY;// (PMS VR UInt16Array) U_Int_16_Array=4
    /// <summary> This is the default vr to convert a Wildcard list for.</summary>
    public const int defaultPMSVrForVrWildcard = ValueRepresentation.PVR_3_U_INT_16;// (PMS VR UInt16) U_Int_16=3
  }


  /// <summary> This class represents a DICOM tag as an integer (value as definition value i.e. 4915072).
  /// It has methods to  convert a tag (alteady as a unsigned int) to a string, any from a tag divided as group & 
  /// element to a strin, to a string with or without brackets with the use of 0x prefix.
  /// </summary>
  /// <overloads>Methods to handle the DICOM tags.</overloads>
  public sealed class Tag
  {
    #region Constants section

    private const char OpenParen = '(';
    private const char CloseParen = ')';
    private const char Comma = ',';
    private const string Prefix0x = "0x";
    private const string PrefixSpace0x = " 0x";

    private const string HexNullTemplate = "0x0000"; // Template used as basis for the buffer

    private const string Digits8NullTemplate = "00000000"; // Template used as basis for the buffer
    #endregion

    private uint tag;
    private uint group;
    private uint element;

    #region Static section

    /// <summary>
    /// One buffer is shared by every Tag formatting call on every thread. Any code that calls
    /// ConvertToHexString or reads this buffer must hold lock(hexStringBuffer) for the whole
    /// fill-and-read sequence, or another thread can overwrite the digits in between.
    /// </summary>
    private static readonly System.Text.StringBuilder hexStringBuffer = new System.Text.StringBuilder();

    /// <summary>This method converts a tag into a string.</summary>
    /// <param name="tag">The tag that will be converted.</param>
    /// <returns>Returns a string. (4915072 returns (0x004b,0x0000)).</returns>
    public static string ToString(uint tag)
    {
      System.Text.StringBuilder returnStr = new System.Text.StringBuilder(16);
      returnStr.Append(OpenParen);
      returnStr.Append(Prefix0x);

      // Updstr Begin >M0.9.6
      lock (hexStringBuffer) {
      ConvertToHexString(tag, false);
      // The first four buffer characters are the group digits.
      for (int i = 0; i < 4; i++)
      {
        returnStr.Append(hexStringBuffer[i]);
      }
      returnStr.Append(Comma);
      returnStr.Append(Prefix0x);

      // The last four buffer characters are the element digits.
      for (int i = 4; i < 8; i++)
      {
        returnStr.Append(hexStringBuffer[i]);
      }
    }
      // Updstr End >M0.9.6

      returnStr.Append(CloseParen);
      return returnStr.ToString();
    }

    /// <summary> This method makes the conversion from a group and an element to a string.
    /// </summary>
    /// <param name="group">The group of a tag to convert to string.</param>
    /// <param name="element">The element of a tag to convert to string.</param>
    /// <returns>Returns all the group and the element in a single string. (e.g. "(0x0004,0x0010)").</returns>
    public static string ToString(uint group, uint element)
    {
      // The group fills the high 16 bits and the element the low 16. Example: group 0x0004,
      // element 0x0010 gives tag 0x00040010, printed "(0x0004,0x0010)".
      return ToString((group << 16 & 0xFFFF0000) + (element & 0x0000FFFF));
    }

    /// <summary> This method makes the conversion from a group and an element (without brackets) to a tag number.
    /// </summary>
    /// <param name="group">The group of a tag to convert to string.</param>
    /// <param name="element">The element of a tag to convert to string.</param>
    /// <returns>Returns the tag from the group and the element (e.g. 0x0004, 0x0010 is 0x00040010).
    /// </returns>
    public static uint GetTag(uint group, uint element)
    {
      // Bits above 16 in either argument are dropped, so the two halves never overlap and + acts
      // like OR. Example: element 0x12345 keeps only 0x2345.
      return ((group << 16) & 0xFFFF0000) + (element & 0x0000FFFF);
    }

    /// <summary> This method is used to obtain the group of the tag.
    /// </summary>
    /// <param name="tag">The tag, of type uint, containing the group number.</param>
    /// <returns>Returns the group of the provided tag. </returns>
    public static uint GetGroup(uint tag)
    {
      // Example: 0x00040010 gives group 0x0004.
      return (tag >> 16) & 0x0000FFFF;
    }

    /// <summary> This method is used to obtain the element of the tag.
    /// </summary> 
    /// <param name="tag">The tag, of type uint, containing the element number.</param>
    /// <returns>Returns the element of the provided tag.</returns>
    public static uint GetElement(uint tag)
    {
      // Example: 0x00040010 gives element 0x0010.
      return tag & 0x0000FFFF;
    }

    /// <summary> This method is used to obtain the group of the tag. The parameters give the possibility to show the brackets of the elementCode /
    /// and the 0x prefix.
    /// </summary> 
    /// <param name="tag">The tag, of type uint, containing the group number.</param>
    /// <param name="useBrackets">If true, shows the brackets on the group of the tag. Otherwise it doesn't.</param>
    /// <param name="use0x">If true, shows the "0x" prefix of the group number. Otherwise it doesn't.</param>
    /// <returns>Returns the group of the provided tag (removed its two LSBs). </returns>
    public static string GetGroup(uint tag, bool useBrackets, bool use0x)
    {
      char[] word = new char[4];

      System.Text.StringBuilder returnStr = new System.Text.StringBuilder();
      if (useBrackets)
      {
        returnStr.Append(OpenParen);
      }

      if (use0x)
      {
        returnStr.Append(Prefix0x);
      }

      // Updstr Begin >M0.9.6
      lock (hexStringBuffer) {
      // Copies the group digits. Example: tag 0x00040010 with brackets and 0x gives "(0x0004)".
      int j, i;
      ConvertToHexString(tag, false);
      for (i = 0, j = 0; i < 4; i++, j++)
      {
        word[j] = hexStringBuffer[i];
      }
      returnStr.Append(word);
    }
      // Updstr End>M0.9.6

      if (useBrackets)
      {
        returnStr.Append(CloseParen);
      }
      return returnStr.ToString();
    }

    /// <summary> This method is used to obtain the element of the tag. The parameters give the possibility to show the brackets of the elementCode /
    /// and the 0x prefix.
    /// </summary>
    /// <param name="tag">The tag, of type uint, containing the element number.</param>
    /// <param name="useBrackets">If true, shows the brackets on the element of the tag. Otherwise it doesn't.</param>
    /// <param name="use0x">If true, shows the "0x" prefix of the element number. Otherwise it doesn't.</param>
    /// <returns>Returns the element of the provided tag (removed its two MSBs).</returns>
    public static string GetElement(uint tag, bool useBrackets, bool use0x)
    {
      char[] word = new char[4];

      System.Text.StringBuilder returnStr = new System.Text.StringBuilder(16);
      if (useBrackets)
      {
        returnStr.Append(OpenParen);
      }

      if (use0x)
      {
        returnStr.Append(Prefix0x);
      }

      // Updstr Begin >M0.9.6
      lock (hexStringBuffer) {
      int j, i;
      ConvertToHexString(tag, false);
      // Copies the element digits. Example: tag 0x00040010 without brackets or 0x gives "0010".
      for (i = 4, j = 0; i < 8; i++, j++)
      {
        word[j] = hexStringBuffer[i];
      }
      returnStr.Append(word);
    }
      // Updstr End>M0.9.6

      if (useBrackets)
      {
        returnStr.Append(CloseParen);
      }
      return returnStr.ToString();
    }

    /// <summary> This method returns a string representation of the tag.
    /// The parameters give the possibility to show the brackets and the 0x prefix.
    /// </summary>
    /// <param name="tag">The tag, of type uint, to convert to string.</param>
    /// <param name="useBrackets">If true, shows the brackets on the tag. Otherwise it doesn't.</param>
    /// <param name="use0x">If true, shows the "0x" prefix. Otherwise it doesn't.</param>
    /// <param name="use0nFirstOnly">If false, includes the ',' between the hex-codes of group and element. If true, omits the ','.</param>
    /// <returns>Returns a custom string of the provided tag. If(use0nFirstOnly=false) it returns e.g.: "(0x0001,0x000f)",
    /// otherwise it returns  e.g.: "00010010".</returns>
    public static string ToString(uint tag, bool useBrackets, bool use0x, bool use0nFirstOnly)
    {
      char[] word = new char[4];

      System.Text.StringBuilder returnStr = new System.Text.StringBuilder(16);
      if (useBrackets)
      {
        returnStr.Append(OpenParen);
      }

      if (use0x)
      {
        returnStr.Append(Prefix0x);
      }

      // Updstr Begin >M0.9.6
      lock (hexStringBuffer) {
      int i, j;
      ConvertToHexString(tag, false);

      for (i = 0, j = 0; i < 4; i++, j++)
      {
        word[j] = hexStringBuffer[i];
      }
      returnStr.Append(word);
      // With use0x the separator is " 0x" (a space and no comma); without it, it is a comma.
      // Example for tag 0x0001000F: (true, true, false) gives "(0x0001 0x000f)", (true, false,
      // false) gives "(0001,000f)", and (false, true, true) gives "0x0001000f".
      if (!use0nFirstOnly)
      {
        if (use0x)
        {
          returnStr.Append(PrefixSpace0x);
        }
        else
        {
          returnStr.Append(Comma);
        }
      }

      for (i = 4, j = 0; i < 8; i++, j++)
      {
        word[j] = hexStringBuffer[i];

      }
      returnStr.Append(word);
    }
      // Updstr End>M0.9.6

      if (useBrackets)
      {
        returnStr.Append(CloseParen);
      }
      return returnStr.ToString();
    }

    /// <summary> Method to compare tags.
    /// </summary>
    /// <param name="tag1">.</param>
    /// <param name="tag2">.</param>
    /// <returns>.</returns>
    public static Interfaces.DataAccess.DataObject.CompareResult Compare(uint tag1, uint tag2)
    {
      // A plain unsigned comparison. Because the group occupies the high bits, this orders by
      // group first and then by element. Example: (0x0008,0xFFFF) is smaller than (0x0010,0x0000).
      if (tag1 > tag2)
      {
        return Interfaces.DataAccess.DataObject.CompareResult.IsLargerThan;
      }
      else if (tag1 < tag2)
      {
        return Interfaces.DataAccess.DataObject.CompareResult.IsSmallerThan;
      }
      else
      {
        return Interfaces.DataAccess.DataObject.CompareResult.IsEqualTo;
      }
    }

    /// <summary> Convert a digit and a radix to a character.</summary>
    /// <param name="digit">Digit.</param>
    /// <param name="radix">Radix.</param>
    /// <returns>Character of prescribed radix.
    /// @impl_notes:
    ///
    /// <b>Inspired by java.lang.Character</b>
    /// This method converts the digit argument into the character that represents it in the specified radix.
    /// @impl_item
    /// If the radix is less than 10 or greater than 16, or the digit argument is not a valid digit in the specified
    /// radix, the null character (0x0000) will be returned. The decimal value of the character returned will be determined as follows:
    /// @impl_item
    /// if digit is in the range <0 .. 9>, then the converted char is ('0' + digit)
    /// @impl_item
    /// and for radix = 16, if digit is in the range <10 .. 15>, then the converted char is ('a' + digit - 10).
    /// @exceptions:
    /// @except ArgumentOutOfRangeException if radix is not 10 or 16.
    /// @except ArgumentOutOfRangeException if digit is wrong: not 0<=digit<radix.
    /// @impl_exceptions:
    /// @impl_except ArgumentException if the digit is not a valid digit in the given radix.
    /// @impl_except ArgumentException if the radix is illegal.
    /// </returns>
    public static char CharacterForDigit(int digit, int radix)
    {
      // The digit is checked before the radix, so a radix of zero or below reports "digit out of
      // range" instead of "illegal radix".
      if ((digit < 0) || (digit >= radix))
      {
        throw new ArgumentOutOfRangeException("CharacterForDigit: digit out of range");
      }

      // For radix 10, digit is already below 10, so only radix 16 reaches the letter branch.
      // Letters are lowercase: 11 gives 'b'.
      switch (radix)
      {
        case 10:
        case 16:
          if (digit < 10)
          {
            return (char)(digit + '0');
          }
          else
          {
            return (char)((digit - 10) + 'a');
          }
        default:
          throw new ArgumentOutOfRangeException("CharacterForDigit: illegal radix");
      }
    }

    /// <summary> Convert a digit and a radix to a character.</summary>
    /// <param name="digit">Digit.</param>
    /// <param name="radix">Radix.</param>
    /// <returns>Character of prescribed radix.
    /// @impl_notes:
    ///
    /// <b>Inspired by java.lang.Character</b>
    /// @exceptions:
    /// @except ArgumentOutOfRangeException if radix is not 10 or 16.
    /// @except ArgumentOutOfRangeException if digit is wrong: not 0<=digit<radix.
    /// @impl_exceptions:
    /// @impl_except ArgumentException if the digit is not a valid digit in the given radix.
    /// @impl_except ArgumentException if the radix is illegal.
    /// </returns>
    public static char CharacterForDigit(uint digit, uint radix)
    {
      // A uint above int.MaxValue turns negative in the cast and is then rejected as out of range.
      return CharacterForDigit((int)digit, (int)radix);
    }

    // Updstr Begin >M0.9.6
    private static void ConvertToHexString(uint uintValue, bool apply0x)
    {
      // Callers must already hold lock(hexStringBuffer). Resetting the length reuses the shared
      // buffer instead of allocating, so the previous caller's digits are discarded here.
      hexStringBuffer.Length = 0;

      // Updstr Begin >M0.9.6
      int indexOffs;
      if (apply0x)
      {
        hexStringBuffer.Append(Tag.HexNullTemplate);
        indexOffs = 2;
      }
      else
      {
        // With apply0x false the result is always exactly eight lowercase hex digits, zero padded.
        // Indexes 0..3 hold the group and 4..7 the element, which is what the callers slice on.
        // Example: 0x0004001F gives "0004001f".
        hexStringBuffer.Append(Tag.Digits8NullTemplate);
        indexOffs = 0;
      }
      // Updstr End >M0.9.6

      int workIndex = hexStringBuffer.Length - 1;
      // The do-while runs at least once, so 0 still writes one '0' over the template. The loop
      // stops once the remaining value is zero and leaves the template zeros as leading padding. A
      // uint has at most eight nibbles, so the eight-digit template is filled from the right in at
      // most eight passes.
      do
      {
        // The int cast can give a negative number when the top bit is set, but masking with 0xF
        // still yields 0..15. The shift below acts on the uint, so it is logical and the loop
        // ends.
        char hexChar = CharacterForDigit(((int)uintValue) & 0xF, 16);
        // Updstr Begin >M0.9.6
        if (workIndex >= indexOffs)
        {
          // Digits are produced least significant first, so they are written from the right end
          // toward the left.
          hexStringBuffer[workIndex] = hexChar; // Overwrite zero
          workIndex--;
        }
        else
        {
          hexStringBuffer.Insert(indexOffs, hexChar); // Grow
        }
        // Updstr End >M0.9.6

        uintValue >>= 4;
      } while (uintValue != 0);
    }

    #endregion

    /// <summary> Constructor.
    ///
    /// </summary>
    public Tag()
    {
      // The default instance is tag 0, printed "(0x0000,0x0000)".
      tag = 0;
      group = 0;
      element = 0;
    }

    /// <summary> Constructor which takes the tag.
    ///
    /// </summary>
    /// <param name="theTag">.</param>
    public Tag(uint theTag)
    {
      SetTag(theTag);
    }

    /// <summary> Constructor which takes the group and the element.
    ///
    /// </summary>
    /// <param name="theGroup">.</param>
    /// <param name="theElement">.</param>
    public Tag(uint theGroup, uint theElement)
    {
      SetGroupElement(theGroup, theElement);
    }

    /// <summary> Method to set the tag.
    ///
    /// </summary>
    public void SetTag(uint theTag)
    {
      tag = theTag;
      // Keeps the fields consistent with the static GetGroup and GetElement for the same tag.
      group = (tag >> 16) & 0x0000FFFF;
      element = tag & 0x0000FFFF;
    }

    /// <summary> Method to set the group and the element.
    ///
    /// </summary>
    /// <param name="theGroup">.</param>
    /// <param name="theElement">.</param>
    public void SetGroupElement(uint theGroup, uint theElement)
    {
      // The group and element are stored as passed, while the tag keeps only 16 bits of each. For
      // inputs above 0xFFFF, GetGroup() and GetElement() can differ from the halves of GetTag().
      group = theGroup;
      element = theElement;
      tag = GetTag(group, element);
    }

    /// <summary> Method to get the tag.
    ///
    /// </summary>
    /// <returns>.</returns>
    public uint GetTag()
    {
      return tag;
    }

    /// <summary> Method to get the group.
    ///
    /// </summary>
    /// <returns>.</returns>
    public uint GetGroup()
    {
      return group;
    }

    /// <summary> Method to get the element.
    ///
    /// </summary>
    /// <returns>.</returns>
    public uint GetElement()
    {
      return element;
    }

    /// <summary> Convert the tag into a string of the from: <pre>
    /// (0x1234,0x5678)
    /// </pre>
    /// </summary>
    /// <returns>The tag as a string.</returns>
    public override string ToString()
    {
      // Formatting masks group and element again, so the output matches the stored tag even when
      // the fields hold wider values.
      return ToString(group, element);
    }
  }

  /// <summary> This class contains methods for check Value Representation information.
  /// </summary>
  public static class VRStringUtil
  {
    /// <summary>
    /// These bounds are taken once, at type initialization, from the string tables. The tables are
    /// indexed by VR code, so their entry order defines both the code-to-name mapping and the valid
    /// ranges.
    /// </summary>
    private static readonly int dicomVRListStringsLength = DicomValueRepresentationStrings.dicomVRListStrings.Length;
    /// <summary>
    /// Exclusive upper bound: one past the last list code. The four list strings give list codes
    /// DVR_LIST..DVR_LIST+3.
    /// </summary>
    private static readonly int dicomVRListStringsLast = Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST + dicomVRListStringsLength;

    private static readonly int dicomVRStringsLength = DicomValueRepresentationStrings.dicomVRStrings.Length;

    private static readonly int pmsVRInterfaceStringsLength = PMSValueRepresentationStrings.pmsVRInterfaceStrings.Length;

    private static readonly int pmsVRListStringsLength = PMSValueRepresentationStrings.pmsVRListStrings.Length;
    private static readonly int pmsVRListStringsLast = Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST + pmsVRListStringsLength;

    /// <summary> Check if Dicom VR is valid or not.
    /// </summary>
    /// <param name="dicomVR">Dicom VR.</param>
    /// <param name="fromDefinition">From definition file.</param>
    /// <returns>true if Dicom VR is valid.</returns>
    public static bool IsValidDicomVr(int dicomVR, bool fromDefinition)
    {
      return IsValidDicomVr(dicomVR, fromDefinition, true);
    }

    /// <summary> Check if Pms VR is valid or not.
    /// </summary>
    /// <param name="pmsVR">Pms VR.</param>
    /// <param name="fromDefinition">From definition file.</param>
    /// <returns>true if Pms VR is valid.</returns>
    public static bool IsValidPmsvR(int pmsVR, bool fromDefinition)
    {
      // Plain PMS codes are the indexes of pmsVRInterfaceStrings. Its 23 entries make 0..22 valid.
      if ((pmsVR >= 0) && (pmsVR < pmsVRInterfaceStringsLength))
      {
        return true;
      }

      // The two-argument overload always accepts NOT_SET, the same as passing notSetIsValid = true
      // to the three-argument overload.
      if (pmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET)
      {
        return true;
      }

      // List codes are accepted only for definition data. A concrete value must carry a single VR.
      if (fromDefinition && (pmsVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST) && (pmsVR < pmsVRListStringsLast))
      {
        return true;
      }

      return false;
    }

    /// <summary> Check if Dicom VR is valid or not.
    /// </summary>
    /// <param name="dicomVR">Dicom VR.</param>
    /// <param name="fromDefinition">From definition file.</param>
    /// <param name="notSetIsValid">Consider notset as an valid representation?</param>
    /// <returns>true if Dicom VR is valid.</returns>
    public static bool IsValidDicomVr(int dicomVR, bool fromDefinition, bool notSetIsValid)
    {
      // Plain DICOM codes are the indexes of dicomVRStrings. Its 27 entries make 0..26 valid.
      if ((dicomVR >= 0) && (dicomVR < dicomVRStringsLength))
      {
        return true;
      }

      // NOT_SET is not in the plain range, so it is handled here and the caller's flag decides the
      // result.
      if (dicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET)
      {
        return notSetIsValid;
      }

      if (fromDefinition && (dicomVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST) && (dicomVR < dicomVRListStringsLast))
      {
        return true;
      }

      return false;
    }

    /// <summary> Check if Pms VR is valid or not.
    /// </summary>
    /// <param name="pmsVR">Pms VR.</param>
    /// <param name="fromDefinition">From definition file.</param>
    /// <param name="notSetIsValid">Consider notset as an valid representation?</param>
    /// <returns>true if Pms VR is valid.</returns>
    public static bool IsValidPmsvR(int pmsVR, bool fromDefinition, bool notSetIsValid)
    {
      if ((pmsVR >= 0) && (pmsVR < pmsVRInterfaceStringsLength))
      {
        return true;
      }

      if (pmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET)
      {
        return notSetIsValid;
      }

      if (fromDefinition && (pmsVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST) && (pmsVR < pmsVRListStringsLast))
      {
        return true;
      }

      return false;
    }

    /// <summary> Get default dicom vr when vr's defined as list of.
    /// </summary>
    /// <param name="dicomVR">dicom vr.</param>
    /// <returns>default vr.</returns>
    public static int GetDefaultDicomVrFromVrList(int dicomVR)
    {
      int defaultDicomVr;
      if (!VRStringUtil.IsDicomVrList(dicomVR))
      {
        // Non-list codes are rejected before the switch, so plain VRs are never mapped to a
        // default here.
        throw new Public.Exceptions.FailException("Given DICOM VR is not a list-of VR!");
      }

      switch (dicomVR)
      {
        case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_OW_OB:
          defaultDicomVr = Base.Foundation.ToolKit.DataAccess.DefaultDicomVRs.defaultDicomVrForVrOwOb;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_US_SS:
          defaultDicomVr = Base.Foundation.ToolKit.DataAccess.DefaultDicomVRs.defaultDicomVrForVrUsSs;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_US_SS_OW:
          defaultDicomVr = Base.Foundation.ToolKit.DataAccess.DefaultDicomVRs.defaultDicomVrForVrUsSsOw;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_WILDCARD:
          defaultDicomVr = Base.Foundation.ToolKit.DataAccess.DefaultDicomVRs.defaultDicomVrForVrWildcard;
          break;
        // IsDicomVrList accepts every index of dicomVRListStrings. If an entry is added to that
        // array, a matching case must be added here too, or this default throws for a code the
        // guard let through.
        default:
          throw new Public.Exceptions.FailException("Unknown DICOM list-of VR!");
      }

      return defaultDicomVr;
    }

    /// <summary> Get default pms vr when vr's defined as list of.
    /// </summary>
    /// <param name="pmsVR">pms vr.</param>
    /// <returns>default vr.</returns>
    /// <overloads>
    /// This method takes PMS VR list as parametr and returns default VR
    /// </overloads>
    public static int GetDefaultPmsVrFromVrList(int pmsVR)
    {
      int defaultPmsVr;
      if (!VRStringUtil.IsPmsVrList(pmsVR))
      {
        // Non-list codes are rejected here as well, so only list codes reach the switch.
        throw new Public.Exceptions.FailException("Given PMS VR is not a list-of VR!");
      }

      switch (pmsVR)
      {
        case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_INT_16_OR_BYTE_ARRAY:
          defaultPmsVr = Base.Foundation.ToolKit.DataAccess.DefaultPMSVRs.defaultPMSVrForVrInt16OrByteArray;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16:
          defaultPmsVr = Base.Foundation.ToolKit.DataAccess.DefaultPMSVRs.defaultPMSVrForVrUInt16OrInt16;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16_ARRAY:
          defaultPmsVr = Base.Foundation.ToolKit.DataAccess.DefaultPMSVRs.defaultPMSVrForVrUInt16OrInt16Array;
          break;
        case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_WILDCARD:
          defaultPmsVr = Base.Foundation.ToolKit.DataAccess.DefaultPMSVRs.defaultPMSVrForVrWildcard;
          break;
        // The same coupling applies to pmsVRListStrings: every list code accepted by IsPmsVrList
        // needs a case here.
        default:
          throw new Public.Exceptions.FailException("Unknown PMS list-of VR!");
      }
      return defaultPmsVr;
    }

    /// <summary> Find out whether the DICOM VR is a list-of VR.
    /// </summary>
    /// <param name="dicomVR">dicom list-of vr.</param>
    /// <returns>true if vr is a list-of VR.
    /// @impl_notes:
    /// @impl_item
    /// check if dicomVR is from list-of area.
    ///</returns>
    public static bool IsDicomVrList(int dicomVR)
    {
      // Upper bound is exclusive, matching dicomVRListStringsLast.
      return (dicomVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST) && (dicomVR < dicomVRListStringsLast);
    }

    /// <summary> Find out whether the PMS VR is a list-of VR.
    /// </summary>
    /// <param name="pmsVR">pms list-of vr.</param>
    /// <returns>true if vr is a list-of VR.
    /// @impl_notes:
    /// @impl_item
    /// check if pmsVR is from list-of area.
    ///</returns>
    public static bool IsPmsVrList(int pmsVR)
    {
      return (pmsVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST) && (pmsVR < pmsVRListStringsLast);
    }

    /// <summary> Check the VR's against the dictionary.
    /// </summary>
    /// <param name="tag">tag.</param>
    /// <param name="pmsVR">pmsVR.</param>
    /// <param name="dicomVR">dicomVR.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <returns>true if VRs are valid.
    /// @note:
    /// This method is not used within Base framework.
    ///</returns>
    public static bool CheckVR(uint tag, int pmsVR, int dicomVR, Interfaces.DataAccess.InformationModels.IDataDictionary dictionary)
    {
      Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels.IDataAttributeDefinition attrDefinition = Dictionary.Dictionary.SearchAttributeDefinition(tag, dictionary);
      // A tag with no definition in the dictionary always passes.
      if (attrDefinition != null)
      {
        if (ConflictingPmsVR(pmsVR, attrDefinition.Representation))
        {
          return false;
        }
        if (ConflictingDicomVR(dicomVR, attrDefinition.DICOMRepresentation))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary> Find out whether the DICOM VR conflicts with a DICOM VR defined in a dictionary.
    /// </summary>
    /// <param name="actualDicomVR">dicom representation to check.</param>
    /// <param name="definitionDicomVR">to check against.</param>
    /// <returns>true if representations are conflicting.
    /// @impl_notes:
    /// @impl_item
    /// check if the representations are the same or one is notset,
    /// @impl_item
    /// depending of definition representation check if values are accepted.
    ///</returns>
    public static bool ConflictingDicomVR(int actualDicomVR, int definitionDicomVR)
    {
      bool noConfictingWithDefinition;
      // Here true means "no conflict". The result is negated on return, so the method returns true
      // only for a real conflict. Equal codes, NOT_SET on either side, or a wildcard definition
      // never conflict.
      if ((actualDicomVR == definitionDicomVR) || (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET) ||
           (definitionDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET) ||
           (definitionDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_WILDCARD))
      {
        noConfictingWithDefinition = true;
      }
      else
      {
        switch (definitionDicomVR)
        {
          // A list definition accepts any of its member VRs. Example: with definition
          // DVR_LIST_US_SS, an actual DVR_SS is not a conflict and an actual DVR_OW is.
          case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_OW_OB:
            noConfictingWithDefinition = (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_OW) ||
                             (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_OB);
            break;
          case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_US_SS:
            noConfictingWithDefinition = (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_US) ||
                             (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_SS);
            break;
          case Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST_US_SS_OW:
            noConfictingWithDefinition = (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_US) ||
                             (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_SS) ||
                             (actualDicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_OW);
            break;
          // Any other mismatch conflicts, including an actual list code checked against a plain
          // definition code.
          default:
            noConfictingWithDefinition = false;
            break;
        }
      }
      return !noConfictingWithDefinition;
    }

    /// <summary> Find out whether the PMS VR conflicts with a PMS VR defined in a dictionary.
    /// </summary>
    /// <param name="actualPmsVR">pms representation to check.</param>
    /// <param name="definitionPmsVR">to check against.</param>
    /// <returns>true if representations are conflicting.
    /// @impl_notes:
    /// @impl_item
    /// check if the representations are the same or one is notset,
    /// @impl_item
    /// depending of definition representation check if values are accepted.
    ///</returns>
    public static bool ConflictingPmsVR(int actualPmsVR, int definitionPmsVR)
    {
      bool noConfictingWithDefinition;
      // Same rule as ConflictingDicomVR: equal, NOT_SET on either side, or a wildcard definition
      // means no conflict, and the return value is negated.
      if ((actualPmsVR == definitionPmsVR) || (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET) ||
           (definitionPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET) ||
           (definitionPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_WILDCARD))
      {
        noConfictingWithDefinition = true;
      }
      else
      {
        switch (definitionPmsVR)
        {
          // Example: with definition PVR_LIST_INT_16_OR_BYTE_ARRAY, an actual Int16Array or
          // ByteArray is accepted and anything else conflicts.
          case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_INT_16_OR_BYTE_ARRAY:
            noConfictingWithDefinition = (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_2_INT_16_ARRAY) ||
                             (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_0_BYTE_ARRAY);
            break;
          case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16:
            noConfictingWithDefinition = (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_3_U_INT_16) ||
                             (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_1_INT_16);
            break;
          case Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST_U_INT_16_OR_INT_16_ARRAY:
            noConfictingWithDefinition = (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_4_U_INT_16_ARRAY) ||
                             (actualPmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_2_INT_16_ARRAY);
            break;
          default:
            noConfictingWithDefinition = false;
            break;
        }
      }
      return !noConfictingWithDefinition;
    }

    /// <summary> Comparative String containing all valid DICOM representations. Including the __NOTSET__ flag.
    /// </summary>
    public static string DicomVrString(int dicomVR)
    {
      // The plain DICOM string uses the "VR_" prefix. PMS strings have no prefix option.
      return DicomVrString(dicomVR, false, true);
    }

    /// <summary> Comparative String containing all valid PMS representations. Including the __NOTSET__ flag.
    /// </summary>
    public static string PmsVrString(int pmsVR)
    {
      return PmsVrString(pmsVR, false);
    }

    /// <summary> Comparative String containing all valid DICOM representations. Including the __NOTSET__ flag.
    /// </summary>
    public static string DicomVrDefinitionString(int dicomVR)
    {
      return DicomVrString(dicomVR, true, true);
    }

    /// <summary> Comparative String containing all valid PMS representations. Including the __NOTSET__ flag.
    /// </summary>
    public static string PmsVrDefinitionString(int pmsVR)
    {
      return PmsVrString(pmsVR, true);
    }

    /// <summary> Find out whether the DICOM VR is valid.
    /// </summary>
    /// <param name="dicomVR">dicom representation to check.</param>
    /// <param name="fromDefinition">checks by definition.</param>
    /// <param name="addPrefixVR">.</param>
    /// <returns>string match the representation to check.
    /// @impl_notes:
    /// @impl_item
    /// check vr's from the right areas depending from where the vr is.
    ///</returns>
    public static string DicomVrString(int dicomVR, bool fromDefinition, bool addPrefixVR)
    {
      // Plain codes map straight to the table entry. Example: the code at index 24 gives "US", or
      // "VR_US" with the prefix.
      if ((dicomVR >= 0) && (dicomVR < dicomVRStringsLength))
      {
        if (addPrefixVR)
        {
          return "VR_" + DicomValueRepresentationStrings.dicomVRStrings[dicomVR];
        }
        else
        {
          return DicomValueRepresentationStrings.dicomVRStrings[dicomVR];
        }
      }

      // NOT_SET never gets the "VR_" prefix.
      if (dicomVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET)
      {
        return "<dicomVR not set>";
      }

      // This bound equals dicomVRListStringsLast. The subtraction below turns the code into a 0..3
      // index into dicomVRListStrings.
      if ((dicomVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST) && (dicomVR < (Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST + dicomVRListStringsLength)))
      {
        string tmpStr = DicomValueRepresentationStrings.dicomVRListStrings[dicomVR - Interfaces.DataAccess.DataObject.ValueRepresentation.DVR_LIST];
        if (addPrefixVR)
        {
          tmpStr = "VR_" + tmpStr;
        }
        if (fromDefinition)
        {
          return tmpStr;
        }
        else
        {
          // List codes are named but marked illegal outside definition context, matching
          // IsValidDicomVr with fromDefinition false.
          return "<Illegal VR-list for non-def: " + tmpStr + ">";
        }
      }

      // Unknown codes produce text rather than an exception, so this method can be used in
      // diagnostics for any int.
      return "<Illegal dicomVR " + dicomVR + ">";
    }

    /// <summary> Find out whether the PMS VR is valid.
    /// </summary>
    /// <param name="pmsVR">pms representation to check.</param>
    /// <param name="fromDefinition">checks by definition.</param>
    /// <returns>string match the representation to check.
    /// @impl_notes:
    /// @impl_item
    /// check vr's from the right areas depending from where the vr is.
    ///</returns>
    public static string PmsVrString(int pmsVR, bool fromDefinition)
    {
      if ((pmsVR >= 0) && (pmsVR < pmsVRInterfaceStringsLength))
      {
        return PMSValueRepresentationStrings.pmsVRInterfaceStrings[pmsVR];
      }

      if (pmsVR == Interfaces.DataAccess.DataObject.ValueRepresentation.NOT_SET)
      {
        return "<pmsVR not set>";
      }

      if ((pmsVR >= Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST) && (pmsVR < pmsVRListStringsLast))
      {
        // pmsVR - PVR_LIST is 0..3 here, which is a valid index into pmsVRListStrings.
        string tmpStr = PMSValueRepresentationStrings.pmsVRListStrings[pmsVR - Interfaces.DataAccess.DataObject.ValueRepresentation.PVR_LIST];
        if (fromDefinition)
        {
          return tmpStr;
        }
        else
        {
          return "<Illegal pmsVR-list for non-def: " + tmpStr + ">";
        }
      }

      // Unknown PMS codes also produce text rather than an exception.
      return "<Illegal pmsVR " + pmsVR + ">";
    }
  }
}
