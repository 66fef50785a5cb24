/*
 * Gives process-wide access to a set of data dictionaries and to lookups over them. Each named
 * dictionary is loaded lazily on first read and then held in a static field guarded by one
 * type-wide lock. Some are loaded from a broker's cached IGetDataDictionary instance, others from
 * an .apf index file through a shared factory. Combined views are built fresh on every read: a
 * broker-created multi dictionary is given a primary, and secondaries are added in a fixed order.
 * Lookup helpers walk object-type super chains, resolve attributes by tag or by column name, and
 * keep small per-dictionary name maps so repeated name lookups skip a rescan of all attribute
 * definitions. OnCleanupCache drops every loaded dictionary and both name maps together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary
{
  /// <summary>
  /// Summary description for Dictionary.
  /// </summary>
  public static class Dictionary
  {
    /// <summary>
    /// The data dictionary factory.
    /// </summary>
    private static Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IPkgDataDictionaryFactory dataDictionaryFactory = null;

    /// <summary>
    /// Each field holds one loaded dictionary, and null means not loaded yet. The matching property
    /// below fills its field on the next read, and OnCleanupCache sets them all back to null.
    /// </summary>
    private static IDataDictionary piimDictionary = null;
    private static IDataDictionary dicomDictionary = null;
    private static IDataDictionary configDictionary = null;
    private static IDataDictionary auditDictionary = null;
    private static IDataDictionary userInformationDictionary = null;
    private static IDataDictionary pimDictionary = null;
    private static IDataDictionary fsimDictionary = null;
    private static IDataDictionary apimDictionary = null;
    private static IDataDictionary afimDictionary = null;
    private static IDataDictionary dataHandlingDictionary = null;
    private static IDataDictionary exportDictionary = null;

    /// <summary>
    /// Cache of attribute names per dictionary.
    /// </summary>
    private static Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>> dictionaries =
      new Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>>( 5 );

    /// <summary>
    /// Cache of extended attribute names per dictionary.
    /// </summary>
    private static Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>> extendedDictionaries =
      new Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>>( 5 );

    /// <summary>
    /// Gets the piim dictionary.
    /// </summary>
    public static IDataDictionary PIIMDictionary
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
        Justification = "[V7.35.0][10.24.2019][JDOE] This is the original implementation" )]
      get
      {
        // Double-checked locking. The outer test skips the lock once the field is loaded, and the
        // inner test stops a thread that waited on the lock from loading a second time. The lock
        // object is the Dictionary type itself, shared by every getter here, OnCleanupCache and
        // the column-name lookup, so loads of different dictionaries also wait on each other.
        if ( Dictionary.piimDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.piimDictionary == null )
            {
              // The PIIM dictionary comes from the broker registered as PMS_DICOM, not from a
              // file. The created instance is cast and dereferenced without a null check, so a
              // missing instance ends in an exception and the field stays null for the next
              // attempt.
              IBroker brokerWithPiim = BrokerUtilities.GetBroker( "PMS_DICOM" );
              IGetDataDictionary dataDictionaryGetter =
                (IGetDataDictionary)brokerWithPiim.CreateInstanceFromCache( "IGetDataDictionary" );
              Dictionary.piimDictionary = dataDictionaryGetter.Dictionary;
            }
          }
        }
        return Dictionary.piimDictionary;
      }
    }//property PIIMDictionary

    /// <summary>
    /// Gets the dicom data dictionary.
    /// </summary>
    public static IDataDictionary DICOMDictionary
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
        Justification = "[V7.35.0][10.24.2019][JDOE] This is the original implementation" )]
      get
      {
        if ( Dictionary.dicomDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.dicomDictionary == null )
            {
              // The DICOM dictionary is taken from the DICOM broker's cached IGetDataDictionary
              // instance, in the same way as PIIMDictionary.
              IBroker dicomBroker = BrokerUtilities.GetBroker( "DICOM" );
              IGetDataDictionary dataDictionaryGetter =
                (IGetDataDictionary)dicomBroker.CreateInstanceFromCache( "IGetDataDictionary" );
              Dictionary.dicomDictionary = dataDictionaryGetter.Dictionary;
            }
          }
        }
        return Dictionary.dicomDictionary;
      }
    }//property DICOMDictionary

    /// <summary>
    /// Gets the configuration data dictionary.
    /// </summary>
    public static IDataDictionary ConfigDictionary
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
        Justification = "[V7.35.0][10.24.2019][JDOE] This is the original implementation" )]
      get
      {
        if ( Dictionary.configDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.configDictionary == null )
            {
              IBroker configBroker = BrokerUtilities.GetBroker( "CONFIG" );
              // Only this broker-based getter checks the created instance for null. When none is
              // available, the field stays null, the getter returns null, and the next read tries
              // again, so the failure is not cached.
              object obj = configBroker.CreateInstanceFromCache( "IGetDataDictionary" );
              if ( obj != null )
              {
                IGetDataDictionary dataDictionaryGetter =
                  (IGetDataDictionary)obj;
                Dictionary.configDictionary = dataDictionaryGetter.Dictionary;
              }
            }
          }
        }
        return Dictionary.configDictionary;
      }
    }//property ConfigDictionary

    /// <summary>
    /// Gets the audit data dictionary.
    /// </summary>
    public static IDataDictionary AuditDictionary
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
        Justification = "[V7.35.0][10.24.2019][JDOE] This is the original implementation" )]
      get
      {
        if ( Dictionary.auditDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.auditDictionary == null )
            {
              // The audit dictionary comes from the AUDIT broker's cached instance, with no null
              // check on that instance.
              IBroker auditBroker = BrokerUtilities.GetBroker( "AUDIT" );
              IGetDataDictionary dataDictionaryGetter =
                (IGetDataDictionary)auditBroker.CreateInstanceFromCache( "IGetDataDictionary" );
              Dictionary.auditDictionary = dataDictionaryGetter.Dictionary;
            }
          }
        }
        return Dictionary.auditDictionary;
      }
    }//property AuditDictionary

    /// <summary>
    /// Gets the user information data dictionary.
    /// </summary>
    public static IDataDictionary UserInformationDictionary
    {
      get
      {
        if ( Dictionary.userInformationDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.userInformationDictionary == null )
            {
              // Loaded from the user information index file through the shared factory. Null and
              // the InfoModelResourceLocator assembly go in the factory's searchDir and fallback
              // positions, the same argument order ReadDataDictionary uses.
              Dictionary.userInformationDictionary =
                DataDictionaryFactory.CreateDataDictionary( null, userInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.userInformationDictionary;
      }
    }//property UserInformationDictionary

    /// <summary>
    /// Gets the performer dictionary.
    /// </summary>
    public static IDataDictionary PIMDictionary
    {
      get
      {
        if ( Dictionary.pimDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.pimDictionary == null )
            {
              // The performer dictionary is read from pimInfoModel through the shared factory,
              // with the same null search directory and fallback assembly as the other file-based
              // getters.
              Dictionary.pimDictionary =
                DataDictionaryFactory.CreateDataDictionary( null, pimInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.pimDictionary;
      }
    }//property PIMDictionary

    /// <summary>
    /// Gets the field service data dictionary.
    /// </summary>
    public static IDataDictionary FSIMDictionary
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
        Justification = "[V7.35.0][10.24.2019][JDOE] This is the original implementation" )]
      get
      {
        if ( Dictionary.fsimDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.fsimDictionary == null )
            {
              // The field service dictionary comes from the FIELD_SERVICE broker, with no null
              // check on the cached instance.
              IBroker fsimbroker = BrokerUtilities.GetBroker( "FIELD_SERVICE" );
              IGetDataDictionary dataDictionaryGetter = (IGetDataDictionary)fsimbroker.CreateInstanceFromCache( "IGetDataDictionary" );
              Dictionary.fsimDictionary = dataDictionaryGetter.Dictionary;
            }
          }
        }
        return Dictionary.fsimDictionary;
      }
    }//property

    /// <summary>
    /// Gets the apim dictionary.
    /// </summary>
    public static IDataDictionary ApimDictionary
    {
      get
      {
        if ( Dictionary.apimDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.apimDictionary == null )
            {
              // File-based like PIMDictionary; only the index path differs.
              Dictionary.apimDictionary = Dictionary.DataDictionaryFactory.CreateDataDictionary( null, apimInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.apimDictionary;
      }
    }//property ApimDictionary

    /// <summary>
    /// Gets the application framework dictionary.
    /// </summary>
    public static IDataDictionary AfimDictionary
    {
      get
      {
        if ( Dictionary.afimDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.afimDictionary == null )
            {
              // The application framework dictionary is loaded from applicationFrameworkInfoModel
              // through the shared factory.
              Dictionary.afimDictionary = Dictionary.DataDictionaryFactory.CreateDataDictionary( null, applicationFrameworkInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.afimDictionary;
      }
    }//property AfimDictionary

    /// <summary>
    /// Gets the data handling dictionary.
    /// </summary>
    public static IDataDictionary DataHandlingDictionary
    {
      get
      {
        if ( Dictionary.dataHandlingDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.dataHandlingDictionary == null )
            {
              // The data handling dictionary is loaded from dataHandlingInfoModel through the
              // shared factory.
              Dictionary.dataHandlingDictionary = Dictionary.DataDictionaryFactory.CreateDataDictionary( null, Dictionary.dataHandlingInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.dataHandlingDictionary;
      }
    }//property

    /// <summary>
    /// Gets the export dictionary.
    /// </summary>
    public static IDataDictionary ExportDictionary
    {
      get
      {
        if ( Dictionary.exportDictionary == null )
        {
          lock ( typeof( Dictionary ) )
          {
            if ( Dictionary.exportDictionary == null )
            {
              // The export dictionary is loaded from exportInfoModel through the shared factory.
              Dictionary.exportDictionary = Dictionary.DataDictionaryFactory.CreateDataDictionary( null, Dictionary.exportInfoModel,
                Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator.assembly );
            }
          }
        }
        return Dictionary.exportDictionary;
      }
    }//property

    /// <summary>
    /// Gets the data dictionary factory.
    /// </summary>
    private static Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IPkgDataDictionaryFactory DataDictionaryFactory
    {
      get
      {
        // Created on first use and then reused by every file-based getter. This check takes no
        // lock of its own, but each read of this property happens inside a getter that already
        // holds the type lock. ReadDataDictionary does not use this cached factory.
        if ( Dictionary.dataDictionaryFactory == null )
        {
          Dictionary.dataDictionaryFactory =
            (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IPkgDataDictionaryFactory)Factory.CreateInstance(
            "IDataDictionaryFactory" );
        }
        return Dictionary.dataDictionaryFactory;
      }
    }//property

 /// <summary>
 /// Relative index paths for the file-based dictionaries. Path.Combine joins the parts with the
 /// platform separator; for example, on Windows apimInfoModel becomes
 /// InformationModels\Apim\ApimDataDictionaryIndex.apf.
 /// </summary>
 private static readonly string userInfoModel =
      Path.Combine( @"InformationModels\Services\UserInformation", "UIMCoreDataDictionaryIndex.apf" );

    private static readonly string pimInfoModel =
      Path.Combine( @"InformationModels\Performer", "PIMDataDictionaryIndex.apf" );

    private static readonly string apimInfoModel =
      Path.Combine( @"InformationModels", "Apim", "ApimDataDictionaryIndex.apf" );

    private static readonly string applicationFrameworkInfoModel =
      Path.Combine( @"InformationModels", "ApplicationFramework", "ApplicationFrameworkDataDictionaryIndex.apf" );

    private static readonly string dataHandlingInfoModel =
      Path.Combine( @"InformationModels", "DataHandling", "DataHandlingDataDictionaryIndex.apf" );

    private static readonly string exportInfoModel =
      Path.Combine( @"InformationModels", "Export", "ExportDataDictionaryIndex.apf" );
   
    /// <summary>
    /// Combines multi data dictionary of primary and secondary data dictionaries.
    /// </summary>
    public static IDataDictionary PIIMDICOMDictionary
    {
      get
      {
        // If either part is missing, the other is returned alone, which is null when both are
        // missing. Reading both properties here also loads both fields, so the direct field reads
        // below see loaded values.
        if ( PIIMDictionary == null )
        {
          return DICOMDictionary;
        }
        else if ( DICOMDictionary == null )
        {
          return PIIMDictionary;
        }

        // Built with CreateInstance rather than CreateInstanceFromCache and stored in no field, so
        // a new combined view is made on every read. PIIM is the primary and DICOM the only
        // secondary.
        IBroker defaultBroker = BrokerUtilities.GetBroker( "DEFAULT" );
        Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary multiDataDictionary =
          (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary)defaultBroker.CreateInstance( "IMultiDataDictionary" );
        multiDataDictionary.Init( piimDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( dicomDictionary );
        return multiDataDictionary;
      }
    }//property PIIMDICOMDictionary

    /// <summary>
    /// Gets the multi data dictionary.
    /// </summary>
    public static IDataDictionary PIMMultiDictionary
    {
      get
      {
        // Rebuilt on every read. PIM is the primary, and FSIM, Config, PIIM and DICOM are added as
        // secondaries in that order. There is no null test here, so a null ConfigDictionary is
        // handed to AddSecondaryDataDictionary as it is.
        IBroker defaultBroker = BrokerUtilities.GetBroker( "DEFAULT" );
        Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary multiDictionary =
          (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary)defaultBroker.CreateInstance( "IMultiDataDictionary" );
        multiDictionary.Init( PIMDictionary );
        multiDictionary.AddSecondaryDataDictionary( FSIMDictionary );
        multiDictionary.AddSecondaryDataDictionary( ConfigDictionary );
        multiDictionary.AddSecondaryDataDictionary( PIIMDictionary );
        multiDictionary.AddSecondaryDataDictionary( DICOMDictionary );
        return multiDictionary;
      }
    }//property PIMMultiDictionary

    /// <summary>
    /// Gets the complete multi dictionary.
    /// </summary>
    public static IDataDictionary CompleteMultiDictionary
    {
      get
      {
        // Rebuilt on every read. Config is the primary, then ten secondaries are added in a fixed
        // order: PIIM, DICOM, PIM, FSIM, Audit, Afim, Apim, UserInformation, DataHandling, Export.
        // Reading each property loads any dictionary not yet loaded, so the first read can trigger
        // every broker and file load.
        IBroker defaultBroker = BrokerUtilities.GetBroker( "DEFAULT" );
        Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary multiDataDictionary =
          (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary)defaultBroker.CreateInstance( "IMultiDataDictionary" );
        multiDataDictionary.Init( ConfigDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( PIIMDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( DICOMDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( PIMDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( FSIMDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( AuditDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( AfimDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( ApimDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( UserInformationDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( DataHandlingDictionary );
        multiDataDictionary.AddSecondaryDataDictionary( ExportDictionary );
        // Among the combined views built here, AlwaysUseSecondary is set only on this one.
        multiDataDictionary.AlwaysUseSecondary = true;
        return multiDataDictionary;
      }
    }//property CompleteMultiDictionary

    /// <summary>
    /// Does a cleanup of the cache.
    /// </summary>
    /// <param name="sender">The sender of the cleanup method.</param>
    /// <param name="args">Arguments how to cleanup the cache.</param>
    private static void OnCleanupCache( object sender, EventArgs args )
    {
      // Runs under the same type lock as the getters, so no getter can store a freshly loaded
      // dictionary halfway through the reset. The name maps are replaced with new instances rather
      // than cleared, and the cached factory is kept.
      lock ( typeof( Dictionary ) )
      {
        piimDictionary = null;
        dicomDictionary = null;
        configDictionary = null;
        auditDictionary = null;
        userInformationDictionary = null;
        pimDictionary = null;
        fsimDictionary = null;
        apimDictionary = null;
        afimDictionary = null;
        exportDictionary = null;
        dataHandlingDictionary = null;
        dictionaries = new Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>>( 5 );
        extendedDictionaries = new Dictionary<IDataDictionary, Dictionary<String, IDataAttributeDefinition>>( 5 );
      }
    }//method OnCleanupCache

    /// <summary>
    /// Combines the primary and secondary dictionaries.
    /// </summary>
    /// <param name="primaryDictionary">The primary dictionary.</param>
    /// <param name="secondaryDictionary">The secondary dictionary.</param>
    /// <returns>The combined data dictionary.</returns>
    public static IDataDictionary CombineDictionaries( IDataDictionary primaryDictionary, IDataDictionary secondaryDictionary )
    {
      // A null on either side returns the other unchanged, and null when both are null. Only two
      // non-null inputs produce a new combined object.
      if ( primaryDictionary == null )
      {
        return secondaryDictionary;
      }
      else if ( secondaryDictionary == null )
      {
        return primaryDictionary;
      }

      // A fresh multi dictionary is made on every call, with no caching, using the same build
      // steps as PIIMDICOMDictionary but with caller-supplied parts.
      IBroker defaultBroker = BrokerUtilities.GetBroker( "DEFAULT" );
      Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary multiDataDictionary =
        (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IMultiDataDictionary)defaultBroker.CreateInstance( "IMultiDataDictionary" );
      multiDataDictionary.Init( primaryDictionary );
      multiDataDictionary.AddSecondaryDataDictionary( secondaryDictionary );
      return multiDataDictionary;
    }//method CombineDictionaries

    /// <summary>
    /// Gets the dictionary.
    /// </summary>
    /// <param name="implementor">The implementor.</param>
    /// <returns>The data dictionary.</returns>
    public static IDataDictionary GetDictionary( Object implementor )
    {
      // The is test is false for null and for objects that do not implement IGetDataDictionary,
      // and both cases return null.
      if ( implementor is IGetDataDictionary )
      {
        IGetDataDictionary dataDictionaryGetter =
          (IGetDataDictionary)implementor;
        return dataDictionaryGetter.Dictionary;
      }
      return null;
    }//method GetDictionary

    /// <summary>
    /// Reads the data dictionary.
    /// </summary>
    /// <param name="searchDir">The search dir.</param>
    /// <param name="indexFileName">Name of the index file.</param>
    /// <param name="fallback">The fallback.</param>
    /// <returns>The data dictionary.</returns>
    public static IDataDictionary ReadDataDictionary( String searchDir, String indexFileName, Assembly fallback )
    {
      // A new factory is requested on each call instead of the cached one used by the property
      // getters.
      Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IPkgDataDictionaryFactory dataDictionaryFactory =
        (Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IPkgDataDictionaryFactory)Factory.CreateInstance(
          "IDataDictionaryFactory" );
      // Matching ignores case, so "Export" becomes "Export.apf" while "Export.APF" is left as is.
      // indexFileName must not be null, because EndsWith is called on it.
      if ( !indexFileName.EndsWith( ".apf", StringComparison.InvariantCultureIgnoreCase ) )
      {
        // append .apf if not provided.
        indexFileName = indexFileName + ".apf";
      }

      // The three arguments go to the factory unchanged apart from the added extension.
      return dataDictionaryFactory.CreateDataDictionary( searchDir, indexFileName, fallback );
    }//method ReadDataDictionary

    /// <summary>
    /// Gets the object type definition.
    /// </summary>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <returns>The data object type definition.</returns>
    public static IDataObjectTypeDefinition GetObjectTypeDefinition( String objectType, IDataDictionary dictionary )
    {
      // A null type name or a null dictionary gives null without touching the dictionary.
      if ( ( objectType != null ) && ( dictionary != null ) )
      {
        return dictionary.GetObjectTypeDefinition( objectType );
      }
      return null;
    }//method GetObjectTypeDefinition

    /// <summary>
    /// Gets the top super object type.
    /// </summary>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <returns>The top super object type.</returns>
    public static String GetTopSuperObjectType( String objectType, IDataDictionary dictionary )
    {
      // For null input, and also for a type the dictionary does not know, the given name is
      // returned unchanged, because the loop below never runs.
      if ( ( objectType == null ) || ( dictionary == null ) )
      {
        return objectType;
      }
      IDataObjectTypeDefinition objectDef = dictionary.GetObjectTypeDefinition( objectType );
      IDataObjectTypeDefinition topSuperObjectDef = null;
      String topObjectType = objectType;
      // Follows Super links until none is left. For A whose super is B, whose super is C with no
      // super, the loop visits A, B and C and returns "C".
      while ( objectDef != null )
      {
        topSuperObjectDef = objectDef;
        objectDef = objectDef.Super;
        topObjectType = topSuperObjectDef.Name;
      }

      return topObjectType;
    }//GetTopSuperObjectType

    /// <summary>
    /// Gets the top super object type def.
    /// </summary>
    /// <param name="def">The def.</param>
    /// <returns>The data object type definition.</returns>
    public static IDataObjectTypeDefinition GetTopSuperObjectTypeDef( IDataObjectTypeDefinition def )
    {
      // A null argument returns null. Otherwise the result is the last definition reached whose
      // Super is null, which is the argument itself when it has no super.
      IDataObjectTypeDefinition topObjectDef = def;
      while ( def != null )
      {
        topObjectDef = def;
        def = def.Super;
      }

      return topObjectDef;
    }//method GetTopSuperObjectTypeDef

    /// <summary>
    /// Objects the type is kind of.
    /// </summary>
    /// <param name="objectType1">The object type1.</param>
    /// <param name="objectType2">The object type2.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <returns>TRUE if it is a kind of given type; FALSE otherwise.</returns>
    public static bool ObjectTypeIsKindOf( String objectType1, String objectType2, IDataDictionary dictionary )
    {
      // A type counts as a kind of itself, since the first definition checked is objectType1's
      // own. When objectType1 is unknown or either name is null, the result is false.
      bool isKindOf = false;
      if ( ( objectType1 != null ) && ( objectType2 != null ) && ( dictionary != null ) )
      {
        IDataObjectTypeDefinition objectDef = dictionary.GetObjectTypeDefinition( objectType1 );
        while ( ( objectDef != null ) && !isKindOf )
        {
          // string.Equals compares ordinally and is case-sensitive, so "Patient" does not match
          // "PATIENT" here.
          if ( objectDef.Name.Equals( objectType2 ) )
          {
            isKindOf = true;
          }
          else
          {
            objectDef = objectDef.Super;
          }
        }
      }
      return isKindOf;
    }//method ObjectTypeIsKindOf

    /// <summary>
    /// Gets the attribute definition.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <returns>The data attribute definition.</returns>
    public static IDataAttributeDefinition GetAttributeDefinition( uint tag, IDataDictionary dictionary )
    {
      // The tag lookup uses the dictionary's uint indexer, and a null dictionary gives null.
      if ( dictionary != null )
      {
        return dictionary[tag];
      }
      return null;
    }//method GetAttributeDefinition

    /// <summary>
    /// Gets the attribute definition.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <param name="expensiveFallback">if set to <c>true</c>, will do a full search.</param>
    /// <returns>The data attribute definition.</returns>
    public static IDataAttributeDefinition GetAttributeDefinition( String columnName, IDataDictionary dictionary, bool expensiveFallback )
    {
      // Null dictionary or null name returns null before any cache is touched.
      if ( ( dictionary == null ) || ( columnName == null ) )
      {
        return null;
      }

      IDataAttributeDefinition def = null;

      // A name such as "T0x00100020" bypasses the name maps: the text after the three-character
      // prefix parses as hex to tag 0x00100020. Convert.ToUInt32 throws on non-hex text or on
      // values wider than 32 bits, and no fallback search is done for tags.
      if ( columnName.StartsWith( "T0x" ) )
      {
        uint tag = Convert.ToUInt32( columnName.Substring( 3 ), 16 );
        def = dictionary[tag];
        return def;
      }

      // The type lock is held while a name map is built and while it is read, since both caches
      // are shared static maps.
      lock ( typeof( Dictionary ) )
      {
        Dictionary<string, IDataAttributeDefinition> dictionaryNames = null;
        // On a cache miss, the exact-name map is built from every attribute definition of this
        // dictionary.
        if ( !dictionaries.TryGetValue( dictionary, out dictionaryNames ) )
        {
          dictionaryNames = GetAttributeDefinitionNames( dictionary, false, null );
          // The cache holds at most five dictionaries. When a sixth one misses, the whole map is
          // replaced, so all five earlier entries are dropped, not just one.
          if ( dictionaries.Count >= 5 )
          {
            dictionaries = new Dictionary<IDataDictionary, Dictionary<string, IDataAttributeDefinition>>( 5 );
          }
          dictionaries[dictionary] = dictionaryNames;
        }

        // The exact-name map uses the default ordinal, case-sensitive comparer. A missing key
        // leaves def null.
        dictionaryNames.TryGetValue( columnName, out def );

        // The extended search runs only when the exact lookup failed and the caller asked for the
        // fallback.
        if ( ( def != null ) || ( !expensiveFallback ) )
        {
          return def;
        }

        // The probe key is trimmed and upper-cased with invariant culture, so " dicom_patientid "
        // becomes "DICOM_PATIENTID" and matches the keys added by the extended build.
        String extendedColumnName = columnName.Trim().ToUpper( CultureInfo.InvariantCulture );
        Dictionary<string, IDataAttributeDefinition> extendedDictionaryNames = null;
        if ( !extendedDictionaries.TryGetValue( dictionary, out extendedDictionaryNames ) )
        {
          // Passing dictionaryNames makes GetAttributeDefinitionNames add the extended keys into
          // that same map and return it, so the exact and extended caches share one map. The store
          // in dictionaries that follows keeps this true even if the exact-name cache was just
          // rebuilt, so later lookups without fallback also match extended keys.
          extendedDictionaryNames = GetAttributeDefinitionNames( dictionary, true, dictionaryNames );
          // Same whole-map eviction rule as the exact-name cache: at five entries, everything is
          // dropped before the new entry goes in.
          if ( extendedDictionaries.Count >= 5 )
          {
            extendedDictionaries = new Dictionary<IDataDictionary, Dictionary<string, IDataAttributeDefinition>>( 5 );
          }
          extendedDictionaries[dictionary] = extendedDictionaryNames;
          dictionaries[dictionary] = extendedDictionaryNames;
        }

        // Unmatched names return null; nothing is cached for names that were not found.
        extendedDictionaryNames.TryGetValue( extendedColumnName, out def );
        return def;
      }
    }//method GetAttributeDefinition

    /// <summary>
    /// Searches the attribute definition.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <param name="dataDictionary">The data dictionary.</param>
    /// <returns>The data attribute definition.</returns>
    public static IDataAttributeDefinition SearchAttributeDefinition( uint tag, IDataDictionary dataDictionary )
    {
      // The given dictionary is tried first. Only on a miss is CompleteMultiDictionary consulted,
      // and that view is rebuilt for each such miss.
      IDataAttributeDefinition def = GetAttributeDefinition( tag, dataDictionary );
      if ( def == null )
      {
        // search in the standard dictionaries last.
        def = GetAttributeDefinition( tag, Dictionary.CompleteMultiDictionary );
      }

      return def;
    }//method SearchAttributeDefinition

    /// <summary>
    /// Gets the name of the tag.
    /// </summary>
    /// <param name="tag">The tag.</param>
    /// <param name="dictionary">The dictionary.</param>
    /// <param name="searchStandardDictionaries">if set to <c>true</c> the search standard dictionaries.</param>
    /// <returns>The name of the tag, if found in the dictionary; otherwise, it gets the formatted name. </returns>
    public static string GetTagName( uint tag, IDataDictionary dictionary, bool searchStandardDictionaries )
    {
      string tagName = null;
      IDataAttributeDefinition def = null;
      // The flag only chooses whether a miss in the given dictionary falls through to the combined
      // standard dictionaries.
      if ( searchStandardDictionaries )
      {
        def = Dictionary.SearchAttributeDefinition( tag, dictionary );
      }
      else
      {
        def = Dictionary.GetAttributeDefinition( tag, dictionary );
      }
      if ( def != null )
      {
        tagName = def.Name;
      }
      else
      {
        // A miss is shown as group and element. Tag 0x00280010 formats as "tag 00280010";
        // characters 4 to 7 give "0028" and 8 to 11 give "0010", so the result is "tag
        // (0x0028,0x0010)".
        string tagAsString = String.Format( "tag {0:x8}", tag );
        tagName = String.Format( "tag (0x{0:x4},0x{1:x4})", tagAsString.Substring( 4, 4 ), tagAsString.Substring( 8, 4 ) );
      }

      return tagName;
    }//method GetTagName

    /// <summary>
    /// Is the nested object type.
    /// </summary>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="dataDictionary">The data dictionary.</param>
    /// <returns>True/False.</returns>
    public static bool IsNestedObjectType( string objectType, IDataDictionary dataDictionary )
    {
      // An empty type name is treated as null, so it is never reported as nested.
      if ( ( objectType != null ) && ( objectType.Length == 0 ) )
      {
        objectType = null;
      }
      Boolean isNestedObject = false;
      // A type is nested only if all of these hold: the dictionary and name are present, the name
      // is not the foreign constant (compared ignoring case), and the dictionary has no regular
      // definition for it.
      if ( ( dataDictionary != null ) && ( objectType != null ) && ( !String.Equals( objectType, DataAccess.DataAccessConstants.foreign,
        StringComparison.CurrentCultureIgnoreCase ) ) && ( !dataDictionary.HasObjectTypeDefinition( objectType ) ) )
      {
        Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IGetNestedObjectTypeDefinition getterIface =
          dataDictionary as Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels.IGetNestedObjectTypeDefinition;
        // Dictionaries that do not implement the nested-definition interface always give false, as
        // does an interface that reports no nested definition.
        if ( getterIface != null )
        {
          if ( !getterIface.HasNestedObjectTypeDefinition( objectType ) )
          {
            return false;
          }
          isNestedObject = true;
        }
      }
      return isNestedObject;
    }//method IsNestedObjectType

    /// <summary>
    /// Gets the attribute definition names.
    /// </summary>
    /// <param name="dictionary">The dictionary.</param>
    /// <param name="expensiveFallback">if set to <c>true</c> an expensive fallback is used.</param>
    /// <param name="dictionaryNames">The dictionary names.</param>
    /// <returns>Dictionary of attribute names.</returns>
    private static Dictionary<string, IDataAttributeDefinition> GetAttributeDefinitionNames( IDataDictionary dictionary, bool expensiveFallback, Dictionary<string, IDataAttributeDefinition> dictionaryNames )
    {
      // A null AllAttributeDefinitions list counts as zero entries, so a new map comes back empty
      // instead of the method failing.
      IList attributeDefs = dictionary.AllAttributeDefinitions;
      int attributeDefsCount = 0;
      if (attributeDefs != null)
      {
         attributeDefsCount = attributeDefs.Count;
      }
      // A new map is allocated only when none is passed in. The extended build expects up to four
      // keys per definition, so 100 definitions reserve 400 slots, against 125 (100 * 5 / 4) for
      // exact names only.
      if ( dictionaryNames == null )
      {
        if ( expensiveFallback )
        {
          dictionaryNames = new Dictionary<string, IDataAttributeDefinition>( attributeDefsCount * 4 );
        }
        else
        {
          dictionaryNames = new Dictionary<string, IDataAttributeDefinition>( attributeDefsCount * 5 / 4 );
        }
      }
      for ( int i = 0; i < attributeDefsCount; i++ )
      {
        IDataAttributeDefinition storeDef = (IDataAttributeDefinition)attributeDefs[i];
        // The exact name is always stored. When two definitions share a key, the one later in the
        // list wins, here and for every extended key below.
        dictionaryNames[storeDef.Name] = storeDef;
        if ( expensiveFallback )
        {
          // Extended keys for a definition named "dicom_patient_id": the upper-case form
          // "DICOM_PATIENT_ID", then "PATIENT_ID" with the DICOM_ prefix removed, then
          // "DICOMPATIENTID" without underscores, then "PATIENTID" with the DICOM prefix removed.
          string extendedstoreDefName = storeDef.Name.Trim().ToUpper( CultureInfo.InvariantCulture );
          dictionaryNames[extendedstoreDefName] = storeDef;
          if ( extendedstoreDefName.StartsWith( "DICOM_" ) )
          {
            dictionaryNames[extendedstoreDefName.Substring( 6 )] = storeDef;
          }
          // Underscores are stripped only when the name has any, and the stripped form replaces
          // extendedstoreDefName, so the DICOM prefix check below runs on the underscore-free
          // text.
          if ( extendedstoreDefName.IndexOf( '_' ) >= 0 )
          {
            StringBuilder stringWithoutUnderscores = new StringBuilder();
            for ( int j = extendedstoreDefName.Length, k = 0; k < j; k++ )
            {
              Char c = extendedstoreDefName[k];
              if ( c != '_' )
              {
                stringWithoutUnderscores.Append( c );
              }
            }
            extendedstoreDefName = stringWithoutUnderscores.ToString();
            dictionaryNames[extendedstoreDefName] = storeDef;
          }
          // This catches names that had DICOM_ before stripping as well as names that began with
          // DICOM and no underscore; for "DICOMDATE" it adds "DATE".
          if ( extendedstoreDefName.StartsWith( "DICOM" ) )
          {
            dictionaryNames[extendedstoreDefName.Substring( 5 )] = storeDef;
          }
        }
      }
      return dictionaryNames;
    }//method GetAttributeDefinitionNames
  }//public class Dictionary
}//namespace
